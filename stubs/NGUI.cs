// Stand-in for the NGUI interface library and its UIJoystick and UIFollowTarget add-ons: small
// working replacements with only the members the game calls. Nothing is drawn.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISlider : MonoBehaviour
{
	public float sliderValue;
}

// Its enabled flag shows or hides the sprite.
public class UISprite : MonoBehaviour
{
	public string spriteName = "";
	public float fillAmount = 1;
}

public class UIJoystick : MonoBehaviour
{
	// Set by the host while the stick is dragged.
	public Vector2 position;
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	private void LateUpdate()
	{
		if(target != null)
		{
			transform.position = target.position;
		}
	}
}

// Runs its factor towards 1 (forward) or 0 over its duration and applies Lerp(from, to, factor).
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1;
	protected float factor;
	private float direction;

	public void Play(bool forward)
	{
		direction = forward ? 1 : -1;
	}

	public void Reset()
	{
		factor = direction < 0 ? 1 : 0;
	}

	private void Update()
	{
		if(direction != 0)
		{
			factor = Mathf.Clamp(factor + direction * Time.deltaTime / duration, 0, 1);
			Apply();
		}
	}

	protected abstract void Apply();
}

public class TweenAlpha : UITweener
{
	public float from, to = 1;
	public float alpha;

	protected override void Apply()
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void Apply()
	{
		transform.localPosition = from + (to - from) * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Apply()
	{
		transform.localScale = from + (to - from) * factor;
	}
}
