// Stand-in for HOTween: tweens a named field or property of any object towards an end value, after a
// delay, with its ease. A hidden object runs the tweens each frame, as HOTween's own does.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseOutBack,
	}

	public class TweenParms
	{
		internal string property;
		internal object endValue;
		internal EaseType ease;
		internal float delay;

		public TweenParms Prop(string propertyName, object value)
		{
			// A second Prop call replaces the first here, while HOTween tweens every property
			// added.
			property = propertyName;
			endValue = value;
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		public TweenParms Delay(float seconds)
		{
			delay = seconds;
			return this;
		}
	}

	public class Tweener
	{
		internal object target;
		internal TweenParms parms;
		internal float duration;
		internal float elapsed;
		internal object startValue;
		internal MemberInfo member;
	}

	public class HOTween : MonoBehaviour
	{
		static HOTween runner;
		readonly List<Tweener> tweens = new List<Tweener>();

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (runner == null)
				runner = new GameObject("HOTween").AddComponent<HOTween>();
			Tweener tween = new Tweener { target = target, parms = parms, duration = duration };
			tween.member = (MemberInfo)target.GetType().GetProperty(parms.property) ?? target.GetType().GetField(parms.property);
			tween.startValue = Get(tween);
			runner.tweens.Add(tween);
			return tween;
		}

		void Update()
		{
			foreach (Tweener tween in tweens.ToArray())
			{
				tween.elapsed += Time.deltaTime;
				float t = Mathf.Clamp((tween.elapsed - tween.parms.delay) / Math.Max(tween.duration, 0.0001f), 0f, 1f);
				if (tween.parms.ease == EaseType.EaseOutBack)
				{
					float s = 1.70158f, u = t - 1f;
					t = u * u * ((s + 1f) * u + s) + 1f;
				}
				Set(tween, t);
				if (tween.elapsed >= tween.parms.delay + tween.duration)
					tweens.Remove(tween);
			}
		}

		static object Get(Tweener tween)
		{
			return tween.member is PropertyInfo ? ((PropertyInfo)tween.member).GetValue(tween.target) : ((FieldInfo)tween.member).GetValue(tween.target);
		}

		static void Set(Tweener tween, float t)
		{
			object value;
			if (tween.startValue is Vector3)
			{
				Vector3 a = (Vector3)tween.startValue, b = (Vector3)tween.parms.endValue;
				value = new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
			}
			else
			{
				// Any value that is not a Vector3 is tweened as a float, so an int, Color or
				// Vector2 member fails here, unlike in HOTween.
				float a = Convert.ToSingle(tween.startValue), b = Convert.ToSingle(tween.parms.endValue);
				value = a + (b - a) * t;
			}
			if (tween.member is PropertyInfo)
				((PropertyInfo)tween.member).SetValue(tween.target, value);
			else
				((FieldInfo)tween.member).SetValue(tween.target, value);
		}
	}
}
