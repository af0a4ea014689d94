// Stands in for NGUI: the widgets, UICamera and the colour and scale tweens that src/ uses. Nothing is drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public float relative;

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Outline }

	public string text = "";
	public int fontSize = 16;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1f;
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UIRoot : MonoBehaviour
{
	public int maximumHeight = 1536;
}

public class UICamera : MonoBehaviour
{
	public delegate void OnScreenResize();

	// What the pointer is over; set by the host, as NGUI's raycasts are not rebuilt.
	public static RaycastHit lastHit;
	public static OnScreenResize onScreenResize;

	int lastWidth, lastHeight;

	void Awake()
	{
		lastWidth = Screen.width;
		lastHeight = Screen.height;
	}

	void Update()
	{
		if (Screen.width == lastWidth && Screen.height == lastHeight)
			return;
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		if (onScreenResize != null)
			onScreenResize();
	}
}

/// <summary>Moves a value from where it was to its target over duration seconds, at once for 0.</summary>
public abstract class UITweener : MonoBehaviour
{
	float duration, elapsed;

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.elapsed = 0f;
		tween.enabled = duration > 0f;
		return tween;
	}

	protected void Play()
	{
		if (duration <= 0f)
			Apply(1f);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = elapsed >= duration ? 1f : elapsed / duration;
		Apply(t);
		if (t >= 1f)
			enabled = false;
	}

	protected abstract void Apply(float t);
}

public class TweenColor : UITweener
{
	UIWidget widget;
	Color from, to;

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.widget = go.GetComponent<UIWidget>();
		tween.from = tween.widget != null ? tween.widget.color : color;
		tween.to = color;
		tween.Play();
		return tween;
	}

	protected override void Apply(float t)
	{
		if (widget != null)
			widget.color = t >= 1f ? to : Color.Lerp(from, to, t);
	}
}

public class TweenScale : UITweener
{
	Vector3 from, to;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.Play();
		return tween;
	}

	protected override void Apply(float t)
	{
		transform.localScale = t >= 1f ? to : Vector3.Lerp(from, to, t);
	}
}
