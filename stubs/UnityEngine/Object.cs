// Stand-in for the Unity engine (UnityEngine.dll): objects, components, physics bodies and the
// object lookups the plugin calls. No engine runs here; Engine.cs steps the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int lastId;
        int id = ++lastId;
        string objName = "";
        internal bool dead;
        public HideFlags hideFlags;

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }

        // As in the engine, the object goes at the end of the frame.
        public static void Destroy(Object o) { if ((object)o != null) Engine.doomed.Add(o); }
        // The one scene is never unloaded, so every object is kept anyway.
        public static void DontDestroyOnLoad(Object o) { }
        public static Object[] FindObjectsOfType(Type t) { return Engine.Find(t, false); }

        // A destroyed object compares equal to null, as the engine's objects do.
        static bool Gone(Object o) { return (object)o == null || o.dead; }
        public static bool operator ==(Object a, Object b) { return Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return this == (o as Object); }
        public override int GetHashCode() { return id; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent(typeof(Transform));
        }

        public Transform transform { get { return (Transform)comps[0]; } }
        public bool activeSelf { get { return active; } }
        public void SetActive(bool on) { active = on; }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(); } }

        // The loader adds plugin classes that it only knows by Type.
        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t);
            c.go = this;
            comps.Add(c);
            Engine.Call(c, "Awake");
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (!c.dead && c is T) return (T)(object)c;
            return default(T);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 forward = Vector3.forward;
    }

    public class Camera : Behaviour
    {
        // The game draws no camera of its own here.
        public static Camera main { get { return null; } }
    }

    public enum ForceMode { Force, Acceleration }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public float drag;
        internal Vector3 accel;

        // Bodies never sleep here.
        public void WakeUp() { }

        // The force acts in the next physics step; mass is 1.
        public void AddForce(Vector3 force, ForceMode mode) { accel = accel + force; }
    }

    public class Collider : Behaviour
    {
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public class CharacterController : Collider { }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 center, float radius)
        {
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in Engine.Find(typeof(Collider), false))
                if ((c.transform.position - center).magnitude <= radius) hits.Add(c);
            return hits.ToArray();
        }

        // Moves every body that is not kinematic: force, then the drag, then the move.
        internal static void Step(float dt)
        {
            foreach (Rigidbody b in Engine.Find(typeof(Rigidbody), false))
            {
                if (!b.isKinematic)
                {
                    b.velocity = (b.velocity + b.accel * dt) * Mathf.Max(0f, 1f - b.drag * dt);
                    b.transform.position = b.transform.position + b.velocity * dt;
                }
                b.accel = new Vector3();
            }
        }
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type t) { return Engine.Find(t, true); }
    }

    public enum TextureFormat { RGBA32 }

    // Nothing is drawn here, so a texture keeps no pixels.
    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

namespace UnityEngine.SceneManagement
{
    // Every object lives in the one loaded scene.
    public struct Scene
    {
        public bool IsValid() { return true; }
    }
}
