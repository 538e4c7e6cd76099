using UnityEngine;

[System.Serializable]
public class TransitionObjects
{
	/// <summary>
	/// Pairs a name with a transition node; a call while the node is tweening is ignored, and the
	/// callback is then called at once, so the caller's count still ends.
	/// </summary>
	public string object_name;
	public TransitionNode object_transition;
	
	public void ToggleRelations ()
	{
		if(object_transition.isTweening) return;
		
		object_transition.ToggleTransition();
	}
	
	public void ToggleRelations (System.Action callback)
	{
		if(object_transition.isTweening)
		{
			callback();
			return;
		}
		
		object_transition.ToggleTransition(callback);
	}
}
