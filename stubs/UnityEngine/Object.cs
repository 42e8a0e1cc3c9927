// A plain stand-in for the Unity engine, not the engine: objects, components and the scene tree,
// with only the members the game's scripts call and what the host needs to build a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Base of all that the scene and the assets hold.
    /// </summary>
    public class Object {
        internal const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public string name;

        /// <summary>
        /// Copies the object with its children and components into the scene; fields that point
        /// inside the original point at the copy's own, a copied Button has no listeners.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            var copies = new Dictionary<Object, Object>();
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            PlayerLoop.roots.Add(root.Copy(null, copies));
            foreach (Object copy in copies.Values) {
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(AnyMember | BindingFlags.DeclaredOnly)) {
                        object value = field.GetValue(copy);
                        if (value is Object target && copies.TryGetValue(target, out Object own)) {
                            field.SetValue(copy, own);
                        } else if (value is UI.Button.ButtonClickedEvent) {
                            field.SetValue(copy, new UI.Button.ButtonClickedEvent());
                        }
                    }
                }
            }
            return (T)copies[original];
        }

        /// <summary>
        /// Takes the object out of the scene at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) {
            PlayerLoop.destroyed.Add((GameObject)obj);
        }

        internal Object Clone() {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new() {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies) {
            var copy = (GameObject)Clone();
            copies[this] = copy;
            copy.components = components.ConvertAll(component => (Component)(copies[component] = component.Clone()));
            copy.transform.parent = parent;
            copy.transform.children = new List<Transform>();
            parent?.children.Add(copy.transform);
            foreach (Transform child in transform.children) {
                child.gameObject.Copy(copy.transform, copies);
            }
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        /// <summary>
        /// The first component of that type on this object, else in its children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component {
            T found = (T)gameObject.components.Find(component => component is T);
            foreach (Transform child in transform.children) {
                found ??= child.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// Calls the named method on every behaviour of this object and of its parents.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value) {
            for (Transform node = transform; node != null; node = node.parent) {
                foreach (Component component in node.gameObject.components.ToArray()) {
                    MethodInfo method = component is MonoBehaviour ? component.GetType().GetMethod(methodName, AnyMember) : null;
                    method?.Invoke(component, new[] { value });
                }
            }
        }
    }

    public class Transform : Component, IEnumerable {
        internal Transform parent;

        internal List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent, bool worldPositionStays) {
            this.parent?.children.Remove(this);
            PlayerLoop.roots.Remove(gameObject);
            this.parent = parent;
            parent.children.Add(this);
        }

        public IEnumerator GetEnumerator() {
            return children.GetEnumerator();
        }
    }
}
