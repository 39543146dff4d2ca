// Stand-in for what Unity's player does around the scripts (not a Unity API): it holds the scenes
// and resources that the host registers, loads a scene, and runs the frame loop: Awake, Start,
// Update, Invoke timers, delayed Destroys, coroutines and messages, then a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Host
    {
        class Timer { public double due; public Object owner; public Action action; }

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static readonly List<string[]> messages = new List<string[]>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static double now;
        static bool building;
        static string pendingScene;

        public static string sceneName { get; private set; }

        public static void Print(string line) { Console.Out.WriteLine(line); }

        public static void UsePlayerPrefs(string file) { PlayerPrefs.Use(file); }

        public static void AddScene(string name, Action build) { scenes[name] = build; }

        // A prefab or asset: kept out of the scene, handed out by Resources.Load.
        public static void AddResource(string path, Object asset)
        {
            if (asset is GameObject go) MakeAsset(go);
            resources[path] = asset;
        }

        static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            live.Remove(go);
            foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
        }

        /// <summary>
        /// A path that nothing registered gets a blank 100×100 Texture2D, kept for later loads,
        /// where Unity's Resources.Load returns null.
        /// </summary>
        internal static Object Load(string path)
        {
            if (!resources.TryGetValue(path, out Object asset))
            {
                asset = new Texture2D(100, 100) { name = path };   // art that nothing registered: a blank placeholder
                resources[path] = asset;
            }
            return asset;
        }

        internal static void Add(GameObject go) { live.Add(go); }
        internal static List<GameObject> Live() { return new List<GameObject>(live); }

        // Application.LoadLevel: the scene is replaced at the end of the frame.
        internal static void RequestScene(string name) { pendingScene = name; }

        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject go in Live()) Destroy(go);
            timers.Clear();
            routines.Clear();
            now = 0;
            sceneName = name;
            building = true;
            try { scenes[name](); }
            finally { building = false; }
            foreach (GameObject go in Live()) Wake(go);
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            now += Time.deltaTime;
            List<string[]> mail = new List<string[]>(messages);
            messages.Clear();
            foreach (string[] m in mail) Deliver(m[0], m[1], m[2]);

            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in Live())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb) scripts.Add(mb);
            foreach (MonoBehaviour mb in scripts)
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in scripts)
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "Update");

            foreach (Timer t in timers.Where(t => t.due <= now).OrderBy(t => t.due).ToList())
                if (timers.Remove(t)) Guard(t.action);

            // The value a coroutine yields is never read, so each live routine steps once a frame
            // whatever it yields. Unity honours yielded waits such as WaitForSeconds.
            foreach (KeyValuePair<MonoBehaviour, IEnumerator> r in routines.ToArray())
            {
                bool more = false;
                if (!r.Key.destroyed) Guard(() => more = r.Value.MoveNext());
                if (!more) routines.Remove(r);
            }

            Input.EndFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // The mouse as the host's user moves it, in screen points; seen by Input on the next frame.
        public static void MouseDown(Vector3 point) { Input.mousePosition = point; Input.down = true; }
        public static void MouseMove(Vector3 point) { Input.mousePosition = point; }
        public static void MouseUp(Vector3 point) { Input.mousePosition = point; Input.up = true; }

        // Awake for each component of an active object that has not had it, as Unity does on load,
        // on Instantiate, on AddComponent and on the first SetActive(true).
        internal static void Wake(GameObject go)
        {
            if (building || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (!c.awoken)
                {
                    c.awoken = true;
                    Guard(c.Awaken);
                }
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Later(float delay, Object owner, Action action)
        {
            timers.Add(new Timer { due = now + delay, owner = owner, action = action });
        }

        internal static void Cancel(Object owner) { timers.RemoveAll(t => ReferenceEquals(t.owner, owner)); }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
        }

        /// <summary>
        /// Takes effect at once, where Unity defers Destroy to the end of the current frame; the
        /// object compares equal to null right away.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (Component c in go.components) { c.destroyed = true; Cancel(c); }
                go.transform.parent = null;
                live.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                Cancel(c);
            }
            obj.destroyed = true;
        }

        // Runs a script's callback found by name (private ones and ones declared in a base class too);
        // an exception is logged and the frame goes on, as in Unity.
        internal static void Call(Component target, string name, string arg = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
            Guard(() => m.Invoke(target, args));
        }

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                methods[key] = found;
            }
            return found;
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        internal static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building = true;
            GameObject copy;
            try { copy = Copy(original, map); }
            finally { building = false; }
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.Rotate(source.transform.eulerAngles);
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(cc);
                    map[c] = cc;
                }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        // A component's field values, with references into the copied hierarchy pointed at the copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Object[] array)
                    {
                        Object[] a = (Object[])array.Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (!ReferenceEquals(a[i], null) && map.TryGetValue(a[i], out Object m)) a[i] = m;
                        value = a;
                    }
                    f.SetValue(to, value);
                }
        }

        // UnitySendMessage: reaches the method of that name on the named object's components on the next frame.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void SendMessageFunction(string objectName, string methodName, string message);
        static readonly SendMessageFunction sendMessage = UnitySendMessage;

        [DllImport("__Internal")]
        static extern void UnitySetSendMessage(SendMessageFunction function);

        static Host()
        {
            try { UnitySetSendMessage(sendMessage); }
            catch (DllNotFoundException) { }
        }

        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            messages.Add(new[] { objectName, methodName, message });
        }

        static void Deliver(string objectName, string methodName, string message)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null) { Debug.Log("SendMessage: no object " + objectName); return; }
            foreach (Component c in go.components.ToArray()) Call(c, methodName, message);
        }
    }
}
