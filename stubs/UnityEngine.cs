// Stand-in for the Unity engine, written from what src/ and example/ call: math, objects,
// components, transforms, prefabs and clones, the lifecycle and a fixed-step loop (Host).
// No renderer, physics or network is rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        // Turns current toward target by at most maxRadiansDelta; the length moves by at most
        // maxMagnitudeDelta toward the target's length.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float currentLength = current.magnitude, targetLength = target.magnitude;
            if (currentLength < 1e-5f || targetLength < 1e-5f)
            {
                return current;
            }
            Vector3 from = current / currentLength, to = target / targetLength;
            float dot = Mathf.Clamp(Dot(from, to), -1f, 1f);
            float angle = (float)Math.Acos(dot);
            float length = currentLength + Mathf.Clamp(targetLength - currentLength, -maxMagnitudeDelta, maxMagnitudeDelta);
            if (angle <= maxRadiansDelta)
            {
                return to * length;
            }
            Vector3 side = (to - from * dot).normalized;
            if (side.sqrMagnitude < 0.5f)
            {
                side = Cross(from, Math.Abs(from.y) < 0.9f ? up : right).normalized;
            }
            return (from * (float)Math.Cos(maxRadiansDelta) + side * (float)Math.Sin(maxRadiansDelta)) * length;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(axis, v) * 2f;
            return v + t * q.w + Vector3.Cross(axis, t);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        // Degrees; applied about Z, then X, then Y.
        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
        }

        private static Quaternion Axis(Vector3 axis, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude < 0.5f)
            {
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r.sqrMagnitude < 0.5f)
            {
                r = Vector3.Cross(Vector3.forward, f).normalized;
            }
            Vector3 u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float s2 = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
            return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, 0.25f * s2, (r.y - u.x) / s2);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
        /// <summary>
        /// Unlike Unity's float Range, which can return max, this result never reaches max, because
        /// NextDouble stays below 1.
        /// </summary>
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum HideFlags
    {
        None = 0
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored, so AddComponent in this stub adds no required component,
        /// while Unity's AddComponent also adds each component named by RequireComponent.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal static readonly List<Object> all = new List<Object>();
        private string objectName = "";
        internal bool destroyed;
        internal bool persistent;
        public HideFlags hideFlags;

        public Object()
        {
            all.Add(this);
        }

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;
        public override string ToString() => name;

        internal static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject gameObject)
            {
                return (T)(Object)Cloner.Clone(gameObject, null, null);
            }
            // Unity clones the whole GameObject when given a component and returns the matching
            // component of the clone. Here the component alone is copied memberwise, still
            // pointing at the original GameObject but absent from that object's component list.
            var copy = (T)original.MemberwiseClone();
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            all.Add(copy);
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)Cloner.Clone((GameObject)(Object)original, position, rotation);
        }

        public static void Destroy(Object obj) => Host.pending.Add(obj);
        public static void DestroyImmediate(Object obj) => Lifecycle.Destroy(obj);
        /// <summary>
        /// Only the object passed is marked, and ClearScene checks the GameObject's own flag, so
        /// passing a component keeps nothing here. Unity keeps the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => obj.persistent = true;

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return all.OfType<T>().Where(o => Lifecycle.InScene(o)).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is called on the new instance here, unlike Unity's CreateInstance.
        /// The new() constraint is also stricter than Unity's signature.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetTexture(string property, Texture value) => properties[property] = value;
        public void SetFloat(string property, float value) => properties[property] = value;
    }

    public class Texture : Object
    {
        public int width = 256, height = 256;
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect and pivot are ignored. The sprite only takes the texture's name, while Unity
        /// builds it from that region and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class Mesh : Object
    {
        public Vector3[] normals = new Vector3[0];
        public int subMeshCount => triangles.Count;
        private readonly List<int[]> triangles = new List<int[]>();
        public int[] GetTriangles(int submesh) => (int[])triangles[submesh].Clone();
        /// <summary>
        /// Unity logs an error when submesh is not below subMeshCount, which must be set first.
        /// This stub grows the list with empty arrays instead, and its subMeshCount cannot be set.
        /// </summary>
        public void SetTriangles(int[] values, int submesh)
        {
            while (triangles.Count <= submesh)
            {
                triangles.Add(new int[0]);
            }
            triangles[submesh] = values;
        }
    }

    public class PhysicMaterial : Object
    {
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Any live object of type T with that name is returned, not only one in this bundle as
        /// Unity would load.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(o => o.name == name);
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.all.OfType<T>().Where(o => !o.destroyed).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            // Behaviours are only woken on their first activation. No OnEnable is called when an
            // already woken object is made active again, and no OnDisable when it is made
            // inactive, whereas Unity calls both on each change of activeInHierarchy.
            if (!was && activeInHierarchy)
            {
                Lifecycle.Wake(GetComponentsInChildren<MonoBehaviour>());
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.behaviours.Add(behaviour);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Lifecycle.Wake(new[] { behaviour });
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => Alive(c as Object));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => Alive(c) && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => Alive(c as Object)).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        // Walks this object and its children; an inactive child (below the root) is skipped
        // unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            found.AddRange(gameObject.GetComponents<T>());
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (Alive(child) && (includeInactive || child.gameObject.activeSelf))
                {
                    Collect(child.gameObject, includeInactive, found);
                }
            }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var gameObject = new GameObject(type.ToString());
            gameObject.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString() };
            gameObject.AddComponent<MeshRenderer>();
            // Unity gives a Capsule or Cylinder a CapsuleCollider and a Plane or Quad a
            // MeshCollider, with a built-in shaped mesh. Here every non-sphere gets a BoxCollider,
            // and the mesh is empty and only named after the type.
            if (type == PrimitiveType.Sphere)
            {
                gameObject.AddComponent<SphereCollider>();
            }
            else
            {
                gameObject.AddComponent<BoxCollider>();
            }
            return gameObject;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject attachedTo;

        public GameObject gameObject { get => attachedTo; internal set => attachedTo = value; }
        public Transform transform => attachedTo.transform;
        internal override string GetName() => attachedTo.name;
        internal override void SetName(string value) => attachedTo.name = value;

        public T GetComponent<T>() => attachedTo.GetComponent<T>();
        public Component GetComponent(Type type) => attachedTo.GetComponent(type);
        public T[] GetComponents<T>() => attachedTo.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => attachedTo.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => attachedTo.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                {
                    Lifecycle.Call(behaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool hasStarted;
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are kept. localScale is left as it was, while Unity's
            // worldPositionStays also adjusts the local scale to keep the world scale.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        // A name, or a path of names split by '/', below this transform.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => Alive(c) && c.name == part);
                if (current is null)
                {
                    return null;
                }
            }
            return current;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
    }

    public class BoxCollider : Collider
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Light : Behaviour
    {
        public Color color;
    }

    /// <summary>
    /// Runs the engine's part: a call of Run lets N seconds of fixed steps pass.
    /// </summary>
    public static class Host
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pending = new List<Object>();
        private static GameObject prefabHolder;

        // Prefabs sit under this inactive holder, so no lifecycle runs on them.
        internal static GameObject PrefabHolder
        {
            get
            {
                if (!prefabHolder)
                {
                    prefabHolder = new GameObject("Prefabs");
                    prefabHolder.SetActive(false);
                    prefabHolder.persistent = true;
                }
                return prefabHolder;
            }
        }

        public static void Run(float seconds)
        {
            int steps = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < steps; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            Flush();
            Time.time += Time.fixedDeltaTime;
            foreach (MonoBehaviour behaviour in Live().Where(b => !b.hasStarted).ToList())
            {
                if (Lifecycle.Running(behaviour))
                {
                    behaviour.hasStarted = true;
                    Lifecycle.Call(behaviour, "Start");
                }
            }
            // A step only runs Start and FixedUpdate. Update and LateUpdate, which Unity calls
            // every frame, are never called by this loop.
            foreach (MonoBehaviour behaviour in Live().Where(b => b.hasStarted).ToList())
            {
                if (Lifecycle.Running(behaviour))
                {
                    Lifecycle.Call(behaviour, "FixedUpdate");
                }
            }
            Flush();
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.Where(Lifecycle.Running);
        }

        private static void Flush()
        {
            while (pending.Count > 0)
            {
                Object obj = pending[0];
                pending.RemoveAt(0);
                Lifecycle.Destroy(obj);
            }
            Object.all.RemoveAll(o => o.destroyed);
        }

        // A new start of the game: every object but the prefabs goes, every static event of the
        // host loses its handlers, and what the content library and the sound engine hold is gone.
        public static void Restart()
        {
            foreach (GameObject gameObject in Object.all.OfType<GameObject>().Where(g => !g.destroyed && g.transform.parent is null && g != prefabHolder).ToList())
            {
                Lifecycle.Destroy(gameObject);
            }
            pending.Clear();
            foreach (Type type in typeof(Host).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(null, null);
                }
            }
            R2API.ContentAddition.added.Clear();
            R2API.SoundAPI.SoundBanks.banks.Clear();
            RoR2.Language.strings.Clear();
            AkSoundEngine.playingEvents.Clear();
        }

        // Moving to another scene: every root object but the lasting ones goes at once.
        public static void ClearScene()
        {
            foreach (GameObject gameObject in Object.all.OfType<GameObject>().Where(g => !g.destroyed && g.transform.parent is null && !g.persistent).ToList())
            {
                Lifecycle.Destroy(gameObject);
            }
        }
    }

    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static bool InScene(Object o)
        {
            if (o.destroyed)
            {
                return false;
            }
            GameObject gameObject = o is Component c ? c.gameObject : o as GameObject;
            return gameObject != null && gameObject.activeInHierarchy && !(o is Behaviour b && !b.enabled);
        }

        internal static bool Running(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Wake(IEnumerable<MonoBehaviour> list)
        {
            foreach (MonoBehaviour behaviour in list.ToList())
            {
                if (behaviour.awoken || behaviour.destroyed)
                {
                    continue;
                }
                behaviour.awoken = true;
                Call(behaviour, "Awake");
                if (behaviour.enabled && !behaviour.destroyed)
                {
                    Call(behaviour, "OnEnable");
                }
            }
        }

        // Calls the most derived parameterless method of that name, as the engine does; an
        // exception is logged and the loop goes on.
        internal static void Call(MonoBehaviour behaviour, string name)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"[exception] {type.Name}.{name}: {e.InnerException}");
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Destroy(behaviour);
                }
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
                gameObject.transform.parentTransform?.children.Remove(gameObject.transform);
            }
            else if (obj is MonoBehaviour behaviour && behaviour.awoken)
            {
                if (Running(behaviour))
                {
                    Call(behaviour, "OnDisable");
                }
                Call(behaviour, "OnDestroy");
            }
            obj.destroyed = true;
        }
    }

    /// <summary>
    /// Instantiate's deep clone: every object and component of the tree is copied with all its
    /// instance fields, and references into the original tree point into the copy.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
        {
            GameObject copy = Copy(original);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = position ?? original.transform.position;
            copy.transform.localRotation = rotation ?? original.transform.rotation;
            Lifecycle.Wake(copy.GetComponentsInChildren<MonoBehaviour>());
            return copy;
        }

        // PrefabAPI's clone: a renamed copy that stays a prefab.
        internal static GameObject ClonePrefab(GameObject original, string name)
        {
            GameObject copy = Copy(original);
            copy.name = name;
            copy.transform.SetParent(Host.PrefabHolder.transform, false);
            return copy;
        }

        private static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !c.destroyed && !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (Transform child in original.transform.children.Where(c => !c.destroyed))
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity's Instantiate copies only serialized fields, meaning public ones or
                    // ones marked SerializeField. This stub also copies private fields without
                    // that attribute and skips only NonSerialized fields and readonly reference
                    // fields.
                    if (field.IsNotSerialized || field.IsInitOnly && field.FieldType.IsClass)
                    {
                        continue;
                    }
                    object fresh = field.GetValue(to);
                    object value = CopyValue(field.GetValue(from), map);
                    // Runtime holders that the engine would not copy (searches, tables) stay
                    // those that the new component made.
                    if (fresh != null && value != null && !IsCopied(value.GetType()))
                    {
                        continue;
                    }
                    field.SetValue(to, value);
                }
            }
        }

        private static bool IsCopied(Type type) => type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray
            || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || IsDeepCopied(type);

        // The stand-in's and the plug-in's own [Serializable] types are copied member by member.
        private static bool IsDeepCopied(Type type) => type.IsSerializable && !type.IsPrimitive && !type.IsEnum && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type);

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            if (IsDeepCopied(type))
            {
                object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
                CopyFields(value, copy, type, map);
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Listeners here sit in a private list that the stub's Instantiate copies, so a clone
        /// keeps them. In Unity, listeners added by AddListener are not serialized, and a clone
        /// starts without them.
        /// </summary>
        private List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
    }

    public class NetworkIdentity : Behaviour
    {
    }

    public static class NetworkServer
    {
        // The example runs as the host, so this peer is the server.
        public static bool active { get; set; } = true;

        /// <summary>
        /// Empty body: nothing is sent to clients, unlike the real NetworkServer.Spawn.
        /// </summary>
        public static void Spawn(GameObject gameObject)
        {
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;
        internal AsyncOperationHandle(T result) { this.result = result; }
        public T WaitForCompletion() => result;
    }

    public static class Addressables
    {
        /// <summary>
        /// The asset is loaded at once when the handle is made, and WaitForCompletion just returns
        /// it. Addressables loads asynchronously, and its WaitForCompletion blocks until the load
        /// ends.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => new AsyncOperationHandle<T>((T)RoR2.AssetCatalog.Load(key.ToString(), typeof(T)));
    }
}
