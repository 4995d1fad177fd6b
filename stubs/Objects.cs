// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour (Awake/Start/Update and coroutines), Transform and RectTransform. Frames are run by
// StandIn.Host; nothing here draws anything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // There are no scene loads in the stand-in, so every object already outlives them.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static void DestroyImmediate(Object obj)
        {
            // Unlike Unity, no OnDisable or OnDestroy is called, and a removed MonoBehaviour's
            // coroutines keep running.
            if (obj is GameObject go)
                go.Destroy();
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
        }

        /// <summary>Components of active objects only, as in Unity.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return StandIn.Host.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a new GameObject a plain
            // Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            StandIn.Host.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            transform.HierarchyChanged(was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            // Only Awake is called. Unity would go on to call OnEnable on an active object, and
            // this stub never calls OnEnable or OnDisable.
            if (activeInHierarchy && c is MonoBehaviour mb)
                mb.Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.ChildComponents<T>(includeInactive);
        }

        internal void Destroy()
        {
            transform.SetParent(null);
            foreach (Transform child in transform)
                child.gameObject.Destroy();
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>())
                mb.StopAllCoroutines();
            StandIn.Host.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return transform.ChildComponents<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.ChildComponents<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The lifecycle method of that name, looked up once a type.</summary>
        private MethodInfo Method(string methodName)
        {
            if (methods.TryGetValue((GetType(), methodName), out MethodInfo found))
                return found;
            for (Type t = GetType(); t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(GetType(), methodName)] = found;
        }

        internal void Call(string methodName)
        {
            MethodInfo m = Method(methodName);
            if (m == null)
                return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                StandIn.Host.Fail(e.InnerException);
            }
        }

        internal bool HasUpdate => Method("Update") != null;

        internal void Wake()
        {
            if (awoken)
                return;
            awoken = true;
            Call("Awake");
        }

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Method(methodName).Invoke(this, null), methodName);

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            // The coroutine starts even on an inactive object. Unity logs an error in that case
            // and starts nothing.
            Coroutine c = new Coroutine(this, routine) { methodName = methodName };
            StandIn.Host.coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>Stops the coroutines started with StartCoroutine(methodName); others keep running.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in StandIn.Host.coroutines.Where(c => c.owner == this && c.methodName == methodName))
                c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in StandIn.Host.coroutines.Where(c => c.owner == this))
                c.done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Runs its routine to the next yield: null waits a frame, WaitForSeconds the game time, and a
    /// WWW its download.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        private readonly IEnumerator routine;
        private Func<bool> ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => !done && ready();

        internal bool WaitsOnDownload { get; private set; }

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                object y = routine.Current;
                WaitsOnDownload = y is WWW;
                int frame = Time.frameCount;
                float until = Time.time + (y is WaitForSeconds w ? w.seconds : 0f);
                // A yielded Coroutine, like any other value that is not WaitForSeconds or WWW,
                // waits one frame here. Unity waits for a yielded Coroutine to finish.
                if (y is WaitForSeconds)
                    ready = () => Time.time >= until;
                else if (y is WWW www)
                    ready = () => www.isDone;
                else
                    ready = () => Time.frameCount > frame;
            }
            catch (Exception e)
            {
                done = true;
                StandIn.Host.Fail(e);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Quaternion localRotation;

        public Transform parent => parentTransform;

        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            HierarchyChanged(was);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        /// <summary>A direct child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        internal T[] ChildComponents<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
                return;
            found.AddRange(gameObject.components.OfType<T>());
            foreach (Transform child in children)
                child.Collect(found, includeInactive);
        }

        /// <summary>
        /// Wakes the behaviours of a subtree that has just become active, and stops the coroutines
        /// of one that has just become inactive.
        /// </summary>
        internal void HierarchyChanged(bool wasActive)
        {
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive == isActive)
                return;
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(!isActive))
            {
                if (isActive)
                    mb.Wake();
                else
                    mb.StopAllCoroutines();
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        /// <summary>The pivot is the centre of the rect.</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Bottom-left, top-left, top-right, bottom-right. A position here is the sum of the
        /// anchored positions up to the root, with no scaling.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Vector2 centre = Vector2.zero;
            for (Transform t = this; t != null; t = t.parent)
                centre = centre + ((RectTransform)t).anchoredPosition;
            Vector2 half = sizeDelta / 2f;
            fourCornersArray[0] = new Vector3(centre.x - half.x, centre.y - half.y, 0);
            fourCornersArray[1] = new Vector3(centre.x - half.x, centre.y + half.y, 0);
            fourCornersArray[2] = new Vector3(centre.x + half.x, centre.y + half.y, 0);
            fourCornersArray[3] = new Vector3(centre.x + half.x, centre.y - half.y, 0);
        }
    }
}
