// Stand-in for the game engine's built-in components and assets. Nothing is drawn or played: each
// keeps the state that the scripts set and read.
namespace UnityEngine
{
    /// <summary>
    /// Components and assets hold plain fields; the notes below mark where they act otherwise than
    /// in Unity.
    /// </summary>
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        [SerializeField] Material sharedMaterial;
        Material ownMaterial;

        /// <summary>One instance per renderer, made from the assigned material on first use.</summary>
        public Material material
        {
            get
            {
                if (ownMaterial == null)
                    sharedMaterial = ownMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                return ownMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = null;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Collider : Component { }

    /// <summary>A unit box around the object's origin, scaled and placed by its transform.</summary>
    public class BoxCollider : Collider { }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Name and ID are kept apart here, while in Unity setting one changes the other.
        /// </summary>
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public int sortingOrder;
        public bool overrideSorting;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Pause() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        bool paused;

        public void Play() { isPlaying = true; paused = false; }
        public void Stop() => isPlaying = paused = false;
        public void Pause() { paused |= isPlaying; isPlaying = false; }
        /// <summary>Resumes only what Pause paused.</summary>
        public void UnPause() { isPlaying |= paused; paused = false; }
    }

    /// <summary>An orthographic camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                // A disabled Camera component is still returned here, while Unity's Camera.main
                // returns only an enabled one.
                foreach (GameObject o in Engine.Objects)
                    if (o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() is Camera c) return c;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
    }
}
