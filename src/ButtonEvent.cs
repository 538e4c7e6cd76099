using UnityEngine;

/// <summary>
/// A button that sends FunctionName to target when clicked; Team swaps FunctionName at run time.
/// </summary>
public class ButtonEvent : MonoBehaviour
{
	public GameObject target;
	public string FunctionName;

	void OnClick ()
	{
		target.SendMessage(FunctionName, SendMessageOptions.DontRequireReceiver);
	}
}
