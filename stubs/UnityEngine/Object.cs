// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour): the members the game's scripts call, with Unity's activation, lifecycle and
// destruction rules. EngineLoop runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Object.ToString in this stub gives only the name, unlike Unity, which adds the type name in
	/// parentheses after it.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static void Destroy(Object obj)
		{
			EngineLoop.Destroy(obj);
		}

		/// <summary>
		/// Clones a whole hierarchy with its components and field values. References inside the
		/// clone point at the clone.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent = null) where T : Object
		{
			return EngineLoop.Clone(original, parent);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
				EngineLoop.Activation(this, !was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			EngineLoop.Register(c);
			if (activeInHierarchy && c is MonoBehaviour)
				EngineLoop.Wake((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform)
				Collect(child.gameObject, includeInactive, found);
		}

		/// <summary>
		/// Calls the named method on every MonoBehaviour of this object, with or without the value.
		/// Inactive objects get no messages.
		/// </summary>
		public bool SendMessage(string methodName, object value = null)
		{
			// This stub returns whether any behaviour took the message and logs nothing when none
			// did, unlike Unity, whose SendMessage returns void and by default logs an error when
			// there is no receiver.
			bool received = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
					received |= EngineLoop.Send(b, methodName, value);
			return received;
		}

		public void BroadcastMessage(string methodName, object value = null)
		{
			if (!Broadcast(this, methodName, value))
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object value)
		{
			bool received = go.SendMessage(methodName, value);
			foreach (Transform child in go.transform.Cast<Transform>().ToList())
				received |= Broadcast(child.gameObject, methodName, value);
			return received;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value = null) { owner.BroadcastMessage(methodName, value); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;
		public Vector3 localPosition;

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// Reparenting sends the lifecycle messages of the change in the object's active state.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// This stub leaves localPosition and localScale unchanged when the parent changes,
				// unlike Unity, whose parent setter keeps the world position and so rewrites the
				// local values.
				bool was = gameObject.activeInHierarchy;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				if (was != gameObject.activeInHierarchy)
					EngineLoop.Activation(gameObject, !was);
			}
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Finds a direct child by name, or a descendant by a path of names joined by '/'.
		/// </summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public void SetAsLastSibling()
		{
			if (parentTransform == null)
				return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool awoken;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy)
					EngineLoop.Send(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield at once. An inactive object can't start one.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)EngineLoop.Find(GetType(), methodName, 0).Invoke(this, null));
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.Invoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.Invoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}
	}
}
