// Stand-in for the Unity engine: scene objects, components and their transforms.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Clones a GameObject with its children and components; references between them point at the clones.
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            Clone(original, null, map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                foreach (FieldInfo f in c.GetType().GetFields())
                {
                    // Only public fields that hold a single reference are redirected to the
                    // clones; Unity also remaps serialized private fields and the elements of
                    // arrays.
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy)) f.SetValue(c, copy);
                }
            }
            return (GameObject)map[original];
        }

        static void Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            // The clone keeps the original's name, where Unity's Instantiate appends "(Clone)".
            var copy = new GameObject(g.name) { tag = g.tag, layer = g.layer };
            copy.SetActive(g.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localEulerAngles = g.transform.localEulerAngles;
            copy.transform.localScale = g.transform.localScale;
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (Component c in g.components.Where(c => c != g.transform))
            {
                var n = (Component)c.MemberwiseClone();
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in g.transform.children.ToList()) Clone(child.gameObject, copy.transform, map);
        }

        public static T[] FindObjectsOfType<T>()
        {
            return SceneManager.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            SceneManager.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes and no OnEnable or OnDisable is sent, unlike Unity.
            activeSelf = value;
        }

        // A RectTransform takes the place of the plain Transform, as in Unity.
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            if (c is Transform t && transform != null)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public enum Space
    {
        Self
    }

    // Parents turn their children by adding Euler angles, which holds for turns about one axis.
    public class Transform : Component
    {
        public Vector3 localPosition, localEulerAngles;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position, e = eulerAngles;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                eulerAngles = e;
            }
        }

        public Vector3 eulerAngles
        {
            // Parent and child angles are simply added and returned unwrapped, where Unity
            // composes the rotations and returns eulerAngles between 0 and 360.
            get => parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles;
            set => localEulerAngles = parent == null ? value : value - parent.eulerAngles;
        }

        public Quaternion rotation
        {
            get => new Quaternion { eulerAngles = eulerAngles };
            set => eulerAngles = value.eulerAngles;
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 e = parent.eulerAngles;
                localPosition = Quaternion.Turn(Quaternion.Turn(Quaternion.Turn(value - parent.position, 1, -e.y), 0, -e.x), 2, -e.z);
            }
        }

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            // relativeTo is ignored and the angles are added, unlike Unity, which composes the
            // turn.
            localEulerAngles += new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        /// <summary>
        /// The colour starts all zero, alpha included, where a Unity Image starts white.
        /// </summary>
        public Color color;
    }
}
