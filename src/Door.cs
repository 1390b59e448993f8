/*
 * Fits a door's two side pieces and its middle range piece to a road opening of the given width,
 * then offsets them for the parent's sideways x position.
 */
using UnityEngine;

public class Door : MonoBehaviour {

    private const float side_width = 1.2f, border_width = 5.75f;
    public GameObject left_side, right_side, range;

    public void fit(float road_range)
    {
        // Scale is relative to a width of 5: road_range 5 gives 1, and 10 gives 2.
        range.transform.localScale = new Vector3(road_range / 5f, 1f, 1f);

        // Each side grows by half the width beyond 5 and moves out by a quarter; road_range 7
        // gives scale (1.2+1)/1.2, about 1.83, at x -2.39.
        left_side.transform.localScale = new Vector3((side_width + (road_range - 5f) / 2) / side_width, 1f, 1f);
        left_side.transform.localPosition = new Vector3(-1.89f - (road_range - 5f) / 4, 0.71f, 0f);

        right_side.transform.localScale = new Vector3((side_width + (road_range - 5f) / 2) / side_width, 1f, 1f);
        right_side.transform.localPosition = new Vector3(1.89f + (road_range - 5f) / 4, 0.71f, 0f);

        // A parent offset of delta_x widens the left side by delta_x, narrows the right by
        // delta_x, and shifts both by minus half of it. The range moves by minus delta_x.
        float delta_x = transform.parent.localPosition.x;
        Vector3 scale = left_side.transform.localScale;

        scale.x = (scale.x * side_width + delta_x) / side_width;
        left_side.transform.localScale = scale;

        Vector3 position = left_side.transform.localPosition;
        position.x -= delta_x / 2;
        left_side.transform.localPosition = position;



        scale = right_side.transform.localScale;
        scale.x = (scale.x * side_width - delta_x) / side_width;
        right_side.transform.localScale = scale;

        position = right_side.transform.localPosition;
        position.x -= delta_x / 2;
        right_side.transform.localPosition = position;

        range.transform.localPosition = new Vector3(-delta_x, 0, 0);
    }
}
