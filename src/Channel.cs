/*
 * Each time this object is enabled, hides both particle effects when GameManager.getPhoneLow() is
 * true, and otherwise shows and restarts them.
 */
using UnityEngine;

public class Channel : MonoBehaviour {

	public ParticleSystem effect1, effect2;
	void OnEnable()
	{
		if (GameManager.Instance.getPhoneLow())
        {
            effect1.gameObject.SetActive(false);
            effect2.gameObject.SetActive(false);
        } else
        {
            effect1.gameObject.SetActive(true);
            effect2.gameObject.SetActive(true);
            effect1.Play();
            effect2.Play();
        }
	}
}
