// Stand-in for the Unity engine: the life cycle of scripts, the frame loop, scenes, time and input.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    // Not Unity's: what the host (the Unity player's part) calls to run the engine.
    public static class Engine {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool building, inFrame;
        internal static List<Object> destroyed = new List<Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        // Every object of the scene, active or not, and those kept over scene loads.
        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        // A prefab lives outside the scene: it is never updated or found, only copied.
        public static GameObject Prefab(GameObject root) {
            root.MarkPrefab();
            return root;
        }

        public static void RunFrame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray()) {
                foreach (Component component in go.components) {
                    if (component is MonoBehaviour behaviour && behaviour.live) {
                        behaviours.Add(behaviour);
                    }
                }
            }
            // Only Start and Update are called here. Unity also calls FixedUpdate, LateUpdate and
            // other messages each frame.
            inFrame = true;
            foreach (MonoBehaviour behaviour in behaviours) {
                if (behaviour.live && !behaviour.started) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours) {
                if (behaviour.live) {
                    Call(behaviour, "Update");
                }
            }
            inFrame = false;
            foreach (Object obj in destroyed) {
                Object.DestroyNow(obj);
            }
            destroyed.Clear();
            Input.EndFrame();
        }

        // Destroys everything, kept objects too, and sets time and input back: a fresh start.
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) {
                Object.DestroyNow(go);
            }
            Time.time = 0f;
            QuitRequested = false;
            Input.mousePosition = Vector3.zero;
            Input.EndFrame();
        }

        internal static void LoadScene(Action build) {
            foreach (GameObject go in objects.ToArray()) {
                if (go && go.transform.parent == null && !go.kept) {
                    Object.DestroyNow(go);
                }
            }
            building = true;
            try {
                build();
            } finally {
                building = false;
            }
            foreach (GameObject go in objects.ToArray()) {
                foreach (Component component in go.components.ToArray()) {
                    if (component is Behaviour behaviour) {
                        Refresh(behaviour);
                    }
                }
            }
        }

        // Brings a script's Awake, OnEnable and OnDisable up to date with its object's state.
        internal static void Refresh(Behaviour behaviour) {
            GameObject go = behaviour.go;
            if (building || go.prefab || !(behaviour is MonoBehaviour)) {
                return;
            }
            bool active = go.activeInHierarchy && !behaviour.destroyed;
            if (active && !behaviour.awoken) {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            bool live = active && behaviour.awoken && behaviour.isEnabled && !behaviour.destroyed;
            if (live != behaviour.live) {
                behaviour.live = live;
                Call(behaviour, live ? "OnEnable" : "OnDisable");
            }
        }

        static void Call(Behaviour behaviour, string name) {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method)) {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            try {
                method?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                // As in Unity, the exception is logged and the game goes on.
                Debug.LogError(e.InnerException);
            }
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application {
        public static void Quit() {
            // Only sets QuitRequested for the host to read. Unity's Quit ends a built player.
            Engine.QuitRequested = true;
        }
    }

    public static class Debug {
        public static void LogError(object message, Object context = null) {
            Console.Error.WriteLine(context == null ? message : message + " (" + context.name + ")");
        }
    }

    public static class Input {
        static bool[] buttonsDown = new bool[3];

        // The host points the mouse and presses buttons; a press lasts one frame.
        public static Vector3 mousePosition { get; set; }

        public static void PressMouseButton(int button) {
            buttonsDown[button] = true;
        }

        public static bool GetMouseButtonDown(int button) {
            return buttonsDown[button];
        }

        internal static void EndFrame() {
            Array.Clear(buttonsDown);
        }
    }

    // Looks straight down: screen point (x, y) is the ray down from (x, height, y).
    public class Camera : Behaviour {
        public static Camera main {
            get {
                // Takes the first enabled camera on an active object, whatever its tag. Unity's
                // main is the first enabled camera tagged MainCamera.
                foreach (GameObject go in Engine.objects) {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy) {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position) {
            return new Ray(new Vector3(position.x, transform.position.y, position.y), Vector3.down);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute {
        public string fileName, menuName;
    }

    public enum KeyCode {
        None, Space, A, D, L, Q, S, W, Z, UpArrow, DownArrow, RightArrow, LeftArrow
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
    }

    public static class SceneManager {
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene active;

        // Not Unity's: the host registers what each scene holds.
        public static void Register(string name, Action build) {
            scenes[name] = build;
        }

        public static Scene GetActiveScene() {
            return active;
        }

        public static void LoadScene(string name) {
            active.name = name;
            // The old scene goes and the new one is built within this call. Unity's LoadScene
            // finishes loading only in the next frame.
            Engine.LoadScene(scenes[name]);
        }
    }
}

namespace UnityEngine.EventSystems {
    public class EventSystem {
        public static EventSystem current = new EventSystem();

        public bool IsPointerOverGameObject() {
            // Always false here, so UI never takes a click. In Unity it is true while the pointer
            // is over a UI element.
            return false;
        }
    }
}
