/*
 * Drives one inbox row. InitializeInbox fills in the sender, icon and texts, and the row's button
 * tween alternates between OpenInbox and CloseInbox through its finish callback. Opening marks the
 * message read, raises messageDisplay with the texts and, for an unread accept message, rebuilds
 * the team list. Invite actions, PlayGame and DeleteMessage call WebServices with callbacks that
 * update the loading overlay and pop-ups on Game.Manager. The id field indexes both
 * WebServices.Instance.messages and Inbox.manager.inbox_objects, and DeleteMessage keeps it in
 * step across both.
 */
using UnityEngine;

public class InboxObject : MonoBehaviour
{
	private bool inbox_state;
	private string message_content;
	private string content_message;
	public UISprite inbox_status;
	public UILabel sender;
	public UIButtonTweenTimer button_tween;

	/// <summary>
	/// Position of this row in both message lists; DeleteMessage renumbers later rows so the value
	/// stays valid.
	/// </summary>
	public int id;
	public string messageID;
	public string teamID;
	public WebServicesMessages messageReference;
	
	public GameObject delete_button;

	private bool play_lock;
		
	public delegate void MessageDisplay (string message, string m_content);

	public event MessageDisplay messageDisplay;

	public void Start ()
	{
	}
	
	/// <summary>
	/// New messages show icon-new and read ones show icon-read. The delete button stays hidden
	/// until the row is opened.
	/// </summary>
	public void InitializeInbox (string s_name, bool i_state, string message, string m_content)
	{
		delete_button.SetActive(false);
		
		sender.text = s_name;
		inbox_state = i_state;	
		// m_content is the value OpenInbox compares with "accept", and message is the text passed
		// first to messageDisplay.
		message_content = m_content;
		content_message = message;
		
		if(inbox_state)
		{ 
			inbox_status.spriteName = "icon-new";
		}
		
		else
		{
			inbox_status.spriteName = "icon-read";
		}
	}
	
	public void OpenInbox ()
	{
		inbox_status.spriteName = "icon-read";	
		
		// The server update, the counter decrement and the team refresh happen only on the first
		// open of an unread message; later opens skip them.
		if(!WebServices.Instance.messages[id].wasRead)
		{
			WebServices.Instance.ActionOnMessage(messageID, MessageAction.readMessage);
			WebServices.Instance.messageCount --;
			
			// An accept message destroys the current team rows before the user's teams are
			// requested again.
			if(message_content == "accept")
			{			
				if(Team.manager != null)
				{
					for(int i = 0; i < Team.manager.team_objects.Count; i++)
					{	
						Destroy(Team.manager.team_objects[i].gameObject);
					}
				
					Team.manager.team_objects.Clear();
				}
				
				WebServices.Instance.GetUserTeams(FacebookSocial.Manager.currentUser.fbid);
			}
		}
		
		WebServices.Instance.messages[id].wasRead = true;
		
		if(messageDisplay != null)
		{	
			messageDisplay(content_message, message_content);
		}
		
		// The next tween end calls CloseInbox, which sets this back to OpenInbox.
		button_tween.callWhenFinished = "CloseInbox";
		
		// Invites get no delete button; AcceptInvite and DeclineInvite delete those messages.
		if(messageReference.type != "invite")
		{
			delete_button.SetActive(true);
		}
	}
	
	public void CloseInbox ()
	{
		button_tween.callWhenFinished = "OpenInbox";
		
		delete_button.SetActive(false);
	}
	
	public void AcceptInvite ()
	{		
		// Team invites update the server and rebuild the team list without waiting for an answer.
		// Challenge invites wait for AcceptChallenge, and on success delete the row and move to
		// the challenge page.
		if(messageReference.gameType == GameType.team)
		{
			WebServices.Instance.InviteAction(teamID, InviteAction.updateJoin);
		
			Team.manager.OnForceReset();
			
			DeleteMessage();
		}
		
		else
		{			
			Game.Manager.OnLoadingData(true, "Please wait...");
			
			// On failure the loading overlay closes and the error pop-up is shown.
			WebServices.Instance.AcceptChallenge(messageReference.challengeID, delegate (bool success) {
				
				if(success)
				{
					Game.Manager.OnLoadingData(false, string.Empty);
					
					DeleteMessage();
					
					Transition.manager.TransitionPage("Inbox", "ChallengeManager");
			
					ChallengeManager.Manager.GetChallenges();
				}
				
				else
				{
					Game.Manager.OnLoadingData(false, string.Empty);
					
					Game.Manager.OnMessage(string.Empty, "Unexpected error occured. Please try again.", TypeofMessage.Ok, null);
				}
			});
		}
	}
	
