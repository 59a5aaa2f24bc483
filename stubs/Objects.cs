// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// MonoBehaviour, Transform): only what the game's scripts call, doing what the engine does for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object compares equal to null, as in the engine.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Destroy acts at once here: the object is marked destroyed and leaves the scene before
		/// the call returns, and no OnDisable or OnDestroy is called. Unity delays destruction to
		/// the end of the current frame and calls those messages.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go) Runtime.DestroyObject(go);
			else if (obj is Component c && c) { c.gameObject.components.Remove(c); Runtime.StopAll(c); c.destroyed = true; }
		}

		/// <summary>A copy of the original's object with its children and components, in the active scene; its Awake runs.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform))
				{
					var clone = (Component)c.MemberwiseClone();
					clone.gameObject = (GameObject)map[c.gameObject];
					clone.gameObject.components.Add(clone);
					map[c] = clone;
				}
			foreach (var clone in map.Values.OfType<Component>().Where(c => !(c is Transform)))
			{
				if (clone is MonoBehaviour mb) mb.ResetEngineState();
				for (Type t = clone.GetType(); t != null && t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.Name == "<gameObject>k__BackingField") continue;
						object v = f.GetValue(clone);
						if (v is Object o && map.ContainsKey(o)) f.SetValue(clone, map[o]);
						else if (v is IList list && v.GetType().IsGenericType && !(v is Array))
						{
							var fresh = (IList)Activator.CreateInstance(v.GetType());
							foreach (var item in list) fresh.Add(item is Object io && map.ContainsKey(io) ? map[io] : item);
							f.SetValue(clone, fresh);
						}
					}
			}
			Runtime.Activate(copy);
			if (original is Component orig) return (T)(Object)map[orig];
			return (T)(Object)copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.active = source.active;
			var st = source.transform; var t = (RectTransform)go.transform;
			t.localPosition = st.localPosition; t.localScale = st.localScale; t.localRotation = st.localRotation;
			t.sizeDelta = ((RectTransform)st).sizeDelta;
			if (parent != null) t.Attach(parent);
			map[source] = go; map[st] = t;
			foreach (var c in source.components) if (!(c is Transform)) map[c] = null;
			foreach (var child in st.children) CopyTree(child.gameObject, t, map);
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, which CopyTree's casts rely on. In Unity a
			// plain GameObject gets a Transform, and only UI objects have a RectTransform.
			transform = new RectTransform { gameObject = this };
			components.Add(transform);
			Runtime.Created(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Runtime.ActivationChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy) Runtime.Wake(mb);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		internal IEnumerable<T> GetComponents<T>() { return components.OfType<T>().ToList(); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Runtime.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting enabled only stores the flag in this stub; in Unity it also calls OnEnable or
		/// OnDisable on an active object.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal void ResetEngineState() { awoken = false; started = false; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartRoutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Vector3 position
		{
			// World position here adds the parents' local positions only; Unity also applies each
			// parent's rotation and scale.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}
		public Vector3 lossyScale
		{
			get
			{
				if (parentTransform == null) return localScale;
				var p = parentTransform.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Only a direct child's exact name matches here; Unity's Find also accepts a path such as
		/// a/b.
		/// </summary>
		public Transform Find(string childName) { return children.FirstOrDefault(c => c.name == childName); }

		/// <summary>Keeps the world position, as the engine does by default.</summary>
		public void SetParent(Transform newParent)
		{
			var world = position;
			parentTransform?.children.Remove(this);
			parentTransform = null;
			if (newParent != null) Attach(newParent);
			position = world;
		}
		internal void Attach(Transform newParent) { parentTransform = newParent; newParent.children.Add(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
