/*
 * Decides the outcome when the player passes a set of gates. If any gate in gateList is already
 * eaten, nothing happens; otherwise each gate's shape is compared with the player's.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThroughCollider : MonoBehaviour {

    public List<Gate> gateList = new List<Gate>();

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !GameManager.Instance.getGameOver() && !GameManager.Instance.getPlayer().getInvincible())
        {
            for (int i = 0; i < gateList.Count; i++)
            {
                if (gateList[i].isEat)
                {
                    return;
                }
            }

            Player player = GameManager.Instance.getPlayer();

            bool isSpecial = false;
            bool isDiff = false;
            bool enableSound = false;

            // isDiff comes from any mismatching gate; isSpecial and enableSound come only from
            // matching gates.
            for (int i = 0; i < gateList.Count; i++)
            {
                if (gateList[i].getShape() != player.getShape())
                {
                    isDiff = true;
                    continue;
                }
                enableSound = true;
                if (gateList[i].IsSpecial())
                {
                    isSpecial = true;
                }
            }

            // A mismatch scores with isSpecial. Example: a plain circle gate, a special square
            // gate and a square player give AddScore(false, true). All matching with a special
            // gate calls Miss; all plain matching, or an empty list, does neither.
            if (isDiff)
            {
                GameManager.Instance.AddScore(false, isSpecial);
            }
            else if (isSpecial)
            {
                GameManager.Instance.Miss();
            }

            // Sound is interrupted when at least one gate matched the player's shape.
            if (enableSound)
            {
                GameManager.Instance.InterruptSound();
            }
        }
    }
}
