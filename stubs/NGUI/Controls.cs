// Stands in for the NGUI widget kit's controls: UIInput, UICheckbox and the button that plays a tween (UIButtonTweenTimer).
using UnityEngine;
using AnimationOrTween;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; if (label != null) label.text = value; }
	}

	// The keyboard's return key.
	public void Submit ()
	{
		GameObject target = eventReceiver != null ? eventReceiver : gameObject;
		target.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// NGUI's UICheckbox also shows or fades a check sprite and can group boxes as radio buttons; this
/// one only keeps the state and sends the message.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	[SerializeField] bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (value == mChecked) return;
			mChecked = value;
			GameObject target = eventReceiver != null ? eventReceiver : gameObject;
			if (!string.IsNullOrEmpty(functionName))
				target.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick ()
	{
		if (enabled) isChecked = !isChecked;
	}
}

public class UIButtonTweenTimer : MonoBehaviour
{
	public GameObject tweenTarget;
	public Direction playDirection = Direction.Forward;
	public GameObject eventReceiver;
	public string callWhenFinished;

	void OnClick ()
	{
		if (!enabled) return;
		UITweener tw = (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UITweener>();
		tw.onFinished = OnFinished;
		if (playDirection == Direction.Toggle) tw.Toggle();
		else tw.Play(playDirection == Direction.Forward);
	}

	void OnFinished (UITweener tw)
	{
		tw.onFinished = null;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
	}
}
