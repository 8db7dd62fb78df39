// Stand-in for the Unity engine (UnityEngine): the player loop that Unity's player would run.
// The start (host/) and the tests drive the engine through this class: where resources and
// prefs live, how a level is built, frames, and the player's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step adds exactly this to Time.time, so time here runs at a fixed 60 frames a
        /// second, unlike Unity, whose frame time follows real time.
        /// </summary>
        internal const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static string prefsPath;
        private static string pendingLevel;
        private static int frame;

        public static string ResourcesPath { get; set; }

        public static string PrefsPath
        {
            get { return prefsPath; }
            set
            {
                prefsPath = value;
                PlayerPrefs.Load(value);
            }
        }

        public static Action<string> SceneBuilder { get; set; }

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> RootObjects
        {
            get { return Objects.Where(o => !o.destroyed && o.transform.parent == null).ToList(); }
        }

        internal static TouchScreenKeyboard Keyboard { get; set; }

        public static void Run(float seconds)
        {
            for (float run = 0f; run < seconds - FrameTime / 2f; run += FrameTime)
            {
                Step();
            }
        }

        public static void Step()
        {
            frame++;
            Time.time += FrameTime;
            Input.NextFrame();

            RunStarts();
            // Physics steps once per frame here, whereas Unity steps physics on its own fixed
            // timestep, zero or several times a frame.
            Physics.Step();
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (behaviour.started && behaviour.Live)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (Coroutine routine in coroutines.ToList())
            {
                if (!routine.finished && Ready(routine))
                {
                    routine.waitingFor = null;
                    Advance(routine);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (behaviour.started && behaviour.Live)
                {
                    // Each behaviour gets LateUpdate and then OnGUI before the next behaviour gets
                    // either, and OnGUI comes once a frame; Unity runs every LateUpdate first, and
                    // calls OnGUI once per GUI event, often several times a frame.
                    Send(behaviour, "LateUpdate");
                    Send(behaviour, "OnGUI");
                }
            }
            foreach (Coroutine routine in coroutines.ToList())
            {
                if (!routine.finished && routine.waitingFor is WaitForEndOfFrame)
                {
                    routine.waitingFor = null;
                    Advance(routine);
                }
            }
            DestroyQueued();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (GameObject root in RootObjects)
                {
                    if (!root.persistent)
                    {
                        DestroyNow(root);
                    }
                }
                DestroyQueued();
                if (SceneBuilder != null)
                {
                    SceneBuilder(level);
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject root in RootObjects)
            {
                DestroyNow(root);
            }
            DestroyQueued();
            Objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingLevel = null;
            frame = 0;
            Time.time = 0f;
            QuitRequested = false;
            Keyboard = null;
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Load(null);
            Resources.Reset();
        }

        public static void SetMouse(float x, float y, bool held)
        {
            Input.Set(new Vector3(x, y, 0f), held);
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void TypeText(string text)
        {
            if (Keyboard != null)
            {
                Keyboard.text = text;
                Keyboard.done = true;
                Keyboard = null;
            }
        }

        // The components of type T on the live, active objects, in the order the objects were made.
        internal static List<T> Live<T>() where T : Component
        {
            return Objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<T>())
                .Where(c => !c.destroyed)
                .ToList();
        }

        internal static void Register(GameObject gameObject)
        {
            Objects.Add(gameObject);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        internal static void LoadLevel(string name)
        {
            pendingLevel = name;
        }

        // Calls a message method (found on the most-derived declaring type, any visibility);
        // an exception is logged and the frame goes on, as in Unity.
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                if (method.Invoke(behaviour, args) is IEnumerator routine)
                {
                    StartCoroutine(behaviour, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int arguments)
        {
            var key = (type, message, arguments);
            MethodInfo found;
            if (!messages.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments);
                }
                messages[key] = found;
            }
            return found;
        }

        private static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> pending = behaviours.Where(b => !b.started && b.Live).ToList();
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour behaviour in pending)
                {
                    if (!behaviour.started && behaviour.Live)
                    {
                        behaviour.started = true;
                        Send(behaviour, "Start");
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static bool Ready(Coroutine routine)
        {
            object waitingFor = routine.waitingFor;
            if (waitingFor is Coroutine other)
            {
                return other.finished;
            }
            if (waitingFor is WaitForEndOfFrame || routine.yieldFrame == frame)
            {
                return false;
            }
            return !(waitingFor is WaitForSeconds) || Time.time >= routine.resumeTime - 0.0001f;
        }

        // Runs the coroutine up to its next yield: a nested IEnumerator runs inside it, a
        // Coroutine is waited for, anything else is kept for Ready to judge.
        private static void Advance(Coroutine routine)
        {
            while (!routine.finished)
            {
                IEnumerator top = routine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    Finish(routine);
                    return;
                }
                if (routine.finished)
                {
                    return;
                }
                if (!moved)
                {
                    routine.stack.Pop();
                    if (routine.stack.Count == 0)
                    {
                        Finish(routine);
                        return;
                    }
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator nested)
                {
                    routine.stack.Push(nested);
                    continue;
                }
                if (value is Coroutine other)
                {
                    if (other.finished)
                    {
                        continue;
                    }
                    other.waiters.Add(routine);
                }
                routine.waitingFor = value;
                routine.yieldFrame = frame;
                if (value is WaitForSeconds wait)
                {
                    routine.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine routine)
        {
            routine.finished = true;
            coroutines.Remove(routine);
            foreach (Coroutine waiter in routine.waiters.ToList())
            {
                if (!waiter.finished && waiter.waitingFor == routine && waiter.owner.gameObject.activeInHierarchy)
                {
                    waiter.waitingFor = null;
                    Advance(waiter);
                }
            }
        }

        // Stops the coroutines of the owners given; who waits for them goes on at its next turn.
        private static void StopCoroutines(Func<MonoBehaviour, bool> owned)
        {
            foreach (Coroutine routine in coroutines.Where(c => owned(c.owner)).ToList())
            {
                routine.finished = true;
                coroutines.Remove(routine);
            }
        }

        private static void StopCoroutines(List<GameObject> tree)
        {
            var owners = new HashSet<GameObject>(tree);
            StopCoroutines(b => owners.Contains(b.gameObject));
        }

        // ---- activation ----

        private static List<GameObject> Subtree(Transform root, bool activeOnly)
        {
            var found = new List<GameObject>();
            var open = new Stack<Transform>();
            open.Push(root);
            while (open.Count > 0)
            {
                Transform t = open.Pop();
                if (activeOnly && !t.gameObject.activeSelf)
                {
                    continue;
                }
                found.Add(t.gameObject);
                foreach (Transform child in t.children)
                {
                    open.Push(child);
                }
            }
            return found;
        }

        internal static void Enabled(Transform root)
        {
            foreach (GameObject gameObject in Subtree(root, true))
            {
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!behaviour.awake)
                    {
                        behaviour.Awaken();
                    }
                    else if (!behaviour.destroyed && gameObject.activeInHierarchy)
                    {
                        Send(behaviour, "OnEnable");
                    }
                }
            }
        }

        internal static void Disabled(Transform root)
        {
            // Deactivation only stops coroutines here; Unity also sends OnDisable to the enabled
            // behaviours that go inactive.
            StopCoroutines(Subtree(root, false));
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void DestroyQueued()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                Object obj = destroyQueue[i];
                if (obj is GameObject gameObject)
                {
                    DestroyNow(gameObject);
                }
                else if (obj is Component component && !(component is Transform))
                {
                    if (component is MonoBehaviour behaviour && behaviour.awake && !behaviour.destroyed)
                    {
                        // No OnDisable comes before OnDestroy here, unlike Unity, which sends
                        // OnDisable first to an enabled, active behaviour.
                        Send(behaviour, "OnDestroy");
                        StopCoroutines(b => b == behaviour);
                        behaviours.Remove(behaviour);
                    }
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
                else
                {
                    obj.destroyed = true;
                }
            }
            destroyQueue.Clear();
        }

        // Destroys the object and its children at once: OnDestroy, then fake-null.
        private static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed)
            {
                return;
            }
            List<GameObject> tree = Subtree(gameObject.transform, false);
            StopCoroutines(tree);
            foreach (GameObject member in tree)
            {
                foreach (MonoBehaviour behaviour in member.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.awake && !behaviour.destroyed)
                    {
                        // Only OnDestroy is sent; Unity sends OnDisable first to each enabled
                        // behaviour on an active object.
                        Send(behaviour, "OnDestroy");
                    }
                }
            }
            Transform parent = gameObject.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(gameObject.transform);
            }
            foreach (GameObject member in tree)
            {
                member.destroyed = true;
                foreach (Component component in member.components)
                {
                    component.destroyed = true;
                    if (component is MonoBehaviour behaviour)
                    {
                        behaviours.Remove(behaviour);
                    }
                }
                Objects.Remove(member);
            }
        }
    }
}
