// Stand-in for the Unity engine's scene objects and components, with only the members the game's
// scripts and the player call. Nothing is drawn, played or simulated.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Clones a GameObject with its children and components, and returns the clone active.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = ((GameObject)original).f_Clone(null);
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            // Unity keeps the original's active state on the clone instead.
            clone.SetActive(true);
            return clone;
        }

        // Done at the end of the frame.
        public static void Destroy(Object obj) => Engine.ml_Destroyed.Add((GameObject)obj);

        public static T[] FindObjectsOfType<T>() => Engine.ml_Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.ml_Components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> ml_Components = new List<Component>();
        bool mActive = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.ml_Objects.Add(this);
        }

        public bool activeInHierarchy => mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets a flag, whereas Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => mActive = value;
        public T AddComponent<T>() where T : Component, new() => f_Add(new T());
        public T GetComponent<T>() => ml_Components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.ml_Objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        T f_Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            ml_Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.mStarted = false;
                Engine.ml_Behaviours.Add(behaviour);
                // Awake runs here as soon as the behaviour is added, even on an inactive object,
                // whereas Unity waits until the object is active.
                behaviour.f_Call("Awake");
            }
            return component;
        }

        internal GameObject f_Clone(Transform parent)
        {
            GameObject clone = new GameObject(name);
            clone.tag = tag;
            clone.mActive = mActive;
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.localRotation = transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component component in ml_Components.Where(c => c != transform))
            {
                clone.f_Add(component.f_Copy());
            }
            foreach (Transform child in transform.ml_Children)
            {
                child.gameObject.f_Clone(clone.transform);
            }
            return clone;
        }

        internal void f_Remove()
        {
            transform.parent = null;
            foreach (Transform child in transform.ml_Children.ToArray())
            {
                child.gameObject.f_Remove();
            }
            Engine.ml_Objects.Remove(this);
            Engine.ml_Behaviours.RemoveAll(b => b.gameObject == this);
            Engine.ml_Routines.RemoveAll(r => r.owner.gameObject == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// A shallow copy: fields that point into the cloned hierarchy still point at the
        /// original's objects, whereas Unity's Instantiate remaps them to the clone.
        /// </summary>
        internal Component f_Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> ml_Children = new List<Transform>();
        Transform mParent;

        // Keeps the local position, rotation and scale.
        public Transform parent
        {
            get => mParent;
            set
            {
                mParent?.ml_Children.Remove(this);
                mParent = value;
                mParent?.ml_Children.Add(this);
            }
        }

        public int childCount => ml_Children.Count;
        public Transform GetChild(int index) => ml_Children[index];
        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Vector3 position
        {
            // Ignores the parents' scale, which Unity's world position includes.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;

        public static void print(object message) => Debug.Log(message);
        public void Invoke(string methodName, float time) => StartCoroutine(c_Invoke(methodName, Engine.mTime + time));

        // Runs to the first yield now, then a step each frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.ml_Routines.Add((this, routine));
            }
        }

        IEnumerator c_Invoke(string methodName, double due)
        {
            while (Engine.mTime < due)
            {
                yield return null;
            }
            f_Call(methodName);
        }

        internal void f_Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize;
        public float aspect;
    }

    public class Renderer : Component
    {
        public Material material;
        public int sortingOrder;
        public string sortingLayerName;
    }

    public class Material : Object
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true from here on, whereas in Unity it turns false once the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}
