// Stand-in for the NGUI 2.x widget kit (Tasharen): widgets keep their state, tweens run on the simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public bool isVisible { get { return isActiveAndEnabled; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	[SerializeField] int mMaxLineWidth;
	// NGUI ignores a null text.
	public string text { get { return mText; } set { if (value != null) mText = value; } }
	// A label with no font assigned measures with a default font on its own object.
	public UIFont font
	{
		get
		{
			if (mFont == null) mFont = GetComponent<UIFont>();
			if (mFont == null) mFont = gameObject.AddComponent<UIFont>();
			return mFont;
		}
		set { mFont = value; }
	}
	public int lineWidth { get { return mMaxLineWidth; } set { mMaxLineWidth = value; } }
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Math.Clamp(value, 0f, 1f); } }
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }
	// Width of one glyph relative to the line height.
	const float glyphWidth = 0.5f;

	// Size in line-height units: the longest line's glyph count times glyphWidth, by the number of lines.
	// With encoding, NGUI colour codes ([rrggbb], [-]) take no room.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			int n = 0;
			for (int i = 0; i < line.Length; i++)
			{
				if (encoding && line[i] == '[')
				{
					int end = line.IndexOf(']', i);
					if (end == i + 2 && line[i + 1] == '-' || end == i + 7) { i = end; continue; }
				}
				n++;
			}
			longest = Math.Max(longest, n);
		}
		return new Vector2(longest * glyphWidth, lines.Length);
	}
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	public float alpha { get { return mAlpha; } set { mAlpha = Math.Clamp(value, 0f, 1f); } }
}

public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(0f, 1f, 0f);
	public float scrollWheelFactor = 1f;

	// Moves the panel (and so its content) along its scroll axis.
	public void Scroll(float delta)
	{
		if (enabled && gameObject.activeInHierarchy) transform.localPosition += scale * (delta * scrollWheelFactor);
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public float duration = 1f;
	[NonSerialized] public OnFinished onFinished;
	// Scene wiring: when set, callWhenFinished is sent to eventReceiver at the end.
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor;
	float mDirection = 1f;

	// An enabled tweener plays: it advances with the game clock over its duration.
	void Update()
	{
		mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1f);
		if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Math.Clamp(mFactor, 0f, 1f);
			Sample(mFactor);
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			// A callback that restarted the tween keeps it running.
			if (mFactor == 1f && mDirection > 0f || mFactor == 0f && mDirection < 0f) enabled = false;
		}
		else Sample(mFactor);
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void Reset()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor);
	}

	void Sample(float factor)
	{
		float v = Math.Clamp(factor, 0f, 1f);
		if (method == Method.EaseIn) v = 1f - MathF.Sin(0.5f * MathF.PI * (1f - v));
		else if (method == Method.EaseOut) v = MathF.Sin(0.5f * MathF.PI * v);
		else if (method == Method.EaseInOut) v = v - MathF.Sin(v * 2f * MathF.PI) / (2f * MathF.PI);
		OnUpdate(v);
	}

	protected abstract void OnUpdate(float v);

	// Gets or adds the tweener, restarts it forward from the start and clears its callbacks.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.onFinished = null;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}

	// A zero duration applies the end value at once, with no callbacks.
	protected void ApplyIfInstant()
	{
		if (duration > 0f) return;
		mFactor = 1f;
		Sample(1f);
		enabled = false;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// Acts on the object's UIPanel, else on its (or a child's) UIWidget.
	public float alpha
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) return p.alpha;
			UIWidget w = GetComponentInChildren<UIWidget>();
			return w != null ? w.alpha : 0f;
		}
		set
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) { p.alpha = value; return; }
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) w.alpha = value;
		}
	}

	protected override void OnUpdate(float v) { alpha = from + (to - from) * v; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.ApplyIfInstant();
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float v) { transform.localPosition = from * (1f - v) + to * v; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		comp.ApplyIfInstant();
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float v) { transform.localScale = from * (1f - v) + to * v; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		comp.ApplyIfInstant();
		return comp;
	}
}

public class UIButtonKeys : MonoBehaviour
{
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float rawValue = 1f;
	public float sliderValue { get { return rawValue; } set { rawValue = Math.Clamp(value, 0f, 1f); } }
}

public class UIInput : MonoBehaviour
{
	// Scene wiring: the label showing the text, and who hears a submit.
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; if (label != null) label.text = mText; }
	}

	// Typing text and pressing enter: sets it and sends functionName(text) to eventReceiver (or this object).
	public void Submit(string text)
	{
		this.text = text;
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject target = eventReceiver != null ? eventReceiver : gameObject;
		target.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	[SerializeField] bool mChecked = true;

	// A change sends functionName(isChecked) to eventReceiver when one is wired.
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	// A click on the checkbox.
	public void Toggle() { isChecked = !isChecked; }
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string disabledSprite;
	[SerializeField] bool mEnabled = true;

	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			string s = value ? normalSprite : disabledSprite;
			if (target != null && !string.IsNullOrEmpty(s)) target.spriteName = s;
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	// Scene wiring: the label showing the selection, and who hears a change.
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	[SerializeField] string mSelectedItem;

	// Only a new value is taken and reported, so a handler that sets the selection again ends there.
	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject { get; set; }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
