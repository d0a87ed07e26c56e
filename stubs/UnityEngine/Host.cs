// Stand-in for the Unity player loop and scene building; not part of Unity. The host (the example
// or a test) registers scenes, builds objects with their inspector values and runs frames here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Component> _pending = new List<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int _building;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>
        /// Builds objects as a scene file would hold them: inspector values are set before Awake and
        /// OnEnable, which run when the build ends.
        /// </summary>
        public static void Build(Action build)
        {
            _building++;
            try { build(); }
            finally { _building--; }
            if (_building > 0) return;
            Component[] arrived = _pending.ToArray();
            _pending.Clear();
            foreach (Component c in arrived) if (c.go.Live) Wake(c);
        }

        /// <summary>Keeps the object out of the running scene, with no messages, until it is instantiated.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>Sets a field as the inspector would, private ones too.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>One frame: a pending scene load, Start, triggers, Update, coroutines, gizmos, destroys.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            SceneManager.LoadPending();
            Time.Advance(dt);
            foreach (Behaviour b in Behaviours())
            {
                if (b.started || !b.enabled || !b.go.Live) continue;
                b.started = true;
                Send(b, "Start");
            }
            // Physics steps exactly once per frame here, and FixedUpdate and LateUpdate are never
            // sent. Unity runs FixedUpdate on a fixed timestep, possibly several times a frame,
            // and sends LateUpdate after Update.
            Physics.Step();
            foreach (Behaviour b in Behaviours()) if (b.started && b.enabled && b.go.Live) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToArray()) c.Tick();
            coroutines.RemoveAll(c => c.done);
            Gizmos.drawn.Clear();
            // Sent in every frame here, whereas Unity sends OnDrawGizmos only in the editor's
            // views, and only when gizmos are shown.
            foreach (Behaviour b in Behaviours()) if (b.enabled && b.go.Live) Send(b, "OnDrawGizmos");
            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queued) DestroyNow(o);
            }
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - dt / 2; t += dt) Frame(dt);
        }

        /// <summary>Destroys every object and clears the stand-ins' state, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            scenes.Clear();
            _pending.Clear();
            Time.Reset();
            SceneManager.Reset();
            Physics.overlaps.Clear();
            PlayerPrefs.values.Clear();
            Resources.assets.Clear();
            InputSystem.InputSystem.actions = null;
            InputSystem.Mouse.current = new InputSystem.Mouse();
            FMODUnity.RuntimeManager.Reset();
        }

        private static List<Behaviour> Behaviours() =>
            objects.Where(g => g.Live).SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.awoken).ToList();

        internal static void Arrive(Component c)
        {
            if (_building > 0) _pending.Add(c);
            else if (c.go.Live) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            FillSerialized(c);
            Send(c, "Awake");
            if (c is Behaviour b && b.enabled && c.go.Live && !c.destroyed) Send(c, "OnEnable");
        }

        /// <summary>Awake or OnEnable down a hierarchy that became active, OnDisable down one that did not.</summary>
        internal static void Activate(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (on && !c.awoken) Arrive(c);
                else if (c is Behaviour b && b.enabled && c.awoken) Send(c, on ? "OnEnable" : "OnDisable");
                if (!on) StopCoroutines(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject, on);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = go.transform.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (o is Component comp)
            {
                if (comp is Behaviour b && b.enabled && comp.awoken && comp.go.Live) Send(comp, "OnDisable");
                if (comp.awoken) Send(comp, "OnDestroy");
                StopCoroutines(comp);
                comp.go.components.Remove(comp);
            }
            o.destroyed = true;
        }

        private static void StopCoroutines(Component c)
        {
            foreach (Coroutine r in coroutines) if (r.owner == (object)c) r.done = true;
        }

        /// <summary>Clones the object, its children and components with their serialized fields.</summary>
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(original, map);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            root.transform.SetPositionAndRotation(position, rotation);
            foreach (Object o in map.Values) if (o is Component c) Arrive(c);
            return root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Serialized fields only (public or [SerializeField]); references into the original point at the clone.
        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    if (!Serialized(f)) continue;
                    object value = f.GetValue(src);
                    // Only a direct Object reference or an Object[] is remapped to the clone here.
                    // A List, an array of non-Object values or a serializable class instance stays
                    // shared with the original, whereas Unity's Instantiate gives the clone its
                    // own copy.
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy[i] != null && map.TryGetValue(copy[i], out Object m)) copy[i] = m;
                        value = copy;
                    }
                    f.SetValue(dst, value);
                }
            }
        }

        private static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        // As Unity's serializer leaves them: a serialized string, array, list or serializable class is never null.
        private static void FillSerialized(Component c)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    Type type = f.FieldType;
                    if (!Serialized(f) || f.GetValue(c) != null || typeof(Object).IsAssignableFrom(type)) continue;
                    if (type == typeof(string)) f.SetValue(c, "");
                    else if (type.IsArray) f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>Calls the message method if the component's script has one, private ones too.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            Type type = c.GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Component); t = t.BaseType)
                    method = t.GetMethods(Members).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                _messages[(type, message)] = method;
            }
            // An exception thrown by the script ends the rest of the frame here; Unity logs it and
            // goes on with the other scripts.
            try { method?.Invoke(c, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }
}
