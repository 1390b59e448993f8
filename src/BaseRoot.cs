/*
 * Screens show and hide by activating their own GameObject.
 */
using UnityEngine;

public class BaseRoot : MonoBehaviour {
    public bool isSpecial_leave;

    public void Open() {
        gameObject.SetActive(true);
    }

    public virtual void Close() {
        gameObject.SetActive(false);
    }
}
