/*
 * Relays a button's click, press or release to a configurable list of target objects through
 * SendMessage, passing each target's integer param, and throttles the relay so that it fires at
 * most once per ButtonFrequency seconds. Update counts the cooldown down toward zero each frame.
 * Send refuses to run while the cooldown is nonzero and restarts it on each send that gets
 * through.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a button allows you to specify functions and
/// objects that will be notified of it's press events.
/// </summary>

[AddComponentMenu("NGUI/NorviVia/Interaction/Button Event")]
public class ButtonEventTimer : MonoBehaviour
{
	[System.Serializable] public class TargetObject
	{
		public GameObject target;
		public bool includeChildren = false;
		public string functionName;
		public int param;
	}
	
	public TargetObject[] targets;
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}
	
	public Trigger trigger = Trigger.OnPress;
	
	public float ButtonFrequency = 0.25f;
	private float ButtonFrequencyTimer;
	
	void Update()
	{
		if (ButtonFrequencyTimer > 0)
		{
			// Clamping at zero matters because Send requires exactly zero. A timer that overshot
			// to, say, -0.01 would fail the check above, stop counting down, and block every later
			// send.
			ButtonFrequencyTimer = Mathf.Clamp(ButtonFrequencyTimer - Time.deltaTime, 0, ButtonFrequency);
		}
	}
	
	void OnClick () { if (trigger == Trigger.OnClick) Send(); }
	void OnPress (bool isPressed)
	{
		// One callback covers both edges of a press: true sends for the OnPress trigger and false
		// sends for OnRelease.
		if (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease)
			Send();
	}

	
	/// <summary>
	/// Send out the notification message.
	/// </summary>
	
	void Send ()
	{
		if (!enabled || !gameObject.activeSelf) return;
		if (ButtonFrequencyTimer != 0)
            return;
        
        // The cooldown starts before the targets are messaged, so a receiver that triggers this
        // button again during the loop is blocked.
        ButtonFrequencyTimer = ButtonFrequency;
		
		for (int i = 0; i < targets.Length; ++i)
		{
			if (targets[i].target != null && !string.IsNullOrEmpty(targets[i].functionName))
			{
				if (targets[i].includeChildren)
					foreach (Transform t in targets[i].target.GetComponentsInChildren<Transform>())
						t.gameObject.SendMessage(targets[i].functionName, targets[i].param, SendMessageOptions.DontRequireReceiver);
				else
					targets[i].target.SendMessage(targets[i].functionName, targets[i].param, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
