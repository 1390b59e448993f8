/*
 * When the player touches it, hides this diamond and tells the player it ate one.
 */
using UnityEngine;

public class Diamond : MonoBehaviour {

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Player player = GameManager.Instance.getPlayer();
            gameObject.SetActive(false);
            player.eatDiamond();
        }
    }
}
