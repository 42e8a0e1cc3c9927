// A plain stand-in for the Unity engine, not the engine: behaviours, coroutines and the player loop
// that the host (example/, tests) drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class MonoBehaviour : Component {
        /// <summary>
        /// Runs the named IEnumerator method up to its first yield; later frames resume it.
        /// </summary>
        public void StartCoroutine(string methodName) {
            var body = (IEnumerator)GetType().GetMethod(methodName, AnyMember).Invoke(this, null);
            new Coroutine { owner = this, body = body, frame = PlayerLoop.frame }.Step();
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public class WaitUntil {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) {
            this.predicate = predicate;
        }
    }

    internal class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal int frame;
        internal float since;

        internal bool Ready() {
            return body.Current switch {
                WaitForSeconds wait => PlayerLoop.time - this.since >= wait.seconds,
                WaitUntil wait => wait.predicate(),
                _ => true
            };
        }

        internal void Step() {
            PlayerLoop.coroutines.Remove(this);
            if (body.MoveNext()) {
                this.since = PlayerLoop.time;
                PlayerLoop.coroutines.Add(this);
            }
        }
    }

    /// <summary>
    /// The engine's player loop: the host loads the scene's root object and runs frames.
    /// </summary>
    public static class PlayerLoop {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static float time;
        internal static int frame;

        /// <summary>
        /// Empties the scene, so that a new one can be loaded.
        /// </summary>
        public static void Clear() {
            roots.Clear();
            destroyed.Clear();
            coroutines.Clear();
            started.Clear();
        }

        public static void Load(GameObject root) {
            roots.Add(root);
        }

        /// <summary>
        /// One frame: Start once for each new behaviour, Update for all, the coroutines, then the
        /// frame's Destroy calls.
        /// </summary>
        public static void RunFrame(float deltaTime) {
            time += deltaTime;
            frame++;
            var live = new List<MonoBehaviour>();
            roots.ForEach(root => Collect(root.transform, live));
            foreach (MonoBehaviour behaviour in live) {
                if (started.Add(behaviour)) {
                    Call(behaviour, "Start");
                }
            }
            live.ForEach(behaviour => Call(behaviour, "Update"));
            foreach (Coroutine coroutine in coroutines.ToArray()) {
                if (!live.Contains(coroutine.owner)) {
                    coroutines.Remove(coroutine);
                } else if (coroutine.frame < frame && coroutine.Ready()) {
                    coroutine.Step();
                }
            }
            foreach (GameObject gone in destroyed) {
                gone.transform.parent?.children.Remove(gone.transform);
                roots.Remove(gone);
            }
            destroyed.Clear();
        }

        static void Collect(Transform node, List<MonoBehaviour> live) {
            live.AddRange(node.gameObject.components.FindAll(component => component is MonoBehaviour).ConvertAll(component => (MonoBehaviour)component));
            foreach (Transform child in node.children) {
                Collect(child, live);
            }
        }

        static void Call(MonoBehaviour behaviour, string methodName) {
            behaviour.GetType().GetMethod(methodName, Object.AnyMember, Type.EmptyTypes)?.Invoke(behaviour, null);
        }
    }
}