	public void PlayGame ()
	{
		// play_lock blocks repeat taps while the server check runs; its answer clears it.
		if(play_lock) return;
		
		play_lock = true;
		
		Game.Manager.OnLoadingData(true, "Please wait...");
		
		// The team id is sent only for team games and the challenge id only for challenges; the
		// other argument is null.
		WebServices.Instance.CanUserPlay (messageReference.gameType, messageReference.gameType == GameType.team ? messageReference.teamID : null, 
			messageReference.gameType == GameType.challenge ? messageReference.challengeID : null, delegate (bool canPlay, int opponentScore, string msg) {
				
			play_lock = false;
			
			Game.Manager.OnLoadingData(false, string.Empty);

			if(canPlay)
			{
				if(messageReference.gameType == GameType.team)
				{
					// A team whose status is played returns here without loading a scene or
					// showing a message.
					bool played = false;
				
					for(int i = 0; i < WebServices.Instance.teams.Count; i++)
					{
						if(WebServices.Instance.teams[i].id_team == teamID)
						{
							Game.Manager.currentTeam = WebServices.Instance.teams[i];
							
							if(Game.Manager.currentTeam.status == TeamStatus.played)
							{
								played = true;
							}
							
							break;
						}
					}
				
					if(played) return;
					
					Game.Manager.mode = Mode.Team;
				}
	
				else
				{	
					// Builds a challenge record from the message, with the opponent score the
					// server returned, and stores it on Game.Manager.
					ChallengeModel challenge = new ChallengeModel(messageReference.challengeID, messageReference.id_from, string.Empty, string.Empty, ChallengeStatus.canPlay, null, messageReference.id_from, opponentScore);
					
					Game.Manager.referenceChallenge = challenge;
					
					Game.Manager.mode = Mode.Challenge;
				}
					
				// Loads scene 2 with a 0.8-second preloader and order 0; for scene 2, LoadScene
				// also resets the leaderboard timers.
				Game.Manager.LoadScene(2, 0.8f, 0);
			}
			
			else
			{	
				Game.Manager.OnMessage(string.Empty, msg, TypeofMessage.Ok, null);
			}
		});
	}
	
	public void DeclineInvite ()
	{
		// Team declines do not wait for the server. Challenge declines delete the row whatever the
		// server answers.
		if(messageReference.gameType == GameType.team)
		{
			WebServices.Instance.InviteAction(teamID, InviteAction.declineJoin);
		
			DeleteMessage();
		}
		
		else
		{			
			Game.Manager.OnLoadingData(true, "Please wait...");
			
			WebServices.Instance.DeclineChallenge(messageReference.challengeID, delegate (bool success) {
				
				Game.Manager.OnLoadingData(false, string.Empty);
				
				DeleteMessage();
			});
		}
	}
	
	//DELETE MESSAGE
	public void DeleteMessage ()
	{
		// Deletes the message on the server, removes the row from inbox_objects (only when id is
		// in range) and from messages, renumbers later rows, then destroys the row and lays out
		// the table again. Example: deleting id 1 of rows 0, 1 and 2 moves the old row 2 to index
		// 1 and sets its id to 1.
		WebServices.Instance.ActionOnMessage(messageID, MessageAction.deleteMessage);
	
		if(id < Inbox.manager.inbox_objects.Count)
		{
			Inbox.manager.inbox_objects.RemoveAt(id);
		}

		WebServices.Instance.messages.RemoveAt(id);		
	
		// The rows after this one move up a place in both lists.
		for(int i = id; i < Inbox.manager.inbox_objects.Count; i++)
			Inbox.manager.inbox_objects[i].id = i;
		
		Destroy (gameObject);
		
		Inbox.manager.table.Reposition();
	}
	
	private void Reposition ()
	{
		Inbox.manager.table.Reposition();
	}
	
	public void CreateTeam ()
	{
		Transition.manager.TransitionPage("CreateTeamPage", "Inbox");
	}
}
