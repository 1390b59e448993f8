/*
 * When the player enters while the game runs and isn't invincible, calls AddScore with both flags
 * false.
 */
using UnityEngine;

public class DoorCollider : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !GameManager.Instance.getGameOver() && !GameManager.Instance.getPlayer().getInvincible())
        {
            GameManager.Instance.AddScore(false, false);
        }
    }

}
