using UnityEngine;

public class Skin : MonoBehaviour {
    /// <summary>
    /// One model child per shape, indexed by Shape.
    /// </summary>
    public GameObject[] shapes;

    public void ChangeShape(Shape shape) {
        for (int i = 0; i < shapes.Length; i++) {
            shapes[i].SetActive(i == (int)shape);
        }
    }
}
