/*
 * Kills the player when a collider tagged Player enters this trigger, unless the game is already
 * over or the player is invincible.
 */
using UnityEngine;

public class Border : MonoBehaviour {

	void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !GameManager.Instance.getGameOver() && !GameManager.Instance.getPlayer().getInvincible())
        {
            GameManager.Instance.Die();
            // In endless mode, off version A, below level 19, logs the death point as level number
            // plus one and road number, valued with the road object three parents up.
            if (GameManager.Instance.getGameMode() == GameMode.ENDLESS && !Platform.isVersionA() && GameData.Instance.getLevelNum() < 19)
            {
                Transform cur_road = transform.parent.parent.parent;
                FlurryManager.Instance.Log(FlurryManager.LEVEL, "level_deathpoint_" + (GameData.Instance.getLevelNum() + 1) + "_" + GameManager.Instance.getRoadNum(), cur_road.name);
            }
        }
    }

}
