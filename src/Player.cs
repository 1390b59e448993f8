/*
 * Controls the ball. Each frame it reads the pointer: a short press switches shape, and a drag
 * steers the lane offset within the road's width. A SplineFollower moves the ball along the road
 * given by setComputer, and that road must be set before any drag, which reads its width. At a
 * road's end, EndReached hands control to GameManager. fly tweens the ball to the current road's
 * start, then calls RemoveAndReset and starts following again.
 */
using UnityEngine;
using DG.Tweening;
using Dreamteck.Splines;

public class Player : MonoBehaviour {
    /// <summary>
    /// Road units moved per pixel dragged, and the pixels a press may move and still be a tap.
    /// </summary>
    public float drag_scale = 0.05f;
    public float tap_range = 10f;
    private SplineFollower follower;
    private SplineComputer computer;
    private Shape shape;
    private bool invincible;
    private GameObject ball;
    private GameObject trail;
    private Sequence flight;
    private bool isFlying;
    private bool isPressed;
    private bool isDragged;
    private Vector3 press_position;
    private float press_offset;

    /// <summary>
    /// Awake needs the SplineFollower and ResourceManager's ball in place. The starting shape is
    /// set without counting as a transform.
    /// </summary>
    void Awake() {
        follower = GetComponent<SplineFollower>();
        follower.follow = false;
        follower.onEndReached += EndReached;
        ball = Instantiate(ResourceManager.Instance.ball, transform);
        if (ResourceManager.Instance.trail != null) {
            trail = Instantiate(ResourceManager.Instance.trail, transform);
        }
        changeShape(Shape.RECTANGLE, false);
        GameManager.Instance.BindPlayer(this);
    }

    void Update() {
        GameManager manager = GameManager.Instance;
        // A press is dropped whenever play is not running, so a press begun in a menu never ends
        // as a tap.
        if (!manager.getGameStart() || manager.getGameOver() || manager.getGamePause()) {
            isPressed = false;
            return;
        }
        if (Input.GetMouseButtonDown(0)) {
            isPressed = true;
            isDragged = false;
            // Drags are measured from the press point and from the lane at that moment, so
            // steering is relative.
            press_position = Input.mousePosition;
            press_offset = follower.offset.x;
        }
        if (isPressed && Input.GetMouseButton(0)) {
            float dx = Input.mousePosition.x - press_position.x;
            // Once the pointer passes tap_range the press stays a drag even if it comes back. A
            // 100-pixel drag moves 100 × 0.05 = 5 units, which is clamped to 2.0 on a width-5
            // road.
            isDragged = isDragged || Mathf.Abs(dx) > tap_range;
            if (isDragged) {
                // The ball stays inside the road's width.
                float half = computer.GetComponent<Road>().width / 2f - 0.5f;
                follower.offset.x = Mathf.Clamp(press_offset + dx * drag_scale, -half, half);
            }
        }
        if (isPressed && Input.GetMouseButtonUp(0)) {
            isPressed = false;
            if (!isDragged) {
                // A tap steps the shape through the values 0, 1, 2 and back to 0, and counts as a
                // transform.
                changeShape((Shape)(((int)shape + 1) % 3), true);
            }
        }
    }

    private void EndReached() {
        GameManager manager = GameManager.Instance;
        // The last road of a level in endless mode outside version A ends the level. Otherwise the
        // manager either leaves a switch road or jumps to the next one.
        if (manager.getGameMode() == GameMode.ENDLESS && !Platform.isVersionA() && manager.getRoadNum() == GameData.Instance.getLevelRoadCount()) {
            manager.ArriveEnd();
        } else if (manager.isThroughVersion) {
            manager.LeaveSwitchRoad();
        } else {
            manager.JumpRoad();
        }
    }

    public void startMove(float speed) {
        follower.followSpeed = speed;
        follower.follow = true;
    }

    public SplineFollower getFollower() {
        return follower;
    }

    public Shape getShape() {
        return shape;
    }

    public void setComputer(SplineComputer computer) {
        this.computer = computer;
        follower.follow = false;
        follower.computer = computer;
    }

    public void GoToStop() {
        follower.follow = false;
    }

    public void Die() {
        follower.follow = false;
        // Killing the flight stops its callback, so a dead ball never starts following again on
        // its own.
        if (flight != null) {
            flight.Kill();
        }
        FindObjectOfType<CameraController>().showDieEffect();
    }

    public void Revive(float speed) {
        // A ball that died mid-flight flies again from where it stopped instead of resuming on the
        // road.
        if (isFlying) {
            fly(speed);
        } else {
            startMove(speed);
        }
    }

    public void Restart() {
        if (flight != null) {
            flight.Kill();
        }
        isFlying = false;
        follower.follow = false;
        follower.offset = Vector2.zero;
        invincible = false;
        changeShape(Shape.RECTANGLE, false);
    }

    public void jump(float speed) {
        fly(speed);
    }

    public void MoveToNext(float speed) {
        fly(speed);
    }

    /// <summary>
    /// Flies to the start of the current road, then follows it and lets the finished road go.
    /// </summary>
    private void fly(float speed) {
        follower.follow = false;
        // The speed effect shows only when the new speed is higher than the current follow speed.
        if (speed > follower.followSpeed) {
            FindObjectOfType<CameraController>().showSpeedEffect();
        }
        SplineComputer target = GameManager.Instance.getCurComputer();
        SplineResult start = target.Evaluate(0);
        // The target keeps the current lane: the road's start shifted sideways by offset.x along
        // the normal crossed with the direction.
        Vector3 position = start.position + Vector3.Cross(start.normal, start.direction).normalized * follower.offset.x;
        isFlying = true;
        flight = DOTween.Sequence();
        // The duration is distance divided by speed, so 40 units at speed 80 takes 0.5 s.
        flight.Append(transform.DOMove(position, Vector3.Distance(transform.position, position) / speed));
        flight.AppendCallback(() => {
            isFlying = false;
            // The finished road is released first, then the follower restarts from distance 0 at
            // the flight's speed.
            GameManager.Instance.RemoveAndReset();
            follower.SetDistance(0f);
            startMove(speed);
        });
    }

    public void changeShape(Shape shape, bool isTransform) {
        this.shape = shape;
        ball.GetComponent<Skin>().ChangeShape(shape);
        if (trail != null) {
            trail.GetComponent<TrailSkin>().ChangeShape(shape);
        }
        if (isTransform) {
            GameManager.Instance.AddTransform();
        }
    }

    public void Invincible(bool invincible) {
        this.invincible = invincible;
    }

    public bool getInvincible() {
        return invincible;
    }

    public void eatDiamond() {
        GameData.Instance.addCoin(1);
        MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_gem);
    }

    public float FollowSpeed() {
        // Reports 0 while the ball is not following, for example during a flight or after death.
        return follower.follow ? follower.followSpeed : 0f;
    }
}
