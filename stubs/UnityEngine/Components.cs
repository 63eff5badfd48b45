// Stand-in for Unity's engine (UnityEngine): renderers, materials, meshes, colliders, bodies, particles, light, audio, camera, physics, WWW.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { name = "Default-Material"; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        /// <summary>
        /// Does nothing in this stub; Unity sets the shader texture property with that ID on the
        /// material.
        /// </summary>
        public void SetTexture(int nameID, Texture texture)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _material;

        // The renderer's own material: created (white) on first access, copied on Instantiate.
        public Material material
        {
            get => _material ??= new Material();
        }

        /// <summary>
        /// Unity's isVisible is true only while some camera actually renders the object; here it is
        /// just the enabled flag and the active state, with no culling.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds => UnitBox(transform);

        internal override void OnInstantiated(Component original)
        {
            base.OnInstantiated(original);
            var r = (Renderer)original;
            if (r._material != null) _material = new Material(r._material);
        }

        // A unit box at the transform's position, scaled by its world scale (no rotation).
        internal static Bounds UnitBox(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices;
        Vector2[] _uv;

        // A default mesh: a small UV sphere of radius 0.5.
        public Mesh()
        {
            // Unity's new Mesh() starts with no vertices; this stub builds 7 rings of 9 points, 63
            // vertices and UVs, so code reading vertices always finds some.
            name = "Sphere";
            const int rings = 6, segments = 8;
            var v = new List<Vector3>();
            var uv = new List<Vector2>();
            for (int i = 0; i <= rings; i++)
            {
                double lat = Math.PI * i / rings;
                for (int j = 0; j <= segments; j++)
                {
                    double lon = 2 * Math.PI * j / segments;
                    v.Add(new Vector3((float)(0.5 * Math.Sin(lat) * Math.Cos(lon)), (float)(0.5 * Math.Cos(lat)), (float)(0.5 * Math.Sin(lat) * Math.Sin(lon))));
                    uv.Add(new Vector2((float)j / segments, 1f - (float)i / rings));
                }
            }
            _vertices = v.ToArray();
            _uv = uv.ToArray();
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            _vertices = (Vector3[])source._vertices.Clone();
            _uv = (Vector2[])source._uv.Clone();
        }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }
        public Vector2[] uv
        {
            get => (Vector2[])_uv.Clone();
        }

        /// <summary>
        /// Empty here; Unity computes the normals from the mesh's triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;

        // The object's own mesh, made on first access; Instantiate gives the copy its own copy.
        public Mesh mesh
        {
            get => _mesh ??= new Mesh();
        }

        internal override void OnInstantiated(Component original)
        {
            base.OnInstantiated(original);
            var f = (MeshFilter)original;
            if (f._mesh != null) _mesh = new Mesh(f._mesh);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        // A unit box like Renderer.bounds.
        public Bounds bounds => Renderer.UnitBox(transform);
    }

    public class Collider2D : Behaviour { }

    public class Rigidbody : Component { }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class ParticleSystem : Component
    {
        // Seconds isPlaying stays true after Play (set by the start; default 1).
        public float duration = 1f;
        bool playing;
        float startTime;

        public void Play() { playing = true; startTime = Time.time; }
        public bool isPlaying => playing && Time.time - startTime < duration;
    }

    public class Light : Behaviour
    {
        public float shadowStrength = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    // No sound device: only the timing of isPlaying is kept, from Time.time and the clip's length.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public int priority = 128;
        public bool playOnAwake = true;
        public float spatialBlend;
        public bool mute;

        bool playing;
        float playEnd;
        float oneShotEnd = float.NegativeInfinity;

        void Awake()
        {
            if (playOnAwake && clip != null) Play();
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            playing = true;
            playEnd = Time.time + delay + ClipLength(clip);
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) return;
            oneShotEnd = Math.Max(oneShotEnd, Time.time + ClipLength(oneShot));
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }

        public bool isPlaying => (playing && (loop || Time.time < playEnd)) || Time.time < oneShotEnd;

        static float ClipLength(AudioClip c) => c == null ? 0f : c.length;
    }

    // Orthographic camera looking along its transform's forward; the screen centre is its position.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity cameras start perspective with an orthographicSize of 5; here the default is
        /// orthographic, and the projections below ignore this flag entirely.
        /// </summary>
        public bool orthographic = true;
        // Half the screen height in world units (default: one world unit per pixel).
        public float orthographicSize = Screen.height / 2f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Objects)
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float UnitsPerPixel => orthographicSize / (Screen.height / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = UnitsPerPixel;
            var local = new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float k = UnitsPerPixel;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.rotation * Vector3.forward);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics
    {
        // Every enabled collider on an active object that the ray crosses, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Host.Objects)
            {
                if (!go.activeInHierarchy) continue;
                Collider c = go.GetComponent<Collider>();
                if (c == null || !c.enabled) continue;
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d });
            }
            // Sorting by distance is extra here: Unity leaves the order of RaycastAll results
            // undefined.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public static class Physics2D
    {
        // A zero-direction ray: the first enabled Collider2D on an active object whose unit box holds the point in x and y.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            foreach (GameObject go in Host.Objects)
            {
                if (!go.activeInHierarchy) continue;
                Collider2D c = go.GetComponent<Collider2D>();
                if (c == null || !c.enabled) continue;
                // direction is never read: only the origin point is tested against each box, where
                // Unity casts along direction.
                Bounds b = Renderer.UnitBox(go.transform);
                if (origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y)
                    return new RaycastHit2D { collider = c };
            }
            return default;
        }
    }

    // No network: file:// addresses are read from disk at once, any other gives an error.
    public class WWW
    {
        public string text { get; } = "";
        public string error { get; }

        public WWW(string url)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring("file://".Length);
                int q = path.IndexOf('?');
                if (q >= 0) path = path.Substring(0, q);
                path = Uri.UnescapeDataString(path);
                try
                {
                    text = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(path));
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }
            else
            {
                error = "no network";
            }
        }
    }
}
