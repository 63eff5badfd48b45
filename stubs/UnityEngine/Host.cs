// Stand-in for Unity's engine (UnityEngine): Host, the player loop for the start and tests (frames, scenes, input feeds, log); not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // ---- Scenes: Application.LoadLevel(name) runs Scenes[name] at the end of the frame.
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        // ---- Log: every Debug.Log, print and logged exception.
        public static Action<string> OnLog;
        public static List<string> LogLines = new List<string>();

        // ---- Input feeds.
        public static Vector3 MousePosition;
        public static void MouseDown(int button) => nextDown.Add(button);
        public static void MouseUp(int button) => nextUp.Add(button);
        public static void Key(KeyCode key) => nextKeys.Add(key);
        public static void PressButton(string label) => pressedButtons.Add(label);
        public static void Type(int field, string text) => typedFields[field] = text;

        // ---- What OnGUI drew in the last frame.
        public static List<string> GuiLabels = new List<string>();
        public static List<string> GuiButtons = new List<string>();
        public static List<string> GuiFields = new List<string>();

        // Every live GameObject, inactive ones too, in creation order.
        public static IEnumerable<GameObject> Objects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject g in objects) if (!g.destroyed) list.Add(g);
                return list;
            }
        }

        // One frame of 1/60 s.
        public static void Frame()
        {
            Time.frameCount++;
            // deltaTime is a fixed 1/60 s whatever the real time taken, where Unity measures each
            // frame; timeScale is always 1 here, so this value never changes.
            Time.deltaTime = (float)(1.0 / 60.0) * Time.timeScale;
            timeD += Time.deltaTime;
            Time.time = (float)timeD;

            (downNow, nextDown) = (nextDown, downNow);
            (upNow, nextUp) = (nextUp, upNow);
            (keysNow, nextKeys) = (nextKeys, keysNow);

            var comps = new List<Component>();
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed) comps.AddRange(g.components);

            // Only Start, Update and OnGUI are sent, with coroutines run between Update and OnGUI;
            // Unity's FixedUpdate and LateUpdate never run here.
            foreach (Component c in comps)
                if (!c.started && c.awoken && Runs(c)) { c.started = true; Call(c, "Start"); }
            foreach (Component c in comps)
                if (c.started && Runs(c)) Call(c, "Update");

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.waitFor != null && co.waitFor.done) co.waitFor = null;
                if (co.done || co.waitFor != null || co.lastFrame >= Time.frameCount) continue;
                if (timeD + 1e-6 < co.resumeAt) continue;
                co.resumeAt = 0;
                Step(co);
            }
            coroutines.RemoveAll(co => co.done);

            guiLabels = new List<string>(); guiButtons = new List<string>(); guiFields = new List<string>();
            guiFieldIndex = 0;
            // OnGUI runs once per frame here; Unity usually calls it several times per frame, once
            // per GUI event such as layout and repaint, so code that counts calls sees fewer here.
            foreach (Component c in comps)
                if (c.started && Runs(c)) Call(c, "OnGUI");
            GuiLabels = guiLabels; GuiButtons = guiButtons; GuiFields = guiFields;

            DestroyPending();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadNow(level);
            }

            downNow.Clear(); upNow.Clear(); keysNow.Clear();
        }

        // Frame() repeated, 60 a second.
        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < n; i++) Frame();
        }

        // ===================== internals used by the engine stand-in =====================

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<GameObject> pendingWake = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingLevel;
        static bool building;
        static double timeD;

        static HashSet<int> nextDown = new HashSet<int>(), downNow = new HashSet<int>();
        static HashSet<int> nextUp = new HashSet<int>(), upNow = new HashSet<int>();
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        static readonly List<string> pressedButtons = new List<string>();
        static readonly Dictionary<int, string> typedFields = new Dictionary<int, string>();
        static List<string> guiLabels = new List<string>(), guiButtons = new List<string>(), guiFields = new List<string>();
        static int guiFieldIndex;

        internal static bool MouseDownNow(int button) => downNow.Contains(button);
        internal static bool MouseUpNow(int button) => upNow.Contains(button);
        internal static bool KeyDownNow(KeyCode key) => keysNow.Contains(key);

        internal static void GuiLabel(string text) => guiLabels.Add(text);

        internal static bool GuiButton(string text)
        {
            guiButtons.Add(text);
            return pressedButtons.Remove(text);
        }

        internal static string GuiTextField(string text)
        {
            int index = guiFieldIndex++;
            if (typedFields.TryGetValue(index, out string typed))
            {
                typedFields.Remove(index);
                text = typed;
            }
            guiFields.Add(text);
            return text;
        }

        internal static void Log(string line)
        {
            LogLines.Add(line);
            OnLog?.Invoke(line);
        }

        static void LogException(Exception e) => Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        internal static void Register(GameObject g) => objects.Add(g);

        // ---- Lifecycle messages, found by name (private too) on any component.

        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

        static MethodInfo Method(System.Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (System.Type t = type; t != null && t != typeof(Component) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        static void Call(Component c, string name)
        {
            if (c.destroyed) return;
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return;
            try
            {
                // A thrown exception becomes an ordinary log line through Log, where Unity reports
                // it as an error; the loop then goes on with the next component.
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;
        static bool Runs(Component c) => !c.destroyed && Enabled(c) && c.gameObject.activeInHierarchy;

        // Brings the object and its children in line with their active state: Awake and OnEnable when
        // active, OnDisable (and coroutines stopped) when not. Deferred while a scene builder runs.
        internal static void Sync(GameObject g)
        {
            if (building) { pendingWake.Add(g); return; }
            SyncTree(g);
        }

        static void SyncTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Component c in g.components.ToArray()) SyncComponentNow(c);
            foreach (Transform child in g.transform.children.ToArray()) SyncTree(child.gameObject);
        }

        static void SyncComponentNow(Component c)
        {
            if (c.destroyed || c.gameObject.destroyed) return;
            if (c.gameObject.activeInHierarchy)
            {
                if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
                if (!c.onEnabled && Enabled(c) && c.gameObject.activeInHierarchy && !c.destroyed)
                {
                    c.onEnabled = true;
                    Call(c, "OnEnable");
                }
            }
            else if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }
            if (c.onEnabled && (!Enabled(c) || !c.gameObject.activeInHierarchy))
            {
                c.onEnabled = false;
                Call(c, "OnDisable");
            }
        }

        // ---- Destroy (end of frame) and scene loading.

        internal static void QueueDestroy(Object o) => pendingDestroy.Add(o);

        static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                DestroyTree(g);
                g.transform.AttachRaw(null);
            }
            else if (o is Component c)
            {
                Retire(c);
                c.gameObject.components.Remove(c);
            }
        }

        // The whole trees: every OnDisable first (other components still there), then gone.
        static void DestroyTree(params GameObject[] roots)
        {
            var tree = new List<GameObject>();
            foreach (GameObject g in roots) Gather(g, tree);
            foreach (GameObject o in tree) foreach (Component c in o.components.ToArray()) Disable(c);
            foreach (GameObject o in tree)
            {
                foreach (Component c in o.components) c.destroyed = true;
                o.destroyed = true;
            }
        }

        static void Gather(GameObject g, List<GameObject> tree)
        {
            if (g.destroyed) return;
            tree.Add(g);
            foreach (Transform child in g.transform.children) Gather(child.gameObject, tree);
        }

        static void Disable(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.onEnabled) { c.onEnabled = false; Call(c, "OnDisable"); }
        }

        // One component: OnDisable if enabled, coroutines stopped, then gone.
        static void Retire(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            c.destroyed = true;
        }

        static void LoadNow(string level)
        {
            DestroyTree(objects.FindAll(g => !g.destroyed && g.transform.parentT is null && !g.keep).ToArray());
            objects.RemoveAll(g => g.destroyed);
            Application.loadedLevelName = level;
            // An unknown level name only clears the scene and sets loadedLevelName; Unity instead
            // reports that the level is not in the build settings and loads nothing.
            if (!Scenes.TryGetValue(level, out Action builder) || builder == null) return;
            building = true;
            try { builder(); }
            catch (Exception e) { LogException(e); }
            finally { building = false; }
            GameObject[] wake = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (GameObject g in wake) SyncTree(g);
        }

        // ---- Coroutines.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, lastFrame = Time.frameCount };
            if (routine == null) { co.done = true; return co; }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        // Runs the coroutine to its next yield: null or any other object waits a frame, WaitForSeconds
        // its time, a Coroutine its end; a nested IEnumerator runs to its end first.
        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Complete(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    co.waitFor = other;
                    other.waiters.Add(co);
                    return;
                }
                if (y is WaitForSeconds w) co.resumeAt = timeD + w.seconds;
                // Unity would hold a coroutine that yields a WWW until its download is done; here
                // it waits only the one frame, and the WWW has already read its file when it was
                // constructed.
                return;
            }
        }

        static void Complete(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine w in co.waiters.ToArray())
            {
                if (w.done || w.waitFor != co) continue;
                w.waitFor = null;
                Step(w);
            }
        }
    }
}
