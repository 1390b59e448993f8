/*
 * Base skin component whose ChangeShape is an empty hook for subclasses.
 */
using UnityEngine;

public class TrailSkin : MonoBehaviour {


	public virtual void ChangeShape(Shape shape){
		
	}
}
