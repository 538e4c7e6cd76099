/*
 * Loops a hint animation over a list of targets. Each step shows one sprite's color tween, slides
 * a finger from the previous target to the current one, presses and releases it, then advances.
 * The steps chain through tween finish messages: TweenFinger, TweenFingerPress,
 * UnTweenFingerPress, UpdateTutorial, then TweenTarget again. sprite and finger_pos share the same
 * indices, so finger_pos needs at least as many entries as sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	private void Awake () {
		manager = this;
		DontDestroyOnLoad(manager);
	}

	public TweenPosition finger;
	public TweenScale finger_press;
	public List<Vector3> finger_pos = new List<Vector3>();
	public List<TweenColor> sprite = new List<TweenColor>();
	public Transform tweener_obj;

	public int ctr = 0;
	public int prevCtr;
	
	public void InitializeTutorial(){
		ctr = 0;
		// prevCtr starts at the last index so the first slide begins from the final target; with 3
		// sprites it goes from finger_pos[2] to finger_pos[0].
		prevCtr = sprite.Count - 1;
		TweenTarget();
	}
	
	
	public void TweenTarget () {
		// The chain continues only while tweener_obj sits at its origin; once it has moved away,
		// the loop stops after the current step.
		if(tweener_obj.localPosition == Vector3.zero){
			sprite[ctr].Reset();
			sprite[ctr].gameObject.SetActive(true);
			sprite[ctr].Play(true);
			TweenFinger();
		}
	}
	
	public void TweenFinger(){
		finger.duration = 0.7f;
		finger.from = finger_pos[prevCtr];
		finger.to = finger_pos[ctr];
		finger.eventReceiver = gameObject;
		finger.callWhenFinished = "TweenFingerPress";
		finger.Reset();
		finger.Play(true);
	}
	
	public void TweenFingerPress(){
		finger_press.duration = 0.2f;
		finger_press.method = UITweener.Method.EaseOut;
		finger_press.from = new Vector3(1f, 1f, 1f);
		finger_press.to   = new Vector3(0.7f, 0.7f, 1f);
		finger_press.eventReceiver = gameObject;
		finger_press.callWhenFinished = "UnTweenFingerPress";
		finger_press.Play(true);
	}
	
	public void UnTweenFingerPress(){
		finger_press.callWhenFinished = "UpdateTutorial";
		finger_press.Play(false);
	}
	
	public void UpdateTutorial(){
		sprite[ctr].gameObject.SetActive(false);
		finger.callWhenFinished = string.Empty;
		finger_press.callWhenFinished = string.Empty;
		prevCtr = ctr;
		ctr ++;
		// Wraps back to the first target, with the slide again starting from the last one.
		if (ctr >= sprite.Count){
			ctr = 0;
			prevCtr = sprite.Count - 1;
		}
		TweenTarget();
	}
	
	public static Tutorial manager = null;
	
}
