/*
 * Builds a store preview: a ball model under ball_parent and a trail under trail_parent, all moved
 * to the "Store" layer. Awake creates the initial ball and a trail. OnEnable then rebuilds both
 * from the saved wheel and trail numbers through ChangeBall and ChangeTrail. Trails are either a
 * particle prefab inside a generated wrapper object, or the mesh trail with a swapped texture.
 */
using UnityEngine;
using DG.Tweening;

public class NewStoreView : MonoBehaviour {
	public GameObject ball_parent;
	public Trail mesh_trail;
	public GameObject trail_parent;
	public ParticleSystem tail_effect;
	GameObject ball;
	GameObject trail;
	/// <summary>
	/// Cached in Awake so ChangeTrail can swap its texture; Awake runs before OnEnable, so it is
	/// set by then.
	/// </summary>
	Material mesh_trail_material;

	// Use this for initialization
	void Awake(){
		ball = Instantiate (ResourceManager.Instance.ball);
		// Covers the root and every descendant, so the whole model gets the "Store" layer.
		for (int i = 0; i < ball.GetComponentsInChildren<Transform> ().Length; i++) {
			ball.GetComponentsInChildren<Transform> () [i].gameObject.layer = LayerMask.NameToLayer ("Store");
		}
		ball.transform.parent = ball_parent.transform;
		ball.transform.localPosition = Vector3.zero;
		ball.transform.localEulerAngles = Vector3.zero;
		ball.GetComponent<Skin> ().ChangeShape (Shape.TRIANGLE);

		ball.GetComponent<Animator> ().SetBool ("run", true);

		mesh_trail_material = mesh_trail.GetComponent<MeshRenderer> ().material;
		if (ResourceManager.Instance.trail != null) {
			trail = Instantiate (ResourceManager.Instance.trail);
			trail.GetComponent<ParticleSystem> ().Play ();
			for (int i = 0; i < trail.GetComponentsInChildren<Transform> ().Length; i++) {
				trail.GetComponentsInChildren<Transform> () [i].gameObject.layer = LayerMask.NameToLayer ("Store");
			}
			// The wrapper is placed at trail_parent's origin; ChangeTrail later finds it as the
			// trail's parent and destroys it too.
			GameObject g = new GameObject ();
			trail.transform.parent = g.transform;
			g.transform.parent = trail_parent.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localEulerAngles = Vector3.zero;

			mesh_trail.gameObject.SetActive (false);
		} else {
			mesh_trail.gameObject.SetActive (true);
			// The saved trail number is mapped through TRAIL_ORDER before indexing the texture
			// array.
			mesh_trail_material.mainTexture = mesh_trail.texture [GameData.TRAIL_ORDER [GameData.Instance.getTrailNum (true)]];
			mesh_trail.setPreShape (Shape.TRIANGLE);
			mesh_trail.draw ();
		}
		tail_effect.Play ();
	}

	void OnEnable(){
		// Replaces the ball made in Awake with the prefab for the saved wheel.
		ChangeBall (GameData.WHEEL_ORDER[GameData.Instance.getWheelNum(true)]);
		ChangeTrail (GameData.TRAIL_ORDER[GameData.Instance.getTrailNum(true)]);

	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// 外部からのリセット
	/// </summary>
	public void Init(){
		// Restarts the shape and animations of the existing objects without creating new ones.
		if (ball != null) {
			ball.GetComponent<Skin> ().ChangeShape (Shape.TRIANGLE);
			ball.GetComponent<Animator> ().SetBool ("run", true);
		}
		// Picks the branch from ResourceManager's trail, as Awake does, not from the trail last
		// given to ChangeTrail.
		if (ResourceManager.Instance.trail != null) {
			if (trail != null) {
				trail.GetComponent<ParticleSystem> ().Play ();
			}
		} else {
			mesh_trail.setPreShape (Shape.TRIANGLE);
			mesh_trail.draw ();
		}
		tail_effect.Play ();
	}

	public void ChangeBall(int wheel_num){
		ball.transform.parent = null;
		Destroy (ball);
		ball = Instantiate(Resources.Load(ResourceManager.Balls_Path[wheel_num])) as GameObject;
		for (int i = 0; i < ball.GetComponentsInChildren<Transform> ().Length; i++) {
			ball.GetComponentsInChildren<Transform> () [i].gameObject.layer = LayerMask.NameToLayer ("Store");
		}
		ball.transform.parent = ball_parent.transform;
		ball.transform.localPosition = Vector3.zero;
		ball.transform.localEulerAngles = Vector3.zero;
		ball.GetComponent<Skin> ().ChangeShape (Shape.TRIANGLE);
		ball.GetComponent<Animator> ().SetBool ("run", true);
	}

	public void ChangeTrail(int trail_num){
		if (trail != null) {
			Transform p = trail.transform.parent;
			trail.transform.parent = null;
			Destroy (trail);
			p.parent = null;
			Destroy (p.gameObject);
		}
		// Numbers from 5 up load particle prefabs offset by 5, so 7 loads Trails_Path[2]. Lower
		// numbers index mesh textures directly.
		if (trail_num >= 5) {
			trail = Instantiate(Resources.Load (ResourceManager.Trails_Path [trail_num - 5])) as GameObject;
			trail.GetComponent<ParticleSystem> ().Play ();
			for (int i = 0; i < trail.GetComponentsInChildren<Transform> ().Length; i++) {
				trail.GetComponentsInChildren<Transform> () [i].gameObject.layer = LayerMask.NameToLayer ("Store");
			}
			GameObject g = new GameObject ();
			trail.transform.parent = g.transform;
			g.transform.parent = trail_parent.transform;
			g.transform.localPosition = Vector3.zero;
			g.transform.localEulerAngles = Vector3.zero;

			mesh_trail.gameObject.SetActive (false);
		} else {
			mesh_trail.gameObject.SetActive (true);
			mesh_trail_material.mainTexture = mesh_trail.texture [trail_num];
			mesh_trail.setPreShape (Shape.TRIANGLE);
			mesh_trail.draw ();
		}
	}
}
