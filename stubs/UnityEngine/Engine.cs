// A plain stand-in for the Unity engine (not the engine itself): the scene, the frame loop, script
// messages and coroutines, and EngineHost, the stand-in's own handle for the host that builds a
// scene in code and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Not part of the engine: what a host (the example, a test) uses to make prefabs, feed input,
    /// run frames and start afresh.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>A GameObject kept out of the scene, never found or updated, for Instantiate to copy.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isPrefab = true };

        /// <summary>Presses last one frame, the next one run.</summary>
        public static void PressButton(string buttonName) => Input.buttonsDown.Add(buttonName);
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);
        public static void PressMouseButton(int button) => Input.mouseDown.Add(button);
        public static void ReleaseMouseButton(int button) => Input.mouseUp.Add(button);

        /// <summary>Held values stay until changed.</summary>
        public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;
        public static void SetTouches(params Touch[] touches) => Input.touchList = touches;
        public static void SetMousePosition(Vector3 position) => Input.mouse = position;
        public static void SetJoystickNames(params string[] names) => Input.joysticks = names;

        /// <summary>Runs one frame of the given length, as the engine runs its frames.</summary>
        public static void Step(float deltaTime) => Scene.step(deltaTime);

        /// <summary>Forgets the scene, prefs, input, time, network flags and settings.</summary>
        public static void Reset() => Scene.reset();
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<GameObject> mouseOver = new HashSet<GameObject>();
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static IEnumerable<GameObject> active() => objects.Where(o => o.inScene && o.activeInHierarchy).ToArray();

        internal static IEnumerable<MonoBehaviour> behaviours(GameObject go) => go.components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToArray();

        internal static MethodInfo[] methods(Type type, string name)
        {
            if (!methodCache.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
                methodCache[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        static object convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return type.IsInstanceOfType(value) || !(value is IConvertible) ? value : Convert.ChangeType(value, type);
        }

        /// <summary>Runs a script method, as a coroutine where it returns IEnumerator; an exception is logged.</summary>
        internal static void invoke(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                var ps = method.GetParameters();
                var values = ps.Select((p, i) => convert(i < args.Length ? args[i] : null, p.ParameterType)).ToArray();
                if (method.Invoke(target, values) is IEnumerator routine)
                    target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Calls the named method, whatever its access, on every script of the given active objects.</summary>
        internal static void send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets.Where(o => o.activeInHierarchy))
                foreach (var b in behaviours(go))
                {
                    var ms = methods(b.GetType(), name).Where(m => m.GetParameters().Length <= 1).ToArray();
                    var m = ms.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1)) ?? ms.FirstOrDefault();
                    if (m == null) continue;
                    received = true;
                    invoke(b, m, new[] { value });
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            advance(c);
            return c;
        }

        static void advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) { coroutines.Remove(c); return; }
            // Any yielded value other than WaitForSeconds resumes on the next frame in this stub,
            // unlike Unity. Unity waits for a yielded Coroutine or nested routine to finish, and
            // for the end of the frame or the next physics step on WaitForEndOfFrame or
            // WaitForFixedUpdate.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.exactTime + w.seconds : 0;
            c.resumeFrame = frame + 1;
        }

        internal static void stopCoroutines() => coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);

        static void call(MonoBehaviour b, string name)
        {
            var m = methods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) invoke(b, m, new object[0]);
        }

        /// <summary>Awake runs once, when a script is on an active object in the scene.</summary>
        internal static void awaken(GameObject go)
        {
            // Awake is followed by no OnEnable in this stub; Unity calls OnEnable right after
            // Awake on each enabled script.
            if (!go.inScene || !go.activeInHierarchy) return;
            foreach (var b in behaviours(go).Where(b => !b.awoken))
            {
                b.awoken = true;
                call(b, "Awake");
            }
            foreach (var child in go.transform.children.ToArray()) awaken(child.gameObject);
        }

        /// <summary>OnMouseEnter / OnMouseExit as the cursor comes over or leaves a GUITexture with no pixel inset.</summary>
        static void sendMouseOver()
        {
            // Only GUITexture objects get mouse messages in this stub, and only OnMouseEnter and
            // OnMouseExit. Unity also tests colliders, and sends OnMouseOver every frame plus
            // OnMouseDown, OnMouseUp and OnMouseDrag.
            foreach (var go in active().Where(o => o.components.OfType<GUITexture>().Any()))
            {
                var p = go.transform.position;
                var s = go.transform.localScale;
                bool inside = Math.Abs(Input.mousePosition.x - p.x * Screen.width) <= s.x * Screen.width / 2
                    && Math.Abs(Input.mousePosition.y - p.y * Screen.height) <= s.y * Screen.height / 2;
                if (inside ? mouseOver.Add(go) : mouseOver.Remove(go))
                    send(new[] { go }, inside ? "OnMouseEnter" : "OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.exactTime += deltaTime;
            frame++;
            var running = active().SelectMany(behaviours).ToArray();
            foreach (var b in running.Where(b => !b.started))
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    call(b, "Start");
                }
            Physics.sendTriggers();
            sendMouseOver();
            // Update is the only message sent every frame in this stub, besides the first Start;
            // Unity also calls FixedUpdate and LateUpdate each frame.
            foreach (var b in running.Where(b => b.started))
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (coroutines.Contains(c) && frame >= c.resumeFrame && Time.exactTime >= c.resumeAt - 1e-5)
                    advance(c);
            foreach (var s in objects.SelectMany(o => o.components.OfType<AudioSource>()).Where(s => s.isPlaying))
                s.time += deltaTime;
            foreach (var obj in destroyQueue.ToArray()) remove(obj);
            destroyQueue.Clear();
            Input.endFrame();
        }

        /// <summary>
        /// Destroying sends no OnDestroy in this stub, unlike Unity, which sends it to each script
        /// it removes.
        /// </summary>
        static void remove(Object obj)
        {
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(r => r.owner == c);
                return;
            }
            var go = (GameObject)obj;
            go.transform.parent = null;
            void gone(GameObject o)
            {
                o.destroyed = true;
                objects.Remove(o);
                foreach (var comp in o.components) comp.destroyed = true;
                foreach (var child in o.transform.children) gone(child.gameObject);
            }
            gone(go);
            coroutines.RemoveAll(r => r.owner.destroyed);
        }

        /// <summary>
        /// Copies the object and its children. Scripts keep their public fields, as the editor
        /// serializes them; engine components keep all their state. References into the copied
        /// hierarchy point at the copies.
        /// </summary>
        internal static GameObject copy(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone(GameObject src, Transform parent)
            {
                var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
                dst.SetActive(src.activeSelf);
                map[src] = dst;
                map[src.transform] = dst.transform;
                dst.transform.parent = parent;
                dst.transform.localPosition = src.transform.localPosition;
                dst.transform.localRotation = src.transform.localRotation;
                dst.transform.localScale = src.transform.localScale;
                foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType());
                    n.gameObject = dst;
                    dst.components.Add(n);
                    map[c] = n;
                }
                foreach (var child in src.transform.children.ToArray()) clone(child.gameObject, dst.transform);
                return dst;
            }
            var root = clone(original, null);
            root.name = original.name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;
            object remap(object v)
            {
                if (v is Object o && map.TryGetValue(o, out var copied)) return copied;
                if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    var n = (Array)a.Clone();
                    for (int i = 0; i < n.Length; i++) n.SetValue(remap(n.GetValue(i)), i);
                    return n;
                }
                return v;
            }
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
            {
                bool script = pair.Key is MonoBehaviour;
                // Private fields marked SerializeField are not copied into a script in this stub.
                // A public list, or an array of values that are not engine objects, is shared by
                // copy and original. Unity copies the first and gives the copy its own list or
                // array.
                for (var t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (!script || f.IsPublic || t == typeof(Behaviour)))
                            f.SetValue(pair.Value, remap(f.GetValue(pair.Key)));
                // Each renderer of a copy gets its own material, as the engine's material property does.
                if (pair.Value is Renderer r) r.material = new Material(r.material);
                if (script) ((MonoBehaviour)pair.Value).awoken = ((MonoBehaviour)pair.Value).started = false;
            }
            awaken(root);
            return root;
        }

        internal static void reset()
        {
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            mouseOver.Clear();
            frame = 0;
            Time.deltaTime = 0;
            Time.exactTime = 0;
            PlayerPrefs.values.Clear();
            Input.reset();
            Physics.reset();
            Network.isServer = Network.isClient = false;
            Screen.width = 1024;
            Screen.height = 768;
            Application.reset();
            Random.InitState(0);
        }
    }
}
