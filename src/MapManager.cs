/*
 * Holds the map camera and a pan reference, and turns the camera off at start.
 */
using UnityEngine;

public class MapManager : MonoBehaviour {
	
	public Camera mapCamera;
	public TBPan pan = null;
		
	void Start() {
		mapCamera.enabled = false;
	}
	
	void Update() {
		
	
	}
	
	public void OnDrag() {	
	
	}
	
	
	public void OnPinch() {
		
	}
}
