// Stand-in for the Unity engine (UnityEngine.dll): the frame loop, time, input, cursor, screen
// and the IMGUI record. No engine, renderer or window runs here: the game stand-in and the tests
// call Engine to step frames and to give the keys, clicks and typed text of a user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Time
    {
        internal static int frames;
        public static float fixedDeltaTime { get { return 0.02f; } }
        // A frame is one physics step and the game never pauses, so both clocks agree.
        public static float time { get { return frames * fixedDeltaTime; } }
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode k) { return k != KeyCode.None && k == Engine.key; }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Application
    {
        public static string unityVersion { get { return "stand-in"; } }
        // Nothing is opened here; the last URL is kept for the game's `world` command.
        public static string openedURL;
        public static void OpenURL(string url) { openedURL = url; }
    }

    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public float until;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        internal static KeyCode key;
        static KeyCode nextKey;
        internal static string focus = "", nextName = "";
        static string click, typedField, typedText;
        static bool hit;
        static readonly List<string> shown = new List<string>();
        static readonly Dictionary<string, int> seen = new Dictionary<string, int>();

        // The controls of the last OnGUI pass, in order: "button: X", "label: X", "field NAME: X".
        // A text repeated in one pass is told apart as "X #2", "X #3".
        public static string[] Controls { get { return shown.ToArray(); } }

        // Empties the scene and starts time, input and GUI afresh.
        public static void Reset()
        {
            objects.Clear(); doomed.Clear(); routines.Clear(); shown.Clear();
            Time.frames = 0;
            key = nextKey = KeyCode.None;
            focus = nextName = "";
            click = typedField = typedText = null;
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            GUIUtility.systemCopyBuffer = "";
            Application.openedURL = null;
            Random.rng = new System.Random(1);
        }

        public static void Step()
        {
            Time.frames++;
            key = nextKey; nextKey = KeyCode.None;
            foreach (MonoBehaviour b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
            Send("FixedUpdate");
            Physics.Step(Time.fixedDeltaTime);
            Send("Update");
            RunRoutines();
            Send("LateUpdate");
            shown.Clear(); seen.Clear();
            Event.current = new Event();
            Event.current.type = key != KeyCode.None ? EventType.KeyDown : EventType.Repaint;
            Event.current.keyCode = key;
            Send("OnGUI");
            Event.current = null;
            key = KeyCode.None;
            click = typedField = null;
            foreach (Object o in doomed)
            {
                GameObject g = o as GameObject;
                Component c = o as Component;
                if (g != null) { objects.Remove(g); foreach (Component k in g.comps) k.dead = true; }
                else if (c != null) c.go.comps.Remove(c);
                o.dead = true;
            }
            doomed.Clear();
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.fixedDeltaTime); n > 0; n--) Step();
        }

        // Each of these is one frame: the key is down in it, and its OnGUI pass takes the click or
        // the text. The click and the text say whether a control took them.
        public static void Press(KeyCode k) { nextKey = k; Step(); }

        public static bool Click(string text)
        {
            click = text; hit = false;
            Step();
            return hit;
        }

        public static bool Type(string field, string text)
        {
            typedField = field; typedText = text; hit = false;
            Step();
            return hit;
        }

        internal static string Record(string kind, string text)
        {
            int n;
            seen.TryGetValue(kind + ":" + text, out n);
            seen[kind + ":" + text] = ++n;
            string s = n > 1 ? text + " #" + n : text;
            shown.Add(kind + ": " + s);
            nextName = "";
            return s;
        }

        internal static bool Button(string text)
        {
            if (Record("button", text) != click) return false;
            // A click takes the keyboard focus off the text fields.
            click = null; hit = true; focus = "";
            return true;
        }

        internal static string TextField(string text)
        {
            string name = nextName;
            if (name == typedField) { text = typedText; typedField = null; hit = true; focus = name; }
            Record("field " + name, text);
            return text;
        }

        internal static Object[] Find(System.Type t, bool inactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in objects)
            {
                if (!inactive && !g.activeSelf) continue;
                if (t.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g.comps) if (!c.dead && t.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in Find(typeof(MonoBehaviour), false)) if (b.enabled) list.Add(b);
            return list;
        }

        // A behaviour added during this pass waits for the next one, and one that has not run its
        // Start yet gets no other call.
        static void Send(string method)
        {
            foreach (MonoBehaviour b in Live())
                if (b.started && b.enabled && b.gameObject.activeSelf) Call(b, method);
        }

        // Found by name, private ones too, as the engine does.
        internal static void Call(object target, string method)
        {
            MethodInfo m = null;
            for (System.Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e)
            {
                // The engine logs what a script throws and goes on with the frame.
                if (!(e.InnerException is ExitGUIException))
                    Console.Error.WriteLine(target.GetType().Name + "." + method + ": " + e.InnerException);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it)
        {
            Routine r = new Routine();
            r.owner = owner; r.it = it;
            // It runs at once up to its first yield, as in the engine.
            if (Advance(r)) routines.Add(r);
        }

        static bool Advance(Routine r)
        {
            try { if (!r.it.MoveNext()) return false; }
            catch (Exception e) { Console.Error.WriteLine("Coroutine: " + e); return false; }
            WaitForSeconds w = r.it.Current as WaitForSeconds;
            r.until = w != null ? Time.time + w.seconds : 0f;
            r.frame = Time.frames;
            return true;
        }

        // A coroutine resumes once a frame at most; it ends with its object.
        static void RunRoutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.owner.dead || !r.owner.gameObject.activeSelf) { routines.Remove(r); continue; }
                if (r.frame == Time.frames || Time.time < r.until) continue;
                if (!Advance(r)) routines.Remove(r);
            }
        }
    }
}
