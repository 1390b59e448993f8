/*
 * Makes the camera trail the player every late update by copying the player's position and
 * rotation, then shifting by the starting world position and adding the starting Euler angles as a
 * world rotation. It also keeps the die effect moved opposite the player's sideways spline offset,
 * and plays the speed and die effects on request.
 */
using DG.Tweening;
using UnityEngine;

public class CameraController : MonoBehaviour
{

    private Player player;

    private Vector3 distance, offset;
    /// <summary>
    /// Needs GameManager to already hold the player; the camera's placement in the scene becomes
    /// the follow offset and tilt.
    /// </summary>
    void Start()
    {
        player = GameManager.Instance.getPlayer();
        distance = transform.position;
        offset = new Vector3(player.GetComponent<Dreamteck.Splines.SplineFollower>().offset.x, 0, 0);
        origin_angles = transform.eulerAngles;

        die_effect_origin_localPosition = die_effect.transform.localPosition;
    }
    Vector3 origin_angles;

    void LateUpdate()
    {
        if (player == null)
        {
            return;
        }
        // The sideways spline offset is kept to hold the death effect on the road centre.
        offset.x = player.GetComponent<Dreamteck.Splines.SplineFollower>().offset.x;
        transform.eulerAngles = player.transform.eulerAngles;
        transform.position = player.transform.position;
        transform.Translate(distance, Space.World);
        transform.Rotate(origin_angles, Space.World);

        // Resetting to the stored local position first stops the sideways shift from piling up
        // frame after frame.
        die_effect.transform.localPosition = die_effect_origin_localPosition;
        die_effect.transform.Translate(-offset, Space.World);
    }

    public ParticleSystem speed_effect, die_effect;
    public void showSpeedEffect()
    {
        speed_effect.Play();
        // Each call schedules its own stop between 2 and 5 seconds later through a DOTween delay.
        float showTime = Random.Range(2f, 5f);
        DOTween.Sequence().SetDelay(showTime).AppendCallback(() =>
        {
            speed_effect.Stop();
        });
    }

    Vector3 die_effect_origin_localPosition;
    public void showDieEffect()
    {
        speed_effect.Stop();
        die_effect.Play();
        Debug.Log("show die effect");
    }
}
