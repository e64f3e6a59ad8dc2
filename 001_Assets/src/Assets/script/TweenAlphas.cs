using UnityEngine;

// Tweens the alpha of every NGUI widget on an object and below it from `from` to `to` (TweenAlpha does one).
public class TweenAlphas : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		set
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				w.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlphas Begin(GameObject go, float duration, float from, float to)
	{
		TweenAlphas comp = UITweener.Begin<TweenAlphas>(go, duration);
		comp.from = from;
		comp.to = to;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
