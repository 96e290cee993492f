// Stand-in for Unity's player loop: the host registers scenes, steps frames and sends the scripts their
// messages (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnDestroy, 2D triggers), and runs
// coroutines, Invoke, Destroy, Instantiate and scene loads. The example and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // Leaves room for the rounding of summed frame lengths when a delay is due.
        private const double Slack = 1e-5;

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1;
        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly List<(double due, Object owner, Action act)> _timers = new List<(double, Object, Action)>();
        private static readonly List<GameObject> _doomed = new List<GameObject>();
        private static readonly Queue<int> _loads = new Queue<int>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();
        private static bool _building;
        private static int _frame;
        private static double _now;

        public static bool QuitRequested { get; internal set; }
        public static int SceneLoads { get; private set; }

        /// <summary>Registers a scene in build order, or replaces the builder of one of that name.</summary>
        public static void AddScene(string name, Action build)
        {
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) scenes.Add((name, build));
            else scenes[index] = (name, build);
        }

        /// <summary>Steps one frame of the given length, with the frame's typed text and keys down.</summary>
        public static void Step(float seconds, string typed = "", params KeyCode[] keys)
        {
            _frame++;
            Time.deltaTime = seconds * Time.timeScale;
            _now += Time.deltaTime;
            Input.inputString = typed;
            Input.keysDown = keys;

            foreach (MonoBehaviour script in Running().Where(s => !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            // FixedUpdate runs once per frame with the frame's deltaTime, whereas Unity runs it
            // zero or more times a frame at a fixed step and gives fixedDeltaTime as deltaTime
            // there.
            foreach (MonoBehaviour script in Running()) Send(script, "FixedUpdate");
            Triggers();
            foreach (MonoBehaviour script in Running()) Send(script, "Update");
            RunRoutines();
            foreach (var timer in _timers.Where(t => _now + Slack >= t.due).ToList())
            {
                _timers.Remove(timer);
                if (!timer.owner.destroyed) timer.act();
            }

            // What an OnDestroy destroys goes in the same pass.
            for (int i = 0; i < _doomed.Count; i++) Kill(_doomed[i]);
            _doomed.Clear();
            while (_loads.Count > 0) LoadNow(_loads.Dequeue());
            Input.inputString = "";
            Input.keysDown = new KeyCode[0];
        }

        /// <summary>The live components of type T on objects active in the hierarchy, optionally by object name.</summary>
        public static List<T> FindAll<T>(string name = null) =>
            objects.Where(o => o.activeInHierarchy && (name == null || o.name == name)).SelectMany(o => o.components.OfType<T>()).ToList();

        public static T Find<T>(string name = null) => FindAll<T>(name).FirstOrDefault();

        /// <summary>Sets a serialized field by name, as Unity's loader does from the scene.</summary>
        public static T Set<T>(this T target, string field, object value) where T : Component
        {
            Serialized(target.GetType()).Single(f => f.Name == field).SetValue(target, value);
            return target;
        }

        internal static void RequestLoad(int index) => _loads.Enqueue(index);

        private static void LoadNow(int index)
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList()) Kill(root);
            objects.Clear();
            _routines.Clear();
            _timers.Clear();
            _touching.Clear();
            activeScene = index;
            SceneLoads++;
            // The scene's objects wake once all of them are built and their fields set.
            _building = true;
            try
            {
                scenes[index].build();
            }
            finally
            {
                _building = false;
            }
            foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList()) Refresh(root);
        }

        private static List<MonoBehaviour> Running() =>
            objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.running).ToList();

        internal static void Send(MonoBehaviour script, string message, params object[] args)
        {
            Type type = script.GetType();
            if (!_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType) method = t.GetMethod(message, Members);
                _methods[(type, message)] = method;
            }
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // Sends Awake, OnEnable and OnDisable as the objects' active and enabled states have changed.
        internal static void Refresh(GameObject go)
        {
            if (_building) return;
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList()) Refresh(script);
            foreach (Transform child in go.transform.children.ToList()) Refresh(child.gameObject);
        }

        internal static void Refresh(MonoBehaviour script)
        {
            if (_building || script.destroyed) return;
            bool active = script.gameObject.activeInHierarchy;
            if (active && !script.awoken)
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            bool run = active && script.enabled && script.awoken;
            if (run == script.running) return;
            script.running = run;
            Send(script, run ? "OnEnable" : "OnDisable");
        }

        // A new component gets its serializable fields made, then wakes at once outside a scene build.
        internal static void Prepare(Component component)
        {
            foreach (FieldInfo field in Serialized(component.GetType()))
                if (field.GetValue(component) == null && field.FieldType.IsSerializable && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            if (component is MonoBehaviour script) Refresh(script);
        }

        private static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(Members))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        yield return field;
        }

        internal static void Destroy(GameObject go, float delay)
        {
            if (delay > 0f) _timers.Add((_now + delay, go, () => _doomed.Add(go)));
            else _doomed.Add(go);
        }

        private static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>())
            {
                if (script.running) Send(script, "OnDisable");
                script.running = false;
                if (script.awoken) Send(script, "OnDestroy");
            }
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
        }

        // Copies the hierarchy with new components whose serialized fields are copied, references into the
        // copied hierarchy pointing at the copies; the copy wakes once whole.
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<Object, Object>();
            bool building = _building;
            _building = true;
            GameObject copy = Copy(source, copies);
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (FieldInfo field in Serialized(pair.Key.GetType()))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            _building = building;
            Refresh(copy);
            return (T)copies[original];
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { tag = source.tag };
            copy.transform.localPosition = source.transform.localPosition;
            if (!source.activeSelf) copy.SetActive(false);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component made = copy.AddComponent(component.GetType());
                if (component is Behaviour behaviour) ((Behaviour)made).enabled = behaviour.enabled;
                copies[component] = made;
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Lists and other values that are not arrays are shared with the original rather than
        /// copied, unlike Unity's Instantiate, which copies serialized lists and nested
        /// serializable objects.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj && copies.TryGetValue(obj, out Object copy)) return copy;
            if (!(value is Array array)) return value;
            var result = (Array)array.Clone();
            for (int i = 0; i < result.Length; i++) result.SetValue(Remap(result.GetValue(i), copies), i);
            return result;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Advance(routine)) _routines.Add(routine);
            return new Coroutine();
        }

        // Runs the routine to its next yield; a WaitForSeconds is due after that much scaled time.
        private static bool Advance(Routine routine)
        {
            if (!routine.body.MoveNext()) return false;
            routine.frame = _frame;
            // Any yielded value other than WaitForSeconds, another coroutine included, waits one
            // frame, whereas Unity waits for a yielded coroutine to finish.
            routine.due = _now + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        private static void RunRoutines()
        {
            foreach (Routine routine in _routines.ToList())
            {
                // Coroutines stop with their object's destruction or deactivation.
                if (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy) _routines.Remove(routine);
                else if (routine.frame != _frame && _now + Slack >= routine.due && !Advance(routine)) _routines.Remove(routine);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) =>
            _timers.Add((_now + delay, owner, () => Send(owner, method)));

        // Pairs of overlapping boxes, one of them a trigger, get OnTriggerEnter2D when they start to overlap
        // and OnTriggerExit2D when they stop, sent to the scripts of both objects.
        private static void Triggers()
        {
            // Unity sends trigger messages only when one of the pair has a Rigidbody2D, and it
            // sends collision messages for solid pairs; here any overlapping pair with a trigger
            // counts, and solid pairs get no message.
            List<Collider2D> colliders = FindAll<Collider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
                        touching.Add((colliders[i], colliders[j]));
            foreach (var (a, b) in touching.Where(p => !_touching.Contains(p)))
                Tell(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in _touching.Where(p => !touching.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed))
                Tell(a, b, "OnTriggerExit2D");
            _touching = touching;
        }

        private static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach (MonoBehaviour script in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(script, message, b);
            foreach (MonoBehaviour script in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(script, message, a);
        }
    }
}
