// Stand-in for the NGUI toolkit: widgets, panels, grids, buttons, toggles, event listeners, tweens,
// EventDelegate and NGUITools, as the game's scripts use them. Values and anchors are kept as values;
// layout and drawing are a renderer's work and are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;
	public float alpha = 1f;

	public GameObject cachedGameObject { get { return gameObject; } }

	/// <summary>
	/// Empty in this stub, so anchors never move anything; in NGUI this call recomputes the
	/// rectangle from its anchors.
	/// </summary>
	public void ResetAndUpdateAnchors()
	{
	}
}

public class UIWidget : UIRect
{
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public int fontSize = 20;
}

public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName = string.Empty;
}

public class UIPanel : UIRect
{
	public Vector2 clipOffset;
	public Vector2 clipSize;

	/// <summary>
	/// x and y are ignored here and only clipSize changes; NGUI's SetRect uses them to place the
	/// panel as well.
	/// </summary>
	public void SetRect(float x, float y, float width, float height)
	{
		clipSize = new Vector2(width, height);
	}
}

public class UIWidgetContainer : MonoBehaviour
{
	/// <summary>
	/// Places the children one cell below the other, in the given order.
	/// </summary>
	protected static void Arrange(List<Transform> list, float cell)
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].SetAsLastSibling();
			list[i].localPosition = new Vector3(0f, -i * cell, 0f);
		}
	}
}

public class UIGrid : UIWidgetContainer
{
	public float cellHeight = 60f;
	public bool sorted;
	public bool repositionNow;
	public Comparison<Transform> onCustomSort;

	/// <summary>
	/// The active children, ordered by onCustomSort where set, else by name when sorted.
	/// </summary>
	public List<Transform> GetChildList()
	{
		IEnumerable<Transform> list = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);
		if (onCustomSort != null)
			return list.OrderBy(t => t, Comparer<Transform>.Create(onCustomSort)).ToList();
		return sorted ? list.OrderBy(t => t.name, StringComparer.Ordinal).ToList() : list.ToList();
	}

	/// <summary>
	/// Lays children out in a single column only; NGUI's UIGrid also honours cellWidth, maxPerLine
	/// and its arrangement.
	/// </summary>
	public void Reposition()
	{
		Arrange(GetChildList(), cellHeight);
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}

public class UITable : UIWidgetContainer
{
	/// <summary>
	/// With a cell of 0 every active child lands at the origin; NGUI's UITable spaces children by
	/// their bounds.
	/// </summary>
	public void Reposition()
	{
		Arrange(transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList(), 0f);
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public void ResetPosition()
	{
	}

	/// <summary>
	/// Empty here, so nothing scrolls; NGUI moves the view to the given drag amount.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
	}

	public void Scroll(float delta)
	{
		panel.clipOffset = new Vector2(panel.clipOffset.x, panel.clipOffset.y + delta);
	}
}

public class UICenterOnChild : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	/// <summary>
	/// A change raises onChange, with current set to this toggle.
	/// </summary>
	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value)
				return;
			mValue = value;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}

	void OnClick()
	{
		value = !value;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}

public class UIProgressBar : UIWidgetContainer
{
	/// <summary>
	/// A plain field here: setting it raises no onChange, unlike NGUI's value property.
	/// </summary>
	public float value;
}

/// <summary>
/// A callback, or a method of a component called by name. The component form is what a prefab keeps,
/// so that a clone calls its own component.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>
	/// Adds the callback even when the list already holds it; NGUI's Add leaves such a duplicate
	/// out.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(null, null);
		del.callback = callback;
		list.Add(del);
		return del;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		return Add(list, callback);
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToList())
		{
			if (del.callback != null)
				del.callback();
			else if (del.target != null)
				EngineLoop.Send(del.target, del.methodName, null);
		}
	}
}

public static class NGUITools
{
	/// <summary>
	/// The clone keeps the prefab's local transform and layer; NGUI's AddChild gives it the
	/// parent's layer and resets its transform.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return UnityEngine.Object.Instantiate(prefab, parent.transform);
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		foreach (Transform child in go.transform)
			child.gameObject.SetActive(state);
	}

	/// <summary>
	/// Deactivates and unparents at once, so the parent's childCount drops now; the object itself is
	/// destroyed at the frame's end.
	/// </summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.SetActive(false);
			go.transform.parent = null;
		}
		UnityEngine.Object.Destroy(obj);
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	float factor;
	float direction = 1f;

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.direction = 1f;
		tween.style = Style.Once;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		factor = duration > 0f ? Mathf.Clamp(factor + direction * Time.deltaTime / duration, 0f, 1f) : (direction > 0f ? 1f : 0f);
		// EaseInOut has no branch and runs linear here, unlike NGUI's eased curve.
		float f = method == Method.EaseOut ? (float)Math.Sin(factor * Math.PI / 2) : method == Method.EaseIn ? factor * factor : factor;
		OnUpdate(f);
		if (factor > 0f && factor < 1f)
			return;
		if (style == Style.Loop)
			factor = 0f;
		else if (style == Style.PingPong)
			direction = -direction;
		else
			enabled = false;
	}

	protected abstract void OnUpdate(float f);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f)
	{
		transform.localScale = new Vector3(from.x + (to.x - from.x) * f, from.y + (to.y - from.y) * f, from.z + (to.z - from.z) * f);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget != null ? widget.color : Color.white;
		tween.to = color;
		return tween;
	}

	protected override void OnUpdate(float f)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f, from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIRect rect = go.GetComponent<UIRect>();
		tween.from = rect != null ? rect.alpha : 1f;
		tween.to = alpha;
		return tween;
	}

	protected override void OnUpdate(float f)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null)
			rect.alpha = from + (to - from) * f;
	}
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight tween = Begin<TweenHeight>(widget.gameObject, duration);
		tween.from = widget.height;
		tween.to = height;
		return tween;
	}

	protected override void OnUpdate(float f)
	{
		GetComponent<UIWidget>().height = Mathf.Clamp((int)Math.Round(from + (to - from) * f), Math.Min(from, to), Math.Max(from, to));
	}
}
