// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members that the
// game's scripts call, so that they build and run outside Unity. Objects, components, messages,
// Instantiate and Destroy live here; the host's loop is in Loop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed, doomed;
		string _name = string.Empty;
		public virtual string name { get => _name; set => _name = value; }

		static bool alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		// Unity's null rule: a destroyed object equals null and is false as a bool.
		public static bool operator ==(Object a, Object b) => alive(a) || alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => alive(o);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !alive(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Removes the object at the end of the frame, or t seconds later.</summary>
		public static void Destroy(Object obj, float t = 0)
		{
			if (ReferenceEquals(obj, null)) return;
			if (t <= 0) obj.doomed = true;
			Loop.destroys.Add((obj, Time.time + t));
		}

		/// <summary>
		/// Unity honours this only for a root object or a component on one, and warns otherwise;
		/// here the root of the given object's tree is kept, whatever the depth of the object
		/// passed in.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) => ((obj as GameObject) ?? ((Component)obj).gameObject).transform.root.gameObject.keep = true;

		public static Object FindObjectOfType(Type t) => GameObject.scene().SelectMany(g => g.components).FirstOrDefault(t.IsInstanceOfType);
		public static Object[] FindObjectsOfType(Type t) => GameObject.scene().SelectMany(g => g.components).Where(t.IsInstanceOfType).ToArray();

		public static T Instantiate<T>(T original) where T : Object => clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => clone(original, position, rotation);

		internal virtual void cloned() { }

		/// <summary>
		/// Copies the original's whole object tree; references inside the copy to the original's own
		/// objects are pointed at their copies, as Unity's Instantiate does.
		/// </summary>
		static T clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			var root = (original as GameObject) ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			void copy(GameObject g)
			{
				// MemberwiseClone copies fields shallowly, and remap rebuilds only Object
				// references and arrays or lists of Objects, so any other reference field, such as
				// a List<int> or a plain serializable class, is shared by the original and the
				// copy, whereas Unity's serializer gives the copy its own.
				map[g] = (Object)g.MemberwiseClone();
				foreach (var c in g.components) map[c] = (Object)c.MemberwiseClone();
				foreach (var child in g.transform.children) copy(child.gameObject);
			}
			copy(root);
			foreach (var o in map.Values) { remap(o, map); o.destroyed = o.doomed = false; }
			foreach (var o in map.Values) o.cloned();
			var go = (GameObject)map[root];
			go.transform._parent = null;
			go.name = root.name + "(Clone)";
			go.transform.localPosition = position ?? root.transform.position;
			go.transform.localRotation = rotation ?? root.transform.rotation;
			if (go.activeInHierarchy) go.becameActive();
			return (T)map[original];
		}

		static void remap(object o, Dictionary<Object, Object> map)
		{
			Object to(object v) => v is Object u && map.TryGetValue(u, out var n) ? n : (Object)v;
			for (var t = o.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var v = f.GetValue(o);
					var ft = v?.GetType();
					if (v is Object) f.SetValue(o, to(v));
					else if (v is Array a && typeof(Object).IsAssignableFrom(ft.GetElementType()))
					{
						var c = (Array)a.Clone();
						for (int i = 0; i < c.Length; i++) c.SetValue(to(c.GetValue(i)), i);
						f.SetValue(o, c);
					}
					else if (v is IList l && ft.IsGenericType && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
					{
						var c = (IList)Activator.CreateInstance(ft);
						foreach (var e in l) c.Add(to(e));
						f.SetValue(o, c);
					}
				}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool _active = true, keep, asset;
		public string tag = "Untagged";
		public int layer;
		internal Transform tf;
		/// <summary>As in Unity, a destroyed object's transform can't be read once its OnDestroy messages are over.</summary>
		public Transform transform => destroyed && !all.Contains(this) ? throw new NullReferenceException(name + " was destroyed") : tf;

		public GameObject(string name = "New Game Object", params Type[] components)
		{
			this.name = name;
			tf = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			tf.go = this;
			this.components.Add(tf);
			all.Add(this);
			foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		/// <summary>Host side: a prefab is an asset, outside the scene; only its clones run.</summary>
		public bool isPrefab { get => asset; set => asset = value; }

		public GameObject gameObject => this;
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && !destroyed && (transform._parent ? transform._parent.gameObject.activeInHierarchy : !asset);

		internal static IEnumerable<GameObject> scene() => all.ToArray().Where(g => g.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			changed(was);
		}

		internal void changed(bool was)
		{
			bool now = activeInHierarchy;
			if (!was && now) becameActive();
			else if (was && !now) becameInactive();
		}

		internal void becameActive()
		{
			foreach (var c in components.ToArray()) wake(c);
			foreach (var t in transform.children.ToArray()) if (t.gameObject._active) t.gameObject.becameActive();
		}

		// Awake, then OnEnable unless Awake switched the object off, as Unity does.
		void wake(Component c)
		{
			c.awake();
			if (c is Behaviour b && b.enabled && activeInHierarchy) Loop.send(b, "OnEnable");
		}

		internal void becameInactive()
		{
			foreach (var c in components.ToArray())
				if (c is Behaviour b && b.awoken && b.enabled) Loop.disable(b);
			foreach (var t in transform.children.ToArray()) if (t.gameObject._active) t.gameObject.becameInactive();
		}

		internal override void cloned()
		{
			asset = keep = false;
			all.Add(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t)) return t == typeof(RectTransform) ? transform.toRect() : transform;
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			serializerDefaults(c);
			components.Add(c);
			if (activeInHierarchy) wake(c);
			return c;
		}

		internal void setTransform(Transform t) { components[0] = tf = t; }

		// Unity's serializer gives a null public or [SerializeField] field of these types an empty value.
		static void serializerDefaults(Component c)
		{
			for (var t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized) continue;
					var ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, string.Empty);
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if ((ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || typeof(Events.UnityEvent).IsAssignableFrom(ft))
						f.SetValue(c, Activator.CreateInstance(ft));
				}
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => tree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
		public Component[] GetComponentsInChildren(Type t) => tree(false).SelectMany(g => g.components).Where(t.IsInstanceOfType).ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t; t = t.parent) if (t.GetComponent(typeof(T)) is T c) return c;
			return default;
		}

		IEnumerable<GameObject> tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var t in transform.children.ToArray())
				foreach (var g in t.gameObject.tree(includeInactive)) yield return g;
		}

		/// <summary>Calls the named method on every script of this object, as Unity's SendMessage.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			// A name that no script defines is skipped silently, where Unity's default option logs
			// an error that the message has no receiver.
			foreach (var c in components.ToArray()) if (c is Behaviour) Loop.send(c, methodName, value);
		}

		/// <summary>
		/// Only exact names match; a path with slashes, which Unity's Find follows down the
		/// hierarchy, finds nothing here.
		/// </summary>
		public static GameObject Find(string name) => scene().FirstOrDefault(g => g.name == name);
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => scene().Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public override string name { get => go.name; set => go.name = value; }

		internal void awake()
		{
			if (awoken) return;
			awoken = true;
			if (this is Behaviour) Loop.send(this, "Awake");
		}

		internal override void cloned() { awoken = false; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type t) => go.GetComponent(t);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type t) => go.GetComponentsInChildren(t);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) Loop.send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<Coroutine> routines = new List<Coroutine>();
		internal List<(string name, float at, float rate)> invokes = new List<(string, float, float)>();

		internal override void cloned()
		{
			base.cloned();
			started = false;
			routines = new List<Coroutine>();
			invokes = new List<(string, float, float)>();
		}

		public static void print(object message) => Debug.Log(message);

		/// <summary>
		/// A name with no matching method is skipped silently when its time comes, whereas Unity
		/// logs an error that the method could not be called.
		/// </summary>
		public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time, -1));
		public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((methodName, Time.time + time, repeatRate));
		public void CancelInvoke() => invokes.Clear();
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.name == methodName);

		public Coroutine StartCoroutine(IEnumerator routine) => start(routine, null);
		public Coroutine StartCoroutine(string methodName) => start((IEnumerator)Loop.find(GetType(), methodName).Invoke(this, null), methodName);

		Coroutine start(IEnumerator routine, string method)
		{
			var c = new Coroutine { method = method };
			c.stack.Push(routine);
			routines.Add(c);
			Loop.step(c);
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in routines) if (c.method == methodName) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in routines) c.done = true;
			routines.Clear();
		}
	}
}
