// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform,
// with the lifecycle (Awake, OnEnable, Start, Update, OnDisable), Instantiate cloning and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && this == null; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static void Destroy(Object obj, float t = 0f) { if (obj != null) FrameLoop.DestroyLater(obj, t); }
		/// <summary>
		/// Does nothing in this stub, and Reset destroys the object anyway, unlike Unity, which
		/// keeps it through scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = GameObject.Clone(go);
			return original is GameObject ? clone : clone.GetComponent(original.GetType());
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in GameObject.SceneObjects())
				if (go.activeInHierarchy)
					foreach (var c in go.components)
						if (type.IsInstanceOfType(c) && c != null) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, active = true;
		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			FrameLoop.roots.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			FrameLoop.Refresh(this);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c != null); }
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			var c = GetComponent<T>();
			if (c != null) return c;
			foreach (Transform t in transform)
			{
				c = t.gameObject.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return default(T);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b) FrameLoop.behaviours.Add(b);
			if (activeInHierarchy) FrameLoop.Wake(c);
			return c;
		}

		public static GameObject Find(string name)
		{
			return SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (var r in FrameLoop.roots.ToArray())
				if (!r.asset && !r.destroyed)
					foreach (var g in r.transform.Tree()) yield return g.gameObject;
		}

		// Instantiate: a deep copy of the hierarchy with its components; serialized fields are copied, and
		// references into the original point into the copy.
		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = CopyTree(original, null, map);
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, (Component)pair.Value, map);
			copy.name = original.name + "(Clone)";
			FrameLoop.Refresh(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { active = src.active };
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			if (parent != null) { FrameLoop.roots.Remove(go); go.transform.p = parent; parent.children.Add(go.transform); }
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				if (n is Behaviour b) FrameLoop.behaviours.Add(b);
				map[c] = n;
			}
			foreach (var t in src.transform.children) CopyTree(t.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (var type = src.GetType(); type != typeof(Component); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = f.GetValue(src);
					if (v is Object o) v = map.TryGetValue(o, out var m) ? m : o;
					else if (v is Events.UnityEventBase e) v = e.CopyFor(map);
					else if (v is Object[] arr)
					{
						var na = (Object[])Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
						for (int i = 0; i < arr.Length; i++) na[i] = arr[i] != null && map.TryGetValue(arr[i], out var m2) ? (Object)m2 : arr[i];
						v = na;
					}
					else if (!engine && v != null && !(v is string) && !f.FieldType.IsValueType) continue;
					f.SetValue(dst, v);
				}
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true, awoken, started, lastEnabled;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (awoken) FrameLoop.Refresh(go); }
		}
		public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return FrameLoop.StartCoroutine(this, routine); }
		// Coroutines are started here only from an IEnumerator, and Unity's StopCoroutine(string) stops only
		// those started by name, so there is none for it to stop.
		public void StopCoroutine(string methodName) { }
		public void Invoke(string methodName, float time) { FrameLoop.Invoke(this, methodName, time); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, localScale = Vector3.one, eulerAngles;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return p; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position
		{
			// Parents only add their offset; rotation and scale are ignored, unlike Unity, which
			// applies the parent's full transform.
			get { return p == null ? localPosition : p.position + localPosition; }
			set { localPosition = p == null ? value : value - p.position; }
		}

		// Moves the object to the end of the new parent's children.
		public void SetParent(Transform parent)
		{
			// localPosition is kept, so the world position moves with the new parent, unlike
			// Unity's SetParent(parent), which keeps the world position.
			if (p != null) p.children.Remove(this); else FrameLoop.roots.Remove(go);
			p = parent;
			if (p != null) p.children.Add(this); else FrameLoop.roots.Add(go);
			FrameLoop.Refresh(go);
		}
		public void SetAsLastSibling() { if (p != null) { p.children.Remove(this); p.children.Add(this); } }

		// Takes a path of child names joined by '/'; inactive children are found too.
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (var n in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == n)) == null) return null;
			return t;
		}
		public Transform Find(string path) { return FindChild(path); }

		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
		/// <summary>
		/// Only eulerAngles changes; localRotation stays as it was, unlike Unity, where Rotate
		/// turns the rotation itself.
		/// </summary>
		public void Rotate(float x, float y, float z) { eulerAngles += new Vector3(x, y, z); }

		internal IEnumerable<Transform> Tree()
		{
			yield return this;
			foreach (var c in children.ToArray())
				foreach (var d in c.Tree()) yield return d;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
