/*
 * Handles pinch zoom and double-tap reset for a map shown inside a clipped panel. Awake fixes the
 * default scale and clip range, then records the positions to restore. Each frame, Update reads
 * the touches and turns off the drag components during a two-finger pinch. It then scales the
 * parent around the world point between the fingers through scaleFromPosition. Whenever the scale
 * is at the default, every recorded value is put back. CoroutineUtils provides a wait measured in
 * real time.
 */
using UnityEngine;
using System.Collections;

public static class CoroutineUtils {
    /// <summary>
    /// Counts unscaled real time, so the wait still ends while Time.timeScale is 0. For example, a
    /// time of 2 started at 10.0 yields frames until realtimeSinceStartup reaches 12.0.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time) {
        float start_time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start_time + time) {
            yield return null;
        }
    }
}

public class MapController : MonoBehaviour {
	public float defaultSize = 0.55f;
	public float maxSize = 1.0f;
	public Camera mapCamera;
	
	private bool isMousePressed = false;
	
	private Vector3 originalPosition;
	private Vector3 parentOriginalPosition;
	public UIDragPanelContents dragObject;
	public UIDraggablePanel dragPanel;
	public Transform parentObject;
	public  Transform myTransform;


	public UIPanel panel;
	/// <summary>
	/// Captured in Awake after the fixed clip range is applied; these are the restore targets for a
	/// double tap and for the default scale.
	/// </summary>
	private Vector4 clippingRange;
	private Vector3 panelPosition;
	
	private float scale_factor = 0.05f;
	
	private float MAXSCALE = 2.0f;
	private float MIN_SCALE = 0.6f;
	
	private Vector2 prevDist = new Vector2(0,0);
	private Vector2 curDist = new Vector2(0,0);
	private Vector2 midPoint = new Vector2(0, 0);
	
	/// <summary>
	/// Static, so the last pivot is shared by every MapController instance.
	/// </summary>
	private static Vector3 prevPos = Vector3.zero;

	/// <summary>
	/// Sets the default scale and clip range before capturing positions, so the restore values
	/// always match the zoomed-out layout.
	/// </summary>
	void Awake(){
		defaultSize = 0.55f;
		panel.clipRange = new Vector4(0,0,563.2f, 481.8f);
		parentObject.localScale = new Vector3(defaultSize, defaultSize, parentObject.localScale.z);
		originalPosition = myTransform.localPosition;
		parentOriginalPosition = parentObject.localPosition;
		
		clippingRange = panel.clipRange;
		panelPosition = panel.transform.localPosition;
	}
    
