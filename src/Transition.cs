/*
 * Starts page transitions by toggling the transition_objects entries named by either argument, and
 * blocks new transitions until every started toggle has called back; Awake exposes the instance
 * through the static manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class Transition : MonoBehaviour {

	
	public static Transition manager = null; 
	public string active_node;
	
	public List<TransitionObjects> transition_objects = new List<TransitionObjects>();

	private bool isProcessing = false;
	public int ctr = 0;
	
	
	void Awake () {
		manager = this;
	}
	
	public void TransitionPage(string name1, string name2)
	{
		if(isProcessing)
			return;
		
		isProcessing = true;
		ctr = 0;
		
		for(int i = 0; i < transition_objects.Count; i++){
			if(transition_objects[i].object_name == name1 || 
			   transition_objects[i].object_name == name2)
			{
				// Counted before the call, so with two matching entries ctr reaches 2 and the lock
				// holds until both callbacks arrive.
				ctr++;
				transition_objects[i].ToggleRelations(CallbackCounter);
			}
		}
	}
	
	public void CallbackCounter()
	{
		ctr--;
		if(ctr == 0)
		{
			isProcessing = false;
		}	
	}
	
	public string GetNodeName(GameObject go)
	{
		for(int i = 0; i < transition_objects.Count; i++){
			if(go == transition_objects[i].object_transition.gameObject){
				return transition_objects[i].object_name;
			}
		}
		return string.Empty;
	}
}
