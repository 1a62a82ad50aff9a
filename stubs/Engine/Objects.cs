// Stand-in for the Unity engine (UnityEngine): the object model. Only the members the game calls,
// behaving as Unity documents them; the player loop that drives them is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// The cast throws for anything but a GameObject, where Unity also clones a component with
        /// its object and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original) { return Player.Clone((GameObject)original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Player.Clone((GameObject)original, Tuple.Create(position, rotation));
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        /// <summary>
        /// Destroy and DontDestroyOnLoad take only a GameObject here; Unity also accepts
        /// components, destroying just the component or keeping its object.
        /// </summary>
        public static void Destroy(Object obj) { Player.Destroy((GameObject)obj); }
        public static void DontDestroyOnLoad(Object target) { ((GameObject)target).kept = true; }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Player.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, active = true;
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Player.objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Player.Activate(this, value);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            // At run time a new component wakes at once; while a scene loads it waits for the load.
            if (activeInHierarchy) Player.Wake(component);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, enabledCalled;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                if (!gameObject.activeInHierarchy) return;
                if (value) Player.Wake(this);
                else Player.Sleep(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Player.FindMethod(GetType(), methodName);
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return Player.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine routine in Player.routines.Where(r => r.owner == this && r.name == methodName))
                routine.done = true;
        }
    }

    public class Transform : Component
    {
        private Vector3 local;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// Kept as set, not combined with the parent's rotation, where Unity's rotation is the
        /// world rotation derived from the parent chain.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        // Positions are kept relative to the parent, so children move with it.
        public Vector3 position
        {
            // Only the parent's position is added; its rotation and scale are ignored, where Unity
            // applies the whole parent transform.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localPosition { get { return local; } set { local = value; } }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = world;
            }
        }

        public Transform GetChild(int index) { return children[index]; }
        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
