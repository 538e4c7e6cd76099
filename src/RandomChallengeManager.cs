/*
 * Finds a random opponent and sends them a challenge. GetRandomPlayer asks the web service for a
 * player, stores that player's ID and top score, and fills both profile boxes, loading avatars
 * through the SetupProfileBox coroutine. If no player is found, it clears the opponent box and
 * shows a message that leads to the friend-challenge page. ChallengePlayer sends the stored
 * opponent ID as a random challenge, so a successful GetRandomPlayer must come first. After the
 * send, it resets both boxes and changes page whatever the result. fromManager picks the page that
 * the back action returns to.
 */
using UnityEngine;
using System.Collections;
using AnimationOrTween;

public class RandomChallengeManager : MonoBehaviour
{
	public RandomChallengeProfileBox userBox;
	public RandomChallengeProfileBox opponentBox;
	
	private string opponentUserID;
	private string topScore;
	
	public bool fromManager;
	
	// Use this for initialization
	void Start ()
	{
		userBox.totalScoreLabel.text = string.Empty;
		
		opponentBox.userNameLabel.text = string.Empty;
		opponentBox.totalScoreLabel.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void GetRandomPlayer()
	{
		opponentBox.crossLabel.gameObject.SetActive(false);
		
		Game.Manager.OnLoadingData(true, "Generating random player...");
		
		// The loading overlay is hidden at the end of this callback in both the success and
		// failure branches.
		WebServices.Instance.GetRandomPlayer(delegate (bool success, string userName, string randomUserID, string userTopScore) {
			
			if (success)
			{
				opponentBox.crossLabel.gameObject.SetActive(false);
				
				opponentUserID = randomUserID;
				topScore = userTopScore;
				
				opponentBox.totalScoreLabel.text = "HIGHEST SCORE - " + topScore;
				opponentBox.userNameLabel.text = userName;
				
				StartCoroutine(SetupProfileBox(opponentUserID, opponentBox));
				
				// The user's own picture is reused when it is already loaded; otherwise it is
				// downloaded by Facebook ID.
				if (FacebookSocial.Manager.currentUser.profilePic != null)
					userBox.avatarImage.mainTexture = FacebookSocial.Manager.currentUser.profilePic;
				else {
					StartCoroutine(SetupProfileBox(FacebookSocial.Manager.currentUser.fbid, userBox));	
				}
			}
			else
			{
				topScore = string.Empty;
				opponentUserID = string.Empty;
				
				opponentBox.totalScoreLabel.text = string.Empty;
				opponentBox.userNameLabel.text = string.Empty;
				
				opponentBox.crossLabel.gameObject.SetActive(true);
				
				Game.Manager.OnMessage(string.Empty, "There are no players to challenge at this time! Please try again later.", TypeofMessage.Ok, delegate() {
					Transition.manager.TransitionPage("ChallengeRandom", "ChallengeAFriend");
				});
			}
			
			Game.Manager.OnLoadingData(false, string.Empty);
		});
	}
	
	/// <summary>
	/// Downloads the Facebook profile picture for the given ID. When the download ends, it sets the
	/// picture on the box only if a texture came back; otherwise the box keeps its current image.
	/// </summary>
	IEnumerator SetupProfileBox(string userID, RandomChallengeProfileBox profileBox)
	{
		WWW www = new WWW("http://graph.facebook.com/" + userID + "/picture");
		yield return www;
		
		if (www.texture)
		{
			profileBox.avatarImage.mainTexture = www.texture;
		}
	}
	
	private void CleanUp()
	{
		// SetupProfileBox is started from the enumerator, which only StopAllCoroutines stops; it is
		// this component's only coroutine.
		StopAllCoroutines();
		
		userBox.totalScoreLabel.text = string.Empty;
		userBox.avatarImage.mainTexture = FacebookSocial.Manager.defaultProfilePic;
		
		opponentBox.userNameLabel.text = string.Empty;
		opponentBox.totalScoreLabel.text = string.Empty;
		opponentBox.avatarImage.mainTexture = FacebookSocial.Manager.defaultProfilePic;
		
		opponentUserID = string.Empty;
		topScore = string.Empty;
	}
	
	private void ChallengePlayer()
	{
		Game.Manager.OnLoadingData(true, "Sending challenge request...");
		
		WebServices.Instance.SaveChallenge(opponentUserID, ChallengeType.random, delegate(bool success) {
			
			// CleanUp runs before the page change in both outcomes, so the stored opponent ID and
			// top score are empty afterwards.
			CleanUp();
			
			if (success)
			{
				Transition.manager.TransitionPage("ChallengeRandom", "BackToChallengeMenu");
			}
			else {
				Transition.manager.TransitionPage("ChallengeRandom", "ChallengeAFriend");
			}
			
			Game.Manager.OnLoadingData(false, string.Empty);
		
		});
	}
	
	private void BackToMainMenu()
	{
		if (!fromManager)
		{
			Transition.manager.TransitionPage("ChallengeRandom", "ChallengeAFriend");
		} else 
		{
			Transition.manager.TransitionPage("ChallengeRandom", "ChallengeManager");
		}
	}
}
