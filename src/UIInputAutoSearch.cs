/*
 * A UIInput subclass whose empty Start and Update add no behaviour of their own.
 */
using UnityEngine;

public class UIInputAutoSearch : UIInput
{

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
