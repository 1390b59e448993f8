/*
 * A gate scores when the ball passes through it in the gate's own shape. Init sets the shape and
 * the special flag and clears isEat, so a gate must be initialised again before it can score
 * again. Nothing is scored after game over or while the player is invincible.
 */
using UnityEngine;

public class Gate : MonoBehaviour {
    public bool isEat;
    private Shape shape;
    private bool isSpecial;

    public void Init(Shape shape, bool isSpecial) {
        this.shape = shape;
        this.isSpecial = isSpecial;
        isEat = false;
    }

    public Shape getShape() {
        return shape;
    }

    public bool IsSpecial() {
        return isSpecial;
    }

    void OnTriggerEnter(Collider other) {
        // A gate is eaten once, and only by a ball of its own shape.
        if (other.CompareTag("Player") && !GameManager.Instance.getGameOver() && !GameManager.Instance.getPlayer().getInvincible()) {
            if (!isEat && GameManager.Instance.getPlayer().getShape() == shape) {
                isEat = true;
                GameManager.Instance.AddScore(true, isSpecial);
            }
        }
    }
}
