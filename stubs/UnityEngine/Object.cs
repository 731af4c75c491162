// Stand-in for the Unity engine: objects, components and the copying that Instantiate does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        // Unity's null: a destroyed object equals null and is false.
        public static implicit operator bool(Object obj) {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            if (!a || !b) {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        // As in Unity, what is destroyed during a frame goes at the frame's end.
        public static void Destroy(Object obj) {
            // Outside RunFrame, such as while a scene is built or from host code, the object goes
            // at once. Unity always waits until the end of the frame.
            if (Engine.inFrame) {
                Engine.destroyed.Add(obj);
            } else {
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (!obj) {
                return;
            }
            if (obj is GameObject go) {
                go.DestroyHierarchy();
            } else if (obj is Component component) {
                component.go.components.Remove(component);
                component.MarkDestroyed();
            } else {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target) {
            Transform t = target is GameObject go ? go.transform : ((Component)target).transform;
            // Keeps the root of whatever object it is given. Unity keeps only root objects and
            // warns when given a child.
            while (t.parent != null) {
                t = t.parent;
            }
            t.gameObject.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object {
            return Copy(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            return Copy(original, parent, true, position, rotation);
        }

        static T Copy<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).go;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = source.CopyHierarchy(copies, parent);
            copy.name = source.name + "(Clone)";
            if (place) {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            foreach (KeyValuePair<Object, Object> pair in copies) {
                if (pair.Key is Component from && !(from is Transform)) {
                    CopyFields(from, (Component)pair.Value, copies);
                }
            }
            foreach (Behaviour behaviour in copy.GetComponentsInChildren<Behaviour>()) {
                Engine.Refresh(behaviour);
            }
            return (T)copies[original];
        }

        // Copies what Unity serializes: a script's public and [SerializeField] fields, all of an
        // engine component's. References into the copied hierarchy point at their copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> copies) {
            if (from is Behaviour behaviour) {
                ((Behaviour)to).isEnabled = behaviour.isEnabled;
            }
            for (Type type = from.GetType(); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType) {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    bool serialized = engineType || field.IsPublic || field.IsDefined(typeof(SerializeField));
                    if (!serialized || field.IsDefined(typeof(NonSerializedAttribute))) {
                        continue;
                    }
                    object value = field.GetValue(from);
                    if (value is Object reference && copies.TryGetValue(reference, out Object copied)) {
                        value = copied;
                    }
                    // The value itself is set, so a list, array or other non-engine object in a
                    // field is shared by the copy and the original. In Unity the clone gets its
                    // own serialized copy.
                    field.SetValue(to, value);
                }
            }
        }
    }

    public class MissingReferenceException : Exception {
        public MissingReferenceException(string message) : base(message) {
        }
    }

    public sealed class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        internal bool kept, prefab;
        internal List<Component> components = new List<Component>();
        bool active = true;
        readonly Transform t;

        public GameObject(string name) {
            this.name = name;
            t = new Transform();
            t.go = this;
            components.Add(t);
            Engine.objects.Add(this);
        }

        public Transform transform {
            get {
                if (destroyed) {
                    throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
                }
                return t;
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get { return !destroyed && active && (t.parent == null || t.parent.go.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            active = value;
            foreach (Behaviour behaviour in GetComponentsInChildren<Behaviour>()) {
                Engine.Refresh(behaviour);
            }
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            Component component = Attach(type);
            if (component is Behaviour behaviour) {
                Engine.Refresh(behaviour);
            }
            return component;
        }

        Component Attach(Type type) {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            if (destroyed) {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
            }
            foreach (Component component in components) {
                if (component is T found) {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>() {
            return components.FindAll(component => component is T).ConvertAll(component => (T)(object)component).ToArray();
        }

        public T GetComponentInChildren<T>() {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        /// <summary>
        /// Includes components under inactive objects. Unity's GetComponentsInChildren and
        /// GetComponentInChildren without includeInactive leave them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found) {
            foreach (Component component in components) {
                if (component is T match) {
                    found.Add(match);
                }
            }
            foreach (Transform child in t.children) {
                child.go.Collect(found);
            }
        }

        public static GameObject FindGameObjectWithTag(string tag) {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            // Any string is taken as a tag, and an unknown one finds nothing. Unity throws for a
            // tag that is not defined.
            return Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        internal void DestroyHierarchy() {
            foreach (Transform child in t.children.ToArray()) {
                child.go.DestroyHierarchy();
            }
            foreach (Component component in components) {
                component.MarkDestroyed();
            }
            destroyed = true;
            if (t.parent != null) {
                t.parent.children.Remove(t);
            }
            Engine.objects.Remove(this);
        }

        internal GameObject CopyHierarchy(Dictionary<Object, Object> copies, Transform parent) {
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.layer = layer;
            copy.active = active;
            copy.t.SetParent(parent);
            copy.t.localPosition = t.localPosition;
            copy.t.localRotation = t.localRotation;
            copies[this] = copy;
            copies[t] = copy.t;
            foreach (Component component in components) {
                if (component != t) {
                    copies[component] = copy.Attach(component.GetType());
                }
            }
            foreach (Transform child in t.children) {
                child.go.CopyHierarchy(copies, copy.t);
            }
            return copy;
        }

        internal void MarkPrefab() {
            prefab = true;
            Engine.objects.Remove(this);
            foreach (Transform child in t.children) {
                child.go.MarkPrefab();
            }
        }
    }

    public class Component : Object {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        // A destroyed script gets its OnDisable.
        internal void MarkDestroyed() {
            destroyed = true;
            if (this is Behaviour behaviour) {
                Engine.Refresh(behaviour);
            }
        }
        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>() {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>() {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() {
            return go.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component {
        internal bool isEnabled = true, awoken, live, started;

        public bool enabled {
            get { return isEnabled; }
            set {
                isEnabled = value;
                Engine.Refresh(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour {
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() {
            // Only runs the constructor. Unity's CreateInstance also calls the object's Awake and
            // OnEnable.
            return new T();
        }
    }

    public class Transform : Component {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 position {
            get { return parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * localPos; }
            set { localPos = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        // Keeps the world position and rotation, as Unity does.
        public void SetParent(Transform newParent) {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null) {
                newParent.children.Add(this);
            }
            position = worldPosition;
            rotation = worldRotation;
        }

        public Transform Find(string childName) {
            // Matches only a direct child's exact name. Unity's Find also takes a path through
            // grandchildren, such as a/b.
            return children.Find(child => child.go.name == childName);
        }
    }
}
