// Stand-in for the Unity engine's scene objects (UnityEngine): Object, GameObject, Component and Behaviour, with copying, activation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int instanceId = ++lastId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineHost.pendingDestroys.Add(obj);
            }
        }

        /// <summary>
        /// Unlike Unity, which copies only serialized data, the copy here is a memberwise clone of
        /// every field. Private and non-serialized fields therefore keep their values, and Remap
        /// redirects references in any field declared outside this stub assembly.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (Component component in map.Values.OfType<Component>())
            {
                Remap(component, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.parent = parent;
            foreach (GameObject part in copy.Subtree().Where(g => g.activeInHierarchy))
            {
                part.components.OfType<MonoBehaviour>().ToList().ForEach(EngineHost.Enable);
            }
            return (T)map[original];
        }

        public static implicit operator bool(Object exists) => exists is not null && !exists.destroyed;

        public static bool operator ==(Object x, Object y) => x is null ? !y : y is null ? !x : ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => instanceId;

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++lastId;
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)source.Copy();
            copy.isAsset = false;
            copy.components = new List<Component>();
            map[source] = copy;
            foreach (Component component in source.components)
            {
                var made = (Component)component.Copy();
                made.go = copy;
                made.ResetCopy();
                copy.components.Add(made);
                map[component] = made;
            }
            copy.transform = (Transform)map[source.transform];
            foreach (Transform child in source.transform.children)
            {
                Transform made = CopyTree(child.gameObject, map).transform;
                made.parentT = copy.transform;
                copy.transform.children.Add(made);
            }
            EngineHost.scene.Add(copy);
            return copy;
        }

        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Only types from outside the stub assembly are walked, so stub fields such as go or
            // parentT are never remapped here; CopyTree sets them itself.
            for (Type type = component.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(declared))
                {
                    object value = field.GetValue(component);
                    object mapped = RemapValue(value, map);
                    if (!ReferenceEquals(value, mapped))
                    {
                        field.SetValue(component, mapped);
                    }
                }
            }
        }

        static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            Type type = value?.GetType();
            if (value is Object single)
            {
                return map.GetValueOrDefault(single, single);
            }
            if (value is Object[] array && array.Rank == 1)
            {
                var copy = (Object[])array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i] = (Object)RemapValue(copy[i], map);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(RemapValue(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool isAsset;
        bool active = true;

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            base.name = name;
            isAsset = asset;
            transform = new Transform { go = this };
            components.Add(transform);
            if (!asset)
            {
                EngineHost.scene.Add(this);
            }
        }

        public Transform transform { get; internal set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                EngineHost.ChangeActivation(this, () => active = value);
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            if (component is Transform replacement)
            {
                if (!componentType.IsInstanceOfType(transform))
                {
                    Transform old = transform;
                    (replacement.go, replacement.localPosition, replacement.localScale) = (this, old.localPosition, old.localScale);
                    (replacement.parentT, replacement.children) = (old.parentT, old.children);
                    replacement.children.ForEach(child => child.parentT = replacement);
                    if (old.parentT is not null)
                    {
                        old.parentT.children[old.parentT.children.IndexOf(old)] = replacement;
                    }
                    components[0] = transform = replacement;
                    old.destroyed = true;
                }
                return transform;
            }
            component.go = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && !isAsset && activeInHierarchy)
            {
                EngineHost.Enable(behaviour);
            }
            return component;
        }

        internal List<GameObject> Subtree()
        {
            var all = new List<GameObject> { this };
            for (int i = 0; i < all.Count; i++)
            {
                all.AddRange(all[i].transform.children.Select(child => child.gameObject));
            }
            return all;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();

        internal virtual void ResetCopy()
        {
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// enabled is internal here and cannot be set from outside this assembly. Unity's is
        /// public, and setting it to false there sends OnDisable.
        /// </summary>
        internal bool enabled { get; set; } = true;
    }
}
