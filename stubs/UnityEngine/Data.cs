// Stand-in for the Unity engine's plain data and components (assets, renderers, meshes, particles, animator, audio, colliders); renders and plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture : Object { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.colors = new Dictionary<string, Color>(colors);
            return copy;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// Never updated here; Unity recalculates a mesh's bounds when its triangles are assigned.
        /// </summary>
        public Bounds bounds;

        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private bool own;

        /// <summary>As in the engine, reading it gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!own && sharedMaterial != null) { sharedMaterial = (Material)Object.Instantiate(sharedMaterial); own = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; own = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public Color startColor = Color.white;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Only records the value; Unity's Animator also passes it to the controller's transitions.
        /// </summary>
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    /// <summary>Plays nothing: prints what it would play, as a player would hear it.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, isPlaying;
        private float level = 1f;

        public float volume
        {
            get { return level; }
            set { if (level != value) Console.WriteLine("[audio] " + name + " volume " + value); level = value; }
        }

        public void Play() { isPlaying = true; Console.WriteLine("[audio] " + name + " plays " + clip + " at volume " + level); }
        public void Pause() { isPlaying = false; Console.WriteLine("[audio] " + name + " paused"); }
        public void UnPause() { isPlaying = true; Console.WriteLine("[audio] " + name + " resumes"); }
        public void Stop() { isPlaying = false; Console.WriteLine("[audio] " + name + " stopped"); }
        public void PlayOneShot(AudioClip sound) { Console.WriteLine("[audio] " + name + " plays " + sound + " at volume " + level); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A zero-size box at the position; a Unity collider's bounds enclose its shape in world
        /// space.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The world box: the eight corners through the transform, boxed on the world axes.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }
    }
}
