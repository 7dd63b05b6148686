// Stand-in for Unity's API, written for this game's calls: the frame loop that the Unity player runs.
// Engine is not Unity's: the host (examples/Play, the tests) calls Step or Run, registers its scene builders and
// reads Application.quitRequested. One step: Awake, Start, FixedUpdate and triggers (when time runs), Update,
// due Invokes, coroutines, destroys, a pending scene load and then the new scene's first frame. A script's
// exception is printed and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Step is one fixed step: FixedUpdate and Update run once each with the same
        /// deltaTime. In Unity, frames vary in length and FixedUpdate may run zero or several times
        /// per frame.
        /// </summary>
        public const float fixedStep = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<SphereCollider> spheres = new List<SphereCollider>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int sceneToLoad = -1;
        static long frame;

        public static float unscaledTime { get; private set; }

        class Invocation { public MonoBehaviour target; public string method; public float time, repeat; }
        class Routine { public MonoBehaviour owner; public string name; public IEnumerator body; public long frame; }

        public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

        // Forgets every object, pending call and key, and sets time running again: a new start of the player.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) destroyNow(g);
            objects.Clear(); spheres.Clear(); behaviours.Clear(); invocations.Clear(); routines.Clear(); destroyQueue.Clear();
            Physics.touching.Clear();
            sceneToLoad = -1;
            unscaledTime = 0;
            Time.timeScale = 1;
            Input.reset();
            Application.quitRequested = false;
        }

        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parentTransform == null && !g.keepOnLoad) destroyNow(g);
            scenes[buildIndex]();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / fixedStep); i > 0; i--) Step();
        }

        public static void Step()
        {
            frame++;
            unscaledTime += fixedStep;
            Time.unscaledDeltaTime = fixedStep;
            Time.deltaTime = fixedStep * Time.timeScale;
            Input.beginStep();

            foreach (MonoBehaviour m in behaviours.ToArray())
                if (!m.awoken && !m.destroyed && m.gameObject.activeInHierarchy) { m.awoken = true; call(m, "Awake"); }
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (m.awoken && !m.started && running(m)) { m.started = true; call(m, "Start"); }
            if (Time.deltaTime > 0)
            {
                foreach (MonoBehaviour m in behaviours.ToArray())
                    if (m.started && running(m)) call(m, "FixedUpdate");
                Physics.checkTriggers();
            }
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (m.started && running(m)) call(m, "Update");

            foreach (Invocation i in invocations.ToArray())
            {
                if (!invocations.Contains(i)) continue;
                if (!Object.alive(i.target)) { invocations.Remove(i); continue; }
                i.time -= Time.deltaTime;
                if (i.time > 1e-4f) continue;
                if (i.repeat < 0) invocations.Remove(i); else i.time += i.repeat;
                call(i.target, i.method);
            }
            // A coroutine resumes on the next Step whatever it yields, whereas Unity honours waits
            // such as WaitForSeconds.
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && r.frame != frame) advance(r);

            foreach (Object o in destroyQueue.ToArray()) destroyNow(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(m => m.destroyed);
            spheres.RemoveAll(s => s.destroyed);
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                LoadScene(index);
                Step();
            }
        }

        static bool running(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;

        internal static void register(GameObject g) { objects.Add(g); }

        internal static void register(Component c)
        {
            if (c is MonoBehaviour m) behaviours.Add(m);
            if (c is SphereCollider s) spheres.Add(s);
        }

        static MethodInfo find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1) { found = mi; break; }
            return methods[(type, name)] = found;
        }

        internal static void call(MonoBehaviour m, string method, object argument = null)
        {
            MethodInfo mi = find(m.GetType(), method);
            if (mi == null) return;
            try { mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { argument }); }
            catch (TargetInvocationException e) { report(m, method, e.InnerException); }
        }

        static void report(MonoBehaviour m, string method, Exception e) =>
            Console.Error.WriteLine("Exception in " + m.GetType().Name + "." + method + ": " + e);

        internal static void invoke(MonoBehaviour m, string method, float time, float repeat) =>
            invocations.Add(new Invocation { target = m, method = method, time = time, repeat = repeat });

        internal static void cancelInvoke(MonoBehaviour m, string method) =>
            invocations.RemoveAll(i => i.target == m && i.method == method);

        internal static void startCoroutine(MonoBehaviour m, string method)
        {
            MethodInfo mi = find(m.GetType(), method);
            Routine r = new Routine { owner = m, name = method, body = (IEnumerator)mi.Invoke(m, null), frame = frame };
            routines.Add(r);
            advance(r);
        }

        internal static void stopCoroutine(MonoBehaviour m, string method) =>
            routines.RemoveAll(r => r.owner == m && r.name == method);

        static void advance(Routine r)
        {
            if (!Object.alive(r.owner)) { routines.Remove(r); return; }
            try { if (!r.body.MoveNext()) routines.Remove(r); }
            catch (Exception e) { routines.Remove(r); report(r.owner, r.name, e); }
        }

        internal static void destroyLater(Object o)
        {
            if (Object.alive(o)) destroyQueue.Add(o);
        }

        /// <summary>
        /// No OnDestroy is sent here; Unity calls it on each destroyed script.
        /// </summary>
        static void destroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                g.transform.parentTransform?.children.Remove(g.transform);
                g.transform.parentTransform = null;
                markDestroyed(g);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void markDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform child in g.transform.children) markDestroyed(child.gameObject);
            objects.Remove(g);
        }

        // A deep copy of the hierarchy: every reference that points inside it is re-pointed at its copy.
        internal static GameObject instantiate(GameObject original, Vector3? position, Quaternion? rotation)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = copyTree(original, null, copies);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position ?? original.transform.position;
            copy.transform.rotation = rotation ?? original.transform.rotation;
            foreach (object made in copies.Values)
                if (made is Component c && !(made is Transform))
                    for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            f.SetValue(c, repoint(f.GetValue(c), copies));
            return copy;
        }

        static GameObject copyTree(GameObject source, Transform parent, Dictionary<object, object> copies)
        {
            GameObject g = new GameObject(source.name, source.transform is RectTransform);
            g.tag = source.tag;
            g.activeFlag = source.activeFlag;
            copies[source] = g;
            copies[source.transform] = g.transform;
            if (source.transform is RectTransform rect) ((RectTransform)g.transform).sizeDelta = rect.sizeDelta;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            if (parent != null) { g.transform.parentTransform = parent; parent.children.Add(g.transform); }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component made = (Component)c.shallowCopy();
                if (made is MonoBehaviour m) m.awoken = m.started = false;
                g.attach(made);
                copies[c] = made;
            }
            foreach (Transform child in source.transform.children) copyTree(child.gameObject, g.transform, copies);
            return g;
        }

        static object repoint(object value, Dictionary<object, object> copies)
        {
            if (value is Object o) return copies.TryGetValue(o, out object made) ? made : value;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(repoint(copy.GetValue(i), copies), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(repoint(item, copies));
                return copy;
            }
            return value;
        }
    }
}
