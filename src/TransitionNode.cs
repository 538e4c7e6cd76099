/*
 * Plays a page's UITweener forward or back, turning off its child anchors while it moves. When the
 * tween finishes, the page is recorded as active if it ended at the origin. isTweening ignores
 * further toggles until the tween's finish message calls EvaluateTransition, which also runs any
 * one-shot action passed in.
 */
using UnityEngine;

public class TransitionNode : MonoBehaviour {
	public string node_name = "";
	public bool isTweening = false;
	void Start () {
		node_name = Transition.manager.GetNodeName(gameObject);	
		tween = gameObject.GetComponent<UITweener>();
	}
	private UITweener tween;
	public void ToggleTransition(){
		// Ignored while a tween is running, so a second toggle cannot reverse a transition midway.
		if (isTweening) return;
		isTweening = true;
		UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
		foreach(UIAnchor anchor in anchors){
			anchor.enabled = false;
		}
		tween.duration = 0.3f;
		tween.method = UITweener.Method.EaseInOut;
		tween.eventReceiver = gameObject;
		tween.callWhenFinished = "EvaluateTransition";
		tween.Toggle();
	}
	public GameObject callback_object;
	public string callback = "";
	public System.Action callback_action;
	public void ToggleTransition(System.Action call) {
		if (isTweening) return;
		isTweening = true;
		callback_action = call;
		UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
		foreach(UIAnchor anchor in anchors){
			anchor.enabled = false;
		}
		tween.duration = 0.3f;
		tween.method = UITweener.Method.EaseInOut;
		tween.eventReceiver = gameObject;
		tween.callWhenFinished = "EvaluateTransition";
		tween.Toggle();
	}
	public void EvaluateTransition(){
		// Only a node that ends at its local origin counts as shown, and only then are the anchors
		// re-enabled and the SendMessage callback fired. callback_action runs in either case and
		// is then cleared, so it fires once.
		if (transform.localPosition == Vector3.zero) {
			UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
			foreach(UIAnchor anchor in anchors) anchor.enabled = true;
			Transition.manager.active_node = node_name;
			
			if (callback_object != null) callback_object.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
		}
		isTweening = false;
		if (callback_action != null) callback_action();
		callback_action = null;
	}
}