	void OnDrag(Vector2 delta) {
       
    }
	
	
	void Update () {
		
		bool pinched = false;
		
		if(Input.touchCount == 1){
			if(Input.GetTouch(0).phase == TouchPhase.Began){
				// A double tap restores the clip range, positions and default scale together.
				if(Input.GetTouch(0).tapCount == 2){
					panel.clipRange = clippingRange;
					panel.transform.localPosition = panelPosition;
					parentObject.localScale = new Vector3(defaultSize, defaultSize, parentObject.localScale.z);
					myTransform.localPosition = originalPosition;
					parentObject.localPosition = parentOriginalPosition;
				}
			}
			
		}
		
		if(Input.touchCount == 2){
			if(Input.GetTouch(0).phase == TouchPhase.Moved){
				if(Input.GetTouch(1).phase == TouchPhase.Moved){
					dragObject.enabled = false;
					dragPanel.enabled = false;
					midPoint = new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x)/2, 
										   (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y)/2);
					// The world point under the midpoint between the fingers is the zoom pivot.
					midPoint = mapCamera.ScreenToWorldPoint(midPoint);
					curDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
					// Subtracting each touch's deltaPosition gives where the fingers were last
					// frame, so touchDelta is the change in finger spread. For example, a spread
					// of 200 that becomes 210 gives +10, which zooms in.
					prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
				
					float touchDelta = curDist.magnitude - prevDist.magnitude;
					
						// These checks end the frame's Update when both fingers move the same way
						// on either axis, which also skips the restore block at the end. A zero
						// delta passes both the "less or equal" and "greater or equal" tests, so a
						// frame with no movement on one axis also returns.
						if(Input.GetTouch(0).deltaPosition.x >= 0.0f && Input.GetTouch(1).deltaPosition.x >= 0.0f) return;
						if(Input.GetTouch(0).deltaPosition.x <= 0.0f && Input.GetTouch(1).deltaPosition.x <= 0.0f) return;
						if(Input.GetTouch(0).deltaPosition.y <= 0.0f && Input.GetTouch(1).deltaPosition.y <= 0.0f) return;
						if(Input.GetTouch(0).deltaPosition.y >= 0.0f && Input.GetTouch(1).deltaPosition.y >= 0.0f) return;
					
				    // A spread change within one pixel leaves the scale unchanged. Otherwise each
				    // frame steps by scale_factor (0.05), clamped between defaultSize and maxSize,
				    // so 0.55 becomes 0.60.
				    if (touchDelta > 1.0f){
						if(parentObject.localScale.x < maxSize && parentObject.localScale.y < maxSize){
							float temp = Mathf.Clamp(parentObject.localScale.x + scale_factor, defaultSize, maxSize);
							Vector3 scale = new Vector3(temp, 
														temp, 
														parentObject.localScale.z);
							scaleFromPosition(scale, midPoint);
						}
				    }
				    else if (touchDelta < -1.0f){
						if(parentObject.localScale.x > defaultSize && parentObject.localScale.y > defaultSize){
							float temp = Mathf.Clamp(parentObject.localScale.x + scale_factor * -1, defaultSize, maxSize);
							Vector3 scale = new Vector3(temp, 
														temp, 
														parentObject.localScale.z);
							scaleFromPosition(scale, midPoint);
						}
				    }
					
					pinched = true;
				}
			}
		}
		if(!pinched){
			if(Input.touchCount ==2){
				// With two fingers but no pinch, dragging stays on only at the default scale; with
				// one finger or none, dragging is always turned on.
				if(parentObject.localScale.x == defaultSize){
					dragObject.enabled = true;
					dragPanel.enabled = true;
				}
				else{
					dragObject.enabled = false;
					dragPanel.enabled = false;
				}
			}
			else{
				dragObject.enabled = true;
				dragPanel.enabled = true;
			}
		}

		
		
		
		// At the default scale, each frame puts back the recorded clip range and positions,
		// undoing any pivot shift left by zooming.
		if(parentObject.localScale.x == defaultSize){
			panel.clipRange = clippingRange;
			panel.transform.localPosition = panelPosition;
			parentObject.localPosition = parentOriginalPosition;
			myTransform.localPosition = originalPosition;
		}
	}
	
	/// <summary>
	/// Moves the parent onto the pivot and shifts the child the opposite way by that move divided
	/// by the new scale. This keeps the content roughly in place while the scale changes around the
	/// pivot; for example, a move of +0.1 at scale 0.6 shifts the child by about -0.167. The shift
	/// is skipped when the pivot equals the last one stored.
	/// </summary>
	void scaleFromPosition(Vector3 scale, Vector3 fromPos){
		parentObject.localScale = scale;
		if(!fromPos.Equals(prevPos)){
			// This local holds the parent's old position and hides the static field of the same
			// name, which stores only the last pivot.
			Vector3 prevPos = parentObject.position;
			parentObject.position = fromPos;
			Vector3 delta = parentObject.position - prevPos;
			Vector3 tempDelta = new Vector3(delta.x/parentObject.localScale.x * -1, delta.y/parentObject.localScale.y * -1, myTransform.position.z);
			myTransform.localPosition = new Vector3(myTransform.localPosition.x + tempDelta.x, myTransform.localPosition.y + tempDelta.y, tempDelta.z);
		}
		prevPos = fromPos;
	}
}
