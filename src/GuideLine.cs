using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;

/// <summary>
/// The line the ball leaves on its first road during the first plays, in the colour of its shape.
/// </summary>
public class GuideLine : MonoBehaviour {
    public List<Vector3> points = new List<Vector3>();
    public List<Shape> shapes = new List<Shape>();
    private SplineComputer computer;

    public void InitFollower(SplineComputer computer) {
        this.computer = computer;
    }

    public void Mark(double percent, Shape shape) {
        if (computer == null) {
            return;
        }
        points.Add(computer.Evaluate(percent).position);
        shapes.Add(shape);
    }

    public void reset() {
        points.Clear();
        shapes.Clear();
    }
}
