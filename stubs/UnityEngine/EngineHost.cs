// Stand-in for the Unity engine: the player's loop, as small as the host needs. Scenes are registered
// as builders; a frame runs Start and Update, then due Invoke calls and coroutines, then the main
// thread's posted work, then the end-of-frame destroys and scene load.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<GameObject> listRoots = new List<GameObject>();
        internal static List<Object> listDestroy = new List<Object>();
        internal static List<KeyValuePair<float, Action>> listInvokes = new List<KeyValuePair<float, Action>>();
        internal static HashSet<KeyCode> setKeys = new HashSet<KeyCode>();
        internal static int iLoading, iFrame;
        static List<KeyValuePair<string, Action>> listScenes = new List<KeyValuePair<string, Action>>();
        static object pendingScene;
        static DateTime dtStart, dtLast;
        static FrameContext context;

        public static bool bQuit;
        public static bool bReachable = true;
        public static string sVersion = "1.0";
        public static string sOpenedUrl;
        /// <summary>
        /// Every exception a script threw; like Unity, the game logs it and runs on.
        /// </summary>
        public static List<string> listErrors = new List<string>();

        public static List<GameObject> Roots { get { return listRoots.ToList(); } }

        /// <summary>
        /// Registers a scene's builder; the build index is the order of registration.
        /// </summary>
        public static void AddScene(string sName, Action build)
        {
            listScenes.RemoveAll(s => s.Key == sName);
            listScenes.Add(new KeyValuePair<string, Action>(sName, build));
        }

        /// <summary>
        /// Forgets every object and setting of an earlier run, then loads the first scene.
        /// </summary>
        public static void Start()
        {
            listRoots.ForEach(MarkDestroyed);
            listRoots.Clear();
            listDestroy.Clear();
            listInvokes.Clear();
            listErrors.Clear();
            setKeys.Clear();
            // Saved preferences are wiped at every start in this stub, unlike Unity, where
            // PlayerPrefs persist on disk between runs.
            PlayerPrefs.dict.Clear();
            pendingScene = null;
            bQuit = false;
            sOpenedUrl = null;
            dtStart = dtLast = DateTime.UtcNow;
            Time.time = Time.deltaTime = 0f;
            context = new FrameContext();
            SynchronizationContext.SetSynchronizationContext(context);
            LoadNow(0);
        }

        /// <summary>
        /// The key is down during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            setKeys.Add(key);
        }

        public static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            DateTime now = DateTime.UtcNow;
            // Delta time here is the raw wall-clock gap, so a long stall gives one large step;
            // Unity clamps Time.deltaTime to Time.maximumDeltaTime.
            Time.deltaTime = (float)(now - dtLast).TotalSeconds;
            Time.time = (float)(now - dtStart).TotalSeconds;
            dtLast = now;
            iFrame++;
            List<MonoBehaviour> list = Behaviours().Where(b => b.bOn).ToList();
            foreach (MonoBehaviour b in list)
            {
                if (b.bOn && !b.bStarted && b)
                {
                    b.bStarted = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in list)
            {
                if (b.bOn && b) Send(b, "Update");
            }
            foreach (KeyValuePair<float, Action> invoke in listInvokes.Where(i => i.Key <= Time.time).ToList())
            {
                listInvokes.Remove(invoke);
                Try(invoke.Value);
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Coroutine co in b.listCoroutines.ToList())
                {
                    if (co.iResumeFrame <= iFrame && co.fResumeTime <= Time.time && b.listCoroutines.Contains(co)) Step(b, co);
                }
            }
            context.Pump();
            while (listDestroy.Count > 0)
            {
                Object o = listDestroy[0];
                listDestroy.RemoveAt(0);
                if (o.bDestroyed) continue;
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c)
                {
                    if (c is MonoBehaviour b) SleepOne(b);
                    c.bDestroyed = true;
                    c.go.listComponents.Remove(c);
                }
            }
            if (pendingScene != null)
            {
                object scene = pendingScene;
                pendingScene = null;
                listRoots.Where(g => !g.bKeep).ToList().ForEach(DestroyNow);
                LoadNow(scene);
            }
            setKeys.Clear();
        }

        internal static void LoadScene(object _scene)
        {
            pendingScene = _scene;
        }

        static void LoadNow(object _scene)
        {
            Action build = _scene is int i ? listScenes[i].Value : listScenes.First(s => s.Key == (string)_scene).Value;
            List<GameObject> listBefore = listRoots.ToList();
            iLoading++;
            build();
            iLoading--;
            listRoots.Except(listBefore).ToList().ForEach(Wake);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Stack<Transform> stack = new Stack<Transform>(listRoots.Select(g => g.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.AddRange(t.gameObject.listComponents.OfType<MonoBehaviour>());
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
            return list;
        }

        internal static void Wake(GameObject go)
        {
            if (iLoading > 0 || go.bDestroyed || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.listComponents.OfType<MonoBehaviour>().ToList()) Wake(b);
            foreach (Transform t in go.transform) Wake(t.gameObject);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.bAwoken)
            {
                b.bAwoken = true;
                Send(b, "Awake");
            }
            if (!b.bOn && b && b.go.activeInHierarchy)
            {
                b.bOn = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Sleep(GameObject go)
        {
            foreach (MonoBehaviour b in go.listComponents.OfType<MonoBehaviour>().ToList()) SleepOne(b);
            foreach (Transform t in go.transform) Sleep(t.gameObject);
        }

        static void SleepOne(MonoBehaviour b)
        {
            if (!b.bOn) return;
            b.bOn = false;
            b.listCoroutines.Clear();
            Send(b, "OnDisable");
        }

        static void DestroyNow(GameObject go)
        {
            if (go.activeInHierarchy) Sleep(go);
            if (go.transform.parent != null) go.transform.parent.listChildren.Remove(go.transform);
            listRoots.Remove(go);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.bDestroyed = true;
            go.listComponents.ForEach(c => c.bDestroyed = true);
            foreach (Transform t in go.transform) MarkDestroyed(t.gameObject);
        }

        /// <summary>
        /// Runs one step of a coroutine; one that is stopped during its step ends there.
        /// </summary>
        internal static void Step(MonoBehaviour b, Coroutine co)
        {
            bool bMore = false;
            Try(() => bMore = co.routine.MoveNext());
            if (!bMore || !b.listCoroutines.Contains(co))
            {
                b.listCoroutines.Remove(co);
                return;
            }
            co.iResumeFrame = iFrame + 1;
            // Only WaitForSeconds delays past the next frame here, and any other yielded value, a
            // nested Coroutine included, resumes after one frame, whereas Unity waits for a
            // yielded coroutine to finish.
            co.fResumeTime = co.routine.Current is WaitForSeconds w ? Time.time + w.fSeconds : 0f;
        }

        static void Send(MonoBehaviour b, string _message)
        {
            Try(() => b.Send(_message));
        }

        /// <summary>
        /// Runs a script's code as the engine does: what it throws is logged and the game runs on.
        /// </summary>
        public static void Try(Action _action)
        {
            try
            {
                _action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                listErrors.Add(inner.ToString());
                Console.Error.WriteLine("Exception: " + inner);
            }
        }

        /// <summary>
        /// The main thread's context: work posted to it (an awaited answer) runs in the next frame.
        /// </summary>
        class FrameContext : SynchronizationContext
        {
            ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void Pump()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out KeyValuePair<SendOrPostCallback, object> item); n--)
                {
                    Try(() => item.Key(item.Value));
                }
            }
        }
    }
}
