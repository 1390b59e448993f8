/*
 * Recolors two trail renderers and one particle system among this object's children to match a
 * given shape. ChangeShape caches those components on its first call. It then picks one index per
 * shape and applies that entry from each of the three parallel color arrays.
 */
using UnityEngine;

public class TrailSkin01 : TrailSkin {

	/// <summary>
	/// Index 0 is used for rectangle, 1 for triangle, 2 for circle and 3 for star, and the same
	/// holds in all three arrays.
	/// </summary>
	public Color[] trailColor1 = new Color[4]
	{
		new Color(1f,0f,0f,1f),
		new Color(0f,244/255f,1f,1f),
		new Color(1f,206/255f,0,1f),
		new Color(1f,0f,132/255f,1f)
	};

	/// <summary>
	/// An alpha of 213/255 leaves the second trail partly transparent.
	/// </summary>
	public Color[] trailColor2 = new Color[4]
	{
		new Color(41/255f,23/255f,2/255f,213/255f),
		new Color(60/255f,0f,92/255f,213/255f),
		new Color(92/255f,36/255f,0f,213/255f),
		new Color(35/255f,14/255f,81/255f,213/255f)
	};

	public Color[] particleColor1 = new Color[4]
	{
		new Color(1f,0f,0f,1f),
		new Color(0f,171/255f,1f,1f),
		new Color(1f,195/255f,0f,1f),
		new Color(220/255f,0f,1f,1f)
	};

	private Material trailMaterial1,trailMaterial2;
	private ParticleSystem particle1;

	public override void ChangeShape(Shape shape)
	{
		// Needs at least two child TrailRenderers, or the index throws.
		if(trailMaterial1 == null){trailMaterial1 = GetComponentsInChildren<TrailRenderer>()[0].material;}
		if(trailMaterial2 == null){trailMaterial2 = GetComponentsInChildren<TrailRenderer>()[1].material;}
		if(particle1 == null){particle1 = GetComponentsInChildren<ParticleSystem>()[0];}

		// A shape outside these four cases leaves the current colors unchanged.
		switch(shape)
		{
		case Shape.RECTANGLE:
			{
				trailMaterial1.SetColor("_TintColor",trailColor1[0]);
				trailMaterial2.SetColor("_TintColor",trailColor2[0]);
				particle1.startColor = particleColor1[0];
				break;
			}

		case Shape.TRIANGLE:
			{
				trailMaterial1.SetColor("_TintColor",trailColor1[1]);
				trailMaterial2.SetColor("_TintColor",trailColor2[1]);
				particle1.startColor = particleColor1[1];
				break;
			}

		case Shape.CIRCLE:
			{
				trailMaterial1.SetColor("_TintColor",trailColor1[2]);
				trailMaterial2.SetColor("_TintColor",trailColor2[2]);
				particle1.startColor = particleColor1[2];
				break;
			}

		case Shape.STAR:
			{
				trailMaterial1.SetColor("_TintColor",trailColor1[3]);
				trailMaterial2.SetColor("_TintColor",trailColor2[3]);
				particle1.startColor = particleColor1[3];
				break;
			}
		}
	}
}
