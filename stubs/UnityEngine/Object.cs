// Stand-in for the Unity engine: Object, GameObject and the component bases, with the lifecycle the
// scripts rely on (a destroyed object equals null, Instantiate copies a hierarchy, SetActive calls
// Awake, OnEnable and OnDisable). The calls themselves are made by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// Copies the original's whole hierarchy under parent, keeping its local pose. The copy's
        /// fields that point into the copied hierarchy point to the copy; its Awake runs at once.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject can be passed: a Component fails this cast with
            // InvalidCastException. Unity accepts a component, copies its whole GameObject and
            // returns the copied component.
            var source = (GameObject)(Object)original;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CloneTree(source, copies);
            copy.transform.Attach(parent);
            foreach (var pair in copies.Where(p => p.Key is Component))
            {
                ((Component)pair.Value).CopyFields((Component)pair.Key, copies);
            }
            copy.Join();
            return (T)copies[original];
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // A Component fails this cast with InvalidCastException. Unity's Destroy also takes a
            // component and removes just that component from its object.
            Engine.Destroy((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene;

        public int layer;

        public bool activeSelf { get; private set; } = true;

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            inScene = Engine.SceneLoaded;
            Engine.Register(this);
            AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        private GameObject()
        {
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// DisallowMultipleComponentAttribute is never checked here, so a second copy of such a
        /// script is added. Unity refuses it and returns null.
        /// </summary>
        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (inScene && activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// The components of this object and its children that are active in the hierarchy.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Subtree().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            List<MonoBehaviour> wereEnabled = Behaviours().Where(b => b.isActiveAndEnabled).ToList();
            activeSelf = value;
            if (!inScene)
            {
                return;
            }
            if (value)
            {
                foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.gameObject.activeInHierarchy))
                {
                    Engine.Wake(behaviour);
                }
            }
            else
            {
                foreach (MonoBehaviour behaviour in wereEnabled)
                {
                    Engine.Disable(behaviour);
                }
            }
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.Children.ToList())
            {
                foreach (GameObject g in child.gameObject.Subtree())
                {
                    yield return g;
                }
            }
        }

        internal IEnumerable<MonoBehaviour> Behaviours() => Subtree().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>
        /// Puts a new copy into the scene: registered, then Awake and OnEnable where active.
        /// </summary>
        internal void Join()
        {
            foreach (GameObject g in Subtree())
            {
                g.inScene = Engine.SceneLoaded;
                Engine.Register(g);
            }
            if (inScene)
            {
                foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.gameObject.activeInHierarchy))
                {
                    Engine.Wake(behaviour);
                }
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> copies)
        {
            // The copy keeps the source's name. Unity's Instantiate appends "(Clone)" to the root
            // copy's name.
            var copy = new GameObject { name = source.name, layer = source.layer, activeSelf = source.activeSelf };
            copies[source] = copy;
            foreach (Component component in source.components)
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, copies).transform.Attach(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        [field: NonSerialized]
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        /// <summary>
        /// What Instantiate copies: every field the engine's own components hold, and the public
        /// fields of a script; an entry that points into the copied hierarchy points to its copy.
        /// </summary>
        internal void CopyFields(Component source, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public;
                if (engineType)
                {
                    flags |= System.Reflection.BindingFlags.NonPublic;
                }
                foreach (var field in type.GetFields(flags))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || (!engineType && typeof(Delegate).IsAssignableFrom(field.FieldType)))
                    {
                        continue;
                    }
                    field.SetValue(this, Remap(field.GetValue(source), copies));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object o:
                    return copies.TryGetValue(o, out Object copy) ? copy : o;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList()
                        .Select(call => call.Target is Object target && copies.ContainsKey(target)
                            ? Delegate.CreateDelegate(d.GetType(), copies[target], call.Method)
                            : call)
                        .ToArray());
                case IList list when !(value is Array):
                    var result = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object entry in list)
                    {
                        result.Add(Remap(entry, copies));
                    }
                    return result;
                // An array field falls through to this case, so the original and the copy share
                // one array and its entries are not remapped. Unity gives the copy its own array,
                // with references into the copied hierarchy pointing to the copies.
                default:
                    return value;
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// A script. Its Awake, OnEnable, Start, Update and OnDisable are found by name, private ones too.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.InvokeRepeating(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double resumeTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponentAttribute : Attribute
    {
    }
}
