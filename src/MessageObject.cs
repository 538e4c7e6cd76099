/*
 * Shows one inbox message panel while enabled by subscribing to the inbox object's messageDisplay
 * event. The panel appears only when the content key matches message_content, and the label always
 * takes the text.
 */
using UnityEngine;

public class MessageObject : MonoBehaviour {

	public InboxObject inbox_object;
	public string message_content;
	public GameObject message_object;
	public UILabel content_message;
	
	public void OnEnable() {
		inbox_object.messageDisplay += messageDisplay;
	}
	
	public void OnDisable()
	{
		content_message.text = string.Empty;
		message_object.SetActive(false);
		inbox_object.messageDisplay -= messageDisplay;
	}
	
	public void messageDisplay(string message, string m_content)
	{	
		if(m_content == message_content)
		{	
			message_object.SetActive(true);
		}
		else
		{
			message_object.SetActive(false);	
		}
		
		content_message.text = message;
	}
}
