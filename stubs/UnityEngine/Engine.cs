// Stand-in for the Unity engine: the engine's own side, which no script calls. It loads a scene from
// the objects the start built and runs frames: input, pointer-down events and the button clicked,
// Start, Update, invokes, coroutines, then the destroys of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Name;
            public double Next;
            public float Rate;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();

        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> Invocations = new List<Invocation>();
        private static readonly List<GameObject> DestroyQueue = new List<GameObject>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double LastFrame;
        private static int FrameCount;

        internal static bool SceneLoaded { get; private set; }

        /// <summary>
        /// Set by Application.Quit; the start ends after the frame.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// The phone's display (the game screen until Screen.SetResolution) and the data folder.
        /// </summary>
        public static void Setup(int displayWidth, int displayHeight, string dataPath)
        {
            Screen.currentResolution = new Resolution { width = displayWidth, height = displayHeight };
            Screen.SetResolution(displayWidth, displayHeight, false, 0);
            Application.dataPath = dataPath;
        }

        // SceneManager.LoadScene.
        internal static void LoadScene(Func<IEnumerable<GameObject>> build)
        {
            foreach (GameObject root in Objects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(root);
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invocations.Clear();
            DestroyQueue.Clear();
            SceneLoaded = false;
            QuitRequested = false;
            Input.Next(false, Vector2.zero);
            Input.Next(false, Vector2.zero);

            List<GameObject> roots = build().ToList();
            SceneLoaded = true;
            foreach (GameObject root in roots)
            {
                root.Join();
            }
            LastFrame = Clock.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// One frame, paced to Application.targetFrameRate, with the pointer held down or not at a
        /// pixel of the game screen, and the button clicked in it, if any.
        /// </summary>
        public static void Frame(bool pointerDown, Vector2 pointer, Button click = null)
        {
            Pace();
            Input.Next(pointerDown, pointer);
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                // The press goes to the first active object, in the order the objects joined,
                // whose rect holds the pixel, and only to its first handler. Objects with no
                // handler never block it. Unity's event system instead raycasts the UI and gives
                // the press to the topmost graphic.
                PointerDown(pointer);
            }
            // The button's listeners run at once, with no press and release over the button and no
            // check that it can be clicked. In Unity, a click comes only from the pointer on an
            // interactable button.
            click?.onClick.Invoke();

            for (int i = 0; i < Behaviours.Count; i++)
            {
                MonoBehaviour behaviour = Behaviours[i];
                if (!behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours.ToList())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Invocation invocation in Invocations.ToList())
            {
                if (Invocations.Contains(invocation) && Time.time >= invocation.Next)
                {
                    invocation.Next += invocation.Rate;
                    Call(invocation.Owner, invocation.Name);
                }
            }
            foreach (Coroutine coroutine in Coroutines.ToList())
            {
                if (Coroutines.Contains(coroutine) && FrameCount >= coroutine.resumeFrame && Time.time >= coroutine.resumeTime)
                {
                    Step(coroutine);
                }
            }

            // Destroys asked for meanwhile, by OnDisable say, take effect in this frame too.
            while (DestroyQueue.Count > 0)
            {
                GameObject gameObject = DestroyQueue[0];
                DestroyQueue.RemoveAt(0);
                DestroyNow(gameObject);
            }
            FrameCount++;
        }

        /// <summary>
        /// Frames for the given seconds of game time, the pointer as it is.
        /// </summary>
        public static void Run(float seconds)
        {
            double end = Time.time + seconds;
            while (Time.time < end && !QuitRequested)
            {
                Frame(Input.GetKey(KeyCode.Mouse0), Input.mousePosition);
            }
        }

        internal static void Register(GameObject gameObject)
        {
            if (gameObject.inScene && !Objects.Contains(gameObject))
            {
                Objects.Add(gameObject);
            }
        }

        /// <summary>
        /// Awake the first time, then OnEnable, for a script on an active object.
        /// </summary>
        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Behaviours.Add(behaviour);
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.onEnableCalled = true;
                Call(behaviour, "OnEnable");
            }
        }

        /// <summary>
        /// OnDisable, and the script's coroutines end.
        /// </summary>
        internal static void Disable(MonoBehaviour behaviour)
        {
            Coroutines.RemoveAll(c => c.owner == (object)behaviour);
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Call(behaviour, "OnDisable");
            }
        }

        internal static void Destroy(GameObject gameObject)
        {
            if (!DestroyQueue.Contains(gameObject))
            {
                DestroyQueue.Add(gameObject);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string name, float time, float rate)
        {
            Invocations.Add(new Invocation { Owner = owner, Name = name, Next = Time.time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            Invocations.RemoveAll(i => i.Owner == (object)owner && (name == null || i.Name == name));
        }

        private static void Pace()
        {
            if (Application.targetFrameRate > 0)
            {
                double next = LastFrame + 1.0 / Application.targetFrameRate;
                double wait;
                while ((wait = next - Clock.Elapsed.TotalSeconds) > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            double now = Clock.Elapsed.TotalSeconds;
            // As the engine's maximum delta time: a long pause counts as a third of a second.
            Time.deltaTime = (float)Math.Min(now - LastFrame, 1 / 3.0);
            Time.time += Time.deltaTime;
            LastFrame = now;
        }

        private static void PointerDown(Vector2 pixel)
        {
            foreach (GameObject gameObject in Objects.Where(g => g.activeInHierarchy).ToList())
            {
                foreach (IPointerDownHandler handler in gameObject.GetComponents<IPointerDownHandler>())
                {
                    if (gameObject.transform is RectTransform rect && RectTransformUtility.RectangleContainsScreenPoint(rect, pixel))
                    {
                        handler.OnPointerDown(new PointerEventData());
                        return;
                    }
                }
            }
        }

        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            if (!more)
            {
                Coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeFrame = FrameCount + 1;
            // Only WaitForSeconds delays a coroutine here. Any other yielded value, including a
            // nested coroutine, resumes on the next frame, where Unity would wait for it to
            // finish.
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        private static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed)
            {
                return;
            }
            List<GameObject> all = gameObject.Subtree().ToList();
            foreach (MonoBehaviour behaviour in gameObject.Behaviours())
            {
                Disable(behaviour);
            }
            gameObject.transform.Attach(null);
            // Out of the list first: once destroyed, any two compare equal, as null does.
            Objects.RemoveAll(all.Contains);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            Behaviours.RemoveAll(b => b.destroyed);
            Invocations.RemoveAll(i => i.Owner.destroyed);
        }

        /// <summary>
        /// Calls a script's method by name, private ones too, as the engine does. An exception is
        /// printed and the frame goes on.
        /// </summary>
        private static void Call(MonoBehaviour behaviour, string name)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        // A Start or other message declared as IEnumerator is invoked here and its
                        // iterator is dropped, so its body never runs. Unity would run it as a
                        // coroutine.
                        method.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.Error.WriteLine(e.InnerException);
                    }
                    return;
                }
            }
        }
    }
}
