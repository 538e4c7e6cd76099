/*
 * Builds the inbox list from WebServices.Instance.messages. Each enable destroys the old rows and
 * instantiates one prefab row per message under a UITable, and the OnUpdateMessage event triggers
 * the same rebuild. Update keeps the menu's unread badge in step with messageCount every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inbox : MonoBehaviour {

	public static Inbox manager=null;
	
	public GameObject prefab;
	public UILabel inbox_label;
	public UITable table;
	public GameObject notification;
	public UIPanel inbox_panel;


	private Menu menu;
	public List<InboxObject> inbox_objects = new List<InboxObject>();
    
	public void OnEnable()
	{
		// Clears rows from any earlier build so they are not duplicated.
		OnDisable();

		int unread_count=0;
		
		if(table!=null)
		{
            // The notification object is shown only when there are no messages.
            if(WebServices.Instance.messages.Count>0)
            {
                notification.SetActive(false);
            }
            else
            {
                notification.SetActive(true);
            }
            
			for(int i=0;i<WebServices.Instance.messages.Count;i++)
			{	
			    if(table!=null)
				{
					
					GameObject g = (GameObject)Instantiate(prefab);
					g.transform.parent= table.transform;
					g.transform.localScale = Vector3.one;
					
					// Snaps the scroll panel's x back to 0 while keeping its y and z.
					Vector3 pos = inbox_panel.transform.localPosition;
					inbox_panel.transform.localPosition = new Vector3(0,pos.y,pos.z);
					table.Reposition();
					
					InboxObject o = g.GetComponent<InboxObject>();
					o.InitializeInbox(WebServices.Instance.messages[i].fname,!WebServices.Instance.messages[i].wasRead,WebServices.Instance.messages[i].message,WebServices.Instance.messages[i].type);
					if(!WebServices.Instance.messages[i].wasRead)
						unread_count++;
					
					// Only invite and play messages carry a team id onto the row.
					if(WebServices.Instance.messages[i].type=="invite")
						o.teamID = WebServices.Instance.messages[i].teamID;
					if(WebServices.Instance.messages[i].type=="play")
						o.teamID = WebServices.Instance.messages[i].teamID;
            			
					o.messageReference = WebServices.Instance.messages[i];
					inbox_objects.Add(o);
					// id is the index into WebServices.Instance.messages. A delete renumbers the
					// rows after it, and the next rebuild reassigns it.
					o.id = i;
					o.messageID = WebServices.Instance.messages[i].id_message;
				}
				
			}
		}
		table.Reposition();
	}
	/// <summary>
	/// Destroys every row built by OnEnable and empties the list. Null entries, such as rows
	/// already destroyed elsewhere, are skipped.
	/// </summary>
	void OnDisable()
	{
		
		for(int i=0;i<inbox_objects.Count;i++)
		{
			if(inbox_objects[i] != null)
			{
				Destroy(inbox_objects[i].gameObject);		
			}
		}
		inbox_objects.Clear();
	}
	// Use this for initialization
	void Awake () {
	    manager = this;
	}
	void Start()
	{
		menu = (Menu)FindObjectOfType(typeof(Menu));
		// menu is found here, before the first Update reads it. The subscription makes server
		// message updates rebuild the list.
		WebServices.Instance.OnUpdateMessage += this.UpdateInbox;
	}

	public void UpdateInbox()
	{
		OnDisable();
		OnEnable();
	}
	// Update is called once per frame
	void Update () {
	    // The badge is hidden when the count is zero or less.
	    if(WebServices.Instance.messageCount>0)
        {
	       menu.inbox_counter.text = string.Empty + WebServices.Instance.messageCount;
	       menu.inbox_counter_parent.SetActive(true);
	    }
	    else
	    {
	       menu.inbox_counter_parent.SetActive(false);
	    }
    }
	
	/// <summary>
	/// Rows are destroyed on leaving and rebuilt on the next enable.
	/// </summary>
	public void BackToMainMenu()
	{
		Transition.manager.TransitionPage("Inbox", "MainMenu");
		OnDisable();
	}
}
