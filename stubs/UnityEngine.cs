// The plain stand-in for the Unity engine that src/ is written for (see README). It is not the engine:
// nothing is drawn, and physics is boxes that overlap. It keeps what src/ relies on: objects and their
// components, the messages Unity sends to a script's own methods, coroutines, trigger and collision
// contacts, and a frame that the host runs with Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// False once the object is destroyed, as in Unity.
        /// </summary>
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => original.Copy(position, rotation);

        public static void Destroy(GameObject obj, float t = 0) => Engine.Destroy(obj, t);

        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(o => o.active).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        public readonly Scene scene = SceneManager.GetActiveScene();
        internal readonly List<Component> components = new List<Component>();
        readonly bool live;

        /// <summary>
        /// A prefab is kept out of the scene: it gets no messages and no contacts; Instantiate copies it.
        /// </summary>
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            live = !prefab;
            if (live)
            {
                Engine.objects.Add(this);
            }
        }

        public bool active { get; private set; } = true;

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Serialized lists start empty, never null, as Unity serializes them.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.FieldType.IsGenericType
                    && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            return (T)Attach(component);
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (live && active && component is MonoBehaviour behaviour)
            {
                behaviour.Enable();
            }
            return component;
        }

        /// <summary>
        /// Awake (the first time) and OnEnable on activation; OnDisable on deactivation, which also
        /// stops the object's coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            if (!live)
            {
                return;
            }
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (value)
                {
                    behaviour.Enable();
                }
                else
                {
                    behaviour.Send("OnDisable");
                }
            }
            if (!value)
            {
                Engine.StopCoroutines(this);
            }
        }

        internal GameObject Copy(Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(name) { tag = tag, active = false };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components)
            {
                copy.Attach((Component)component.MemberwiseCopy());
            }
            copy.SetActive(active);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal object MemberwiseCopy() => MemberwiseClone();
    }

    public class Transform : Component
    {
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        Transform parent;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Keeps the world position and rotation; from then on they follow the parent's.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            (Vector3 p, Quaternion r) = (position, rotation);
            parent = newParent;
            (position, rotation) = (p, r);
        }

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>
        /// Runs to the first yield now; a WaitForSeconds resumes it once that time has passed.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void Send(string message, params object[] args)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Nothing blocks it: the motion goes straight to the transform.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1);
        internal MeshRenderer owner;
    }

    public class MeshRenderer : Component
    {
        Material shared;

        /// <summary>
        /// The first read gives this renderer its own copy of the material, as Unity does.
        /// </summary>
        public Material material
        {
            get
            {
                if (shared != null && shared.owner != this)
                {
                    shared = new Material { color = shared.color, owner = this };
                }
                return shared;
            }
            set => shared = value;
        }
    }

    public class Camera : Component
    {
        public float orthographicSize;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// What a scene or a prefab does before an object wakes: fills its serialized fields.
    /// </summary>
    public static class Inspector
    {
        public static T Set<T>(this T component, string field, object value) where T : Component
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
            return component;
        }
    }

    /// <summary>
    /// The host's side: the scene's objects and the frame loop.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double at)> coroutines = new List<(MonoBehaviour, IEnumerator, double)>();
        static readonly List<(GameObject obj, double at)> destroys = new List<(GameObject, double)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static double time;

        /// <summary>
        /// One frame: pending Starts, Updates, due coroutines, tweens, new contacts, due destroys, and
        /// a scene load asked for during the frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                if (Alive(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (var behaviour in Behaviours().Where(b => b.started))
            {
                if (Alive(behaviour))
                {
                    behaviour.Send("Update");
                }
            }
            var due = coroutines.Where(c => c.at <= time + 1e-6).ToList();
            coroutines.RemoveAll(c => c.at <= time + 1e-6);
            foreach (var coroutine in due)
            {
                Resume(coroutine.owner, coroutine.routine);
            }
            DG.Tweening.DOTween.Update(deltaTime);
            Contacts();
            foreach (var destroy in destroys.Where(d => d.at <= time + 1e-6).ToList())
            {
                Remove(destroy.obj);
            }
            SceneManager.Load();
        }

        /// <summary>
        /// Ends the current scene: its objects go, with their coroutines, tweens and contacts, and
        /// scene index becomes the active one.
        /// </summary>
        public static void Clear(int index = 0)
        {
            objects.ToList().ForEach(Remove);
            coroutines.Clear();
            destroys.Clear();
            touching.Clear();
            DG.Tweening.DOTween.playing.Clear();
            SceneManager.active = new Scene { buildIndex = index };
            SceneManager.toLoad = null;
        }

        static List<MonoBehaviour> Behaviours() => objects.Where(o => o.active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static bool Alive(MonoBehaviour behaviour) => behaviour.gameObject.active && !behaviour.destroyed;

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (Alive(owner) && routine.MoveNext() && Alive(owner))
            {
                coroutines.Add((owner, routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        internal static void StopCoroutines(GameObject obj) => coroutines.RemoveAll(c => c.owner.gameObject == obj);

        internal static void Destroy(GameObject obj, float t) => destroys.Add((obj, time + t));

        static void Remove(GameObject obj)
        {
            destroys.RemoveAll(d => d.obj == obj);
            if (!obj.destroyed)
            {
                obj.SetActive(false);
                obj.destroyed = true;
                obj.components.ForEach(c => c.destroyed = true);
                objects.Remove(obj);
            }
        }

        /// <summary>
        /// Two active objects with enabled colliders start to touch when their boxes (from position,
        /// rotation and localScale) start to overlap: OnTriggerEnter goes to both where either is a
        /// trigger, else OnCollisionEnter.
        /// </summary>
        static void Contacts()
        {
            var colliders = objects.Select(o => o.GetComponent<Collider>()).Where(c => c != null && c.enabled && c.gameObject.active).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject.active && b.gameObject.active && Overlap(a.transform, b.transform)
                        && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Touch(a, b, a.isTrigger || b.isTrigger);
                        Touch(b, a, a.isTrigger || b.isTrigger);
                    }
                }
            }
            touching = now;
        }

        static void Touch(Collider self, Collider other, bool trigger)
        {
            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!self.gameObject.active)
                {
                    return;
                }
                if (trigger)
                {
                    behaviour.Send("OnTriggerEnter", other);
                }
                else
                {
                    behaviour.Send("OnCollisionEnter", new Collision { gameObject = other.gameObject });
                }
            }
        }

        static bool Overlap(Transform a, Transform b)
        {
            Vector3 d = a.position - b.position, e = Extents(a) + Extents(b);
            return Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y && Math.Abs(d.z) < e.z;
        }

        /// <summary>
        /// Half the size of the axis-aligned box that holds the object's turned box.
        /// </summary>
        static Vector3 Extents(Transform t)
        {
            Vector3 s = t.localScale / 2;
            return Abs(t.rotation * new Vector3(s.x, 0, 0)) + Abs(t.rotation * new Vector3(0, s.y, 0)) + Abs(t.rotation * new Vector3(0, 0, s.z));
        }

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }
}
