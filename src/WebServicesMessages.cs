/*
 * Holds one inbox message, copying the constructor's strings into fields and mapping the gametype
 * and messagetype strings to enum values.
 */
using UnityEngine;

/// <summary>
/// This class reperesents individual messages.
/// </summary>
[System.Serializable]
public class WebServicesMessages {

	public string id_message;
	public string id_from;
	public string type;
	public string fname;
	public string lname;
	public string name;
	public string message;
	public string challengeID;
	public GameType gameType;
	public InboxMessageType messageType;
	public string teamID;
	
	public bool wasRead;
	
	/// <summary>
	/// Arguments come in a different order from the fields: sendername fills name, tID fills
	/// teamID, and read fills wasRead.
	/// </summary>
	public WebServicesMessages(string idMsg, string fromId, string mtype, string f_name, string l_name, string sendername, string msg, string tID, bool read, string challenge_id, string gametype, string messagetype)
	{
		this.id_message = idMsg;
		this.id_from = fromId;
		this.type = mtype;
		this.fname = f_name;
		this.lname = l_name;
		this.message = msg;
		teamID = tID;
		name = sendername;
		wasRead = read;
		challengeID = challenge_id;
		// Any value other than "team", including null, becomes a challenge game.
		gameType = (gametype == "team")? GameType.team : GameType.challenge;
		
		// Matches are exact and case-sensitive, so "Invite", null or any other unmatched string
		// falls through to play.
		if(messagetype == "invite")
			this.messageType = InboxMessageType.invite;
		else if(messagetype == "accept")
			this.messageType = InboxMessageType.accept;
		else if(messagetype == "notification")
			this.messageType = InboxMessageType.notification;
		else
			this.messageType = InboxMessageType.play;
	}
}
