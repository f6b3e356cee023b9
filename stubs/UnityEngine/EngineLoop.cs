// Stand-in for the Unity engine's player loop. Step runs one frame as Unity orders it: Start, Update,
// invokes, coroutines, LateUpdate, end-of-frame coroutines, then the deferred destruction. Quit sends
// OnApplicationQuit and tears the scene down. It also holds the engine's own work behind messages,
// coroutines, invokes and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal int waitFrame;
		internal float waitUntil;
		internal bool done;
	}

	public static class EngineLoop
	{
		class InvokeCall
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
		}

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>
		/// Every frame lasts exactly this long, so deltaTime never varies, whereas Unity measures
		/// each real frame.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		/// <summary>
		/// Runs one frame of 1/60 s.
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.deltaTime = FrameTime;
			Time.time += FrameTime;

			foreach (MonoBehaviour b in Live())
			{
				if (!b.started && IsActive(b))
				{
					b.started = true;
					// A Start that returns IEnumerator is only called here, so its body never
					// runs; Unity runs such a Start as a coroutine.
					Send(b, "Start", null);
				}
			}
			foreach (MonoBehaviour b in Live())
				if (b.started && IsActive(b))
					Send(b, "Update", null);

			foreach (InvokeCall call in invokes.Where(c => c.time <= Time.time).ToList())
			{
				if (call.repeat < 0f)
					invokes.Remove(call);
				else
					call.time += Math.Max(call.repeat, FrameTime);
				if (!call.target.destroyed && !Send(call.target, call.method, null))
					Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
			}

			foreach (Coroutine co in routines.Where(IsDue).ToList())
				Advance(co);

			foreach (MonoBehaviour b in Live())
				if (b.started && IsActive(b))
					Send(b, "LateUpdate", null);

			foreach (Coroutine co in routines.Where(c => c.waitFor is WaitForEndOfFrame).ToList())
				Advance(co);

			foreach (Object obj in pendingDestroy.ToList())
				DestroyNow(obj);
			pendingDestroy.Clear();
		}

		/// <summary>
		/// Sends OnApplicationQuit, then destroys every object, so the next scene starts clean.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in Live())
				if (b.gameObject.activeInHierarchy)
					Send(b, "OnApplicationQuit", null);
			foreach (GameObject root in Live().Select(b => Root(b.gameObject)).Distinct().ToList())
				DestroyNow(root);
			behaviours.Clear();
			routines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			PlayerPrefs.Save();
		}

		static GameObject Root(GameObject go)
		{
			return go.transform.parent == null ? go : Root(go.transform.parent.gameObject);
		}

		static List<MonoBehaviour> Live()
		{
			return behaviours.Where(b => !b.destroyed).ToList();
		}

		static bool IsActive(MonoBehaviour b)
		{
			return !b.destroyed && b.isEnabled && b.gameObject.activeInHierarchy;
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour)
				behaviours.Add((MonoBehaviour)c);
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake", null);
			}
			if (b.isEnabled && b.gameObject.activeInHierarchy)
				Send(b, "OnEnable", null);
		}

		/// <summary>
		/// Sends Awake and OnEnable, or OnDisable, down a subtree whose active state has changed.
		/// Children that are inactive themselves are left alone.
		/// </summary>
		internal static void Activation(GameObject go, bool nowActive)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (go.activeInHierarchy != nowActive)
					return;
				if (nowActive)
					Wake(b);
				else
				{
					if (b.isEnabled && b.awoken)
						Send(b, "OnDisable", null);
					Stop(b);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				if (go.activeInHierarchy != nowActive)
					return;
				if (child.gameObject.active && child.parent == go.transform)
					Activation(child.gameObject, nowActive);
			}
		}

		static void Stop(MonoBehaviour b)
		{
			foreach (Coroutine co in routines.Where(c => c.owner == b).ToList())
			{
				co.done = true;
				routines.Remove(co);
			}
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj != null && !pendingDestroy.Contains(obj))
				pendingDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.isEnabled && b.gameObject.activeInHierarchy)
					Send(b, "OnDisable", null);
				if (b != null && b.awoken)
					Send(b, "OnDestroy", null);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				Forget(b);
				return;
			}
			bool wasActive = go.activeInHierarchy;
			go.active = false;
			if (wasActive)
				Activation(go, false);
			foreach (Transform child in go.transform.children.ToList())
				DestroyNow(child.gameObject);
			foreach (Component c in go.components)
			{
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
					Send((MonoBehaviour)c, "OnDestroy", null);
				c.destroyed = true;
				Forget(c as MonoBehaviour);
			}
			go.transform.parent = null;
			go.destroyed = true;
		}

		static void Forget(MonoBehaviour b)
		{
			if (b == null)
				return;
			Stop(b);
			invokes.RemoveAll(c => c.target == b);
		}

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			string key = type.FullName + "." + name + "/" + parameters;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
				methods[key] = m;
			}
			return m;
		}

		/// <summary>
		/// Calls a method by name, as Unity's messages do: without a value one without parameters,
		/// with a value one with a parameter. An exception is logged and the frame goes on. Returns
		/// whether the object had such a method.
		/// </summary>
		internal static bool Send(Behaviour b, string name, object value)
		{
			// With a value only a one-parameter method is looked for; Unity's SendMessage also
			// calls a method without parameters.
			MethodInfo m = Find(b.GetType(), name, value == null ? 0 : 1);
			object[] args = value == null ? null : new object[] { value };
			if (m == null)
				return false;
			try
			{
				m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			routines.Add(co);
			Advance(co);
			return co;
		}

		static bool IsDue(Coroutine co)
		{
			if (co.waitFor is WaitForSeconds)
				return Time.time >= co.waitUntil;
			if (co.waitFor is WaitForEndOfFrame || co.waitFor is Coroutine)
				return false;
			// Any other yielded value, an AsyncOperation or CustomYieldInstruction included, waits
			// just one frame here, while Unity waits until it finishes.
			return co.waitFrame < Time.frameCount;
		}

		static void Advance(Coroutine co)
		{
			if (co.done)
				return;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				routines.Remove(co);
				foreach (Coroutine parent in routines.Where(r => r.waitFor == co).ToList())
					Advance(parent);
				return;
			}
			co.waitFor = co.routine.Current;
			co.waitFrame = Time.frameCount;
			if (co.waitFor is WaitForSeconds)
				co.waitUntil = Time.time + ((WaitForSeconds)co.waitFor).seconds;
			if (co.waitFor is Coroutine && ((Coroutine)co.waitFor).done)
				co.waitFor = null;
		}

		internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(c => c.target == target && c.method == method);
		}

		/// <summary>
		/// Copies the original's hierarchy, components and serialized fields (public or
		/// [SerializeField]). References into the original's hierarchy are pointed at the clone.
		/// </summary>
		internal static T Clone<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original is Component ? ((Component)(object)original).gameObject : (GameObject)(object)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map.ToList())
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			copy.active = false;
			copy.transform.parent = parent;
			copy.SetActive(source.active);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.localPosition = source.transform.localPosition;
			foreach (Component c in source.components.Skip(1))
			{
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.owner = copy;
				if (c is Behaviour)
					((Behaviour)cc).isEnabled = ((Behaviour)c).isEnabled;
				copy.components.Add(cc);
				Register(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform childCopy = CopyTree(child.gameObject, map).transform;
				childCopy.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;
					if (serialized && !typeof(IDictionary).IsAssignableFrom(f.FieldType))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
				}
			}
		}

		static object CloneValue(object value, Dictionary<object, object> map)
		{
			// A delegate is shared with the original here; Unity does not serialize delegate
			// fields, so its clone keeps what its constructor set.
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
				return value;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object)
				return value;
			if (value is Array)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CloneValue(source.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					copy.Add(CloneValue(item, map));
				return copy;
			}
			if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
				map[value] = copy;
				CopyFields(value, copy, value.GetType(), map);
				return copy;
			}
			return value;
		}
	}
}
