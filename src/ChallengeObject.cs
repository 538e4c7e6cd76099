/*
 * Drives one challenge row in a list. SetupChallengeBox reads the assigned ChallengeModel and
 * shows the controls for its status along with the challenger's name. Accept and decline send the
 * challenge ID to the web service behind a loading overlay, then ask the model's challenge manager
 * to fetch the list again. Viewing the score and playing both store the model on Game.Manager as
 * referenceChallenge so the next page or scene can read it. Playing also sets the mode to
 * Challenge and loads scene 2. referenceModel must be set before any of these calls.
 */
using UnityEngine;
using AnimationOrTween;

public enum ChallengeStatus
{
	pending,
	canPlay,
	alreadyPlayed
}

public class ChallengeObject : MonoBehaviour
{
	public GameObject playButton;
	public GameObject pendingButton;
	public GameObject leftViewScoreButton;
	public GameObject rightViewScoreButton;
	public GameObject viewPlayable;
	public GameObject viewInvitation;
	
	public UILabel challengerLabel;
	public ChallengeModel referenceModel;
	public UITexture avatar;
	
	/// <summary>
	/// Set by the first PlayChallenge call and never cleared in this class, so later calls on the
	/// same row return at once without loading the scene again.
	/// </summary>
	private bool play_lock;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SetupChallengeBox()
	{
		SetupStatus(referenceModel.status);
		challengerLabel.text = referenceModel.userName;
	}
	
	private void AcceptChallenge()
	{
		Game.Manager.OnLoadingData(true, "Please wait...");
		// The callback ignores success: the overlay is hidden and the list is fetched again either
		// way.
		WebServices.Instance.AcceptChallenge(referenceModel.challengeID, delegate(bool success) {
			Game.Manager.OnLoadingData(false, string.Empty);
			
			referenceModel.challengeManager.GetChallenges();
		});
	}
	
	private void DeclineChallenge()
	{
		Game.Manager.OnLoadingData(true, "Please wait...");
		WebServices.Instance.DeclineChallenge(referenceModel.challengeID, delegate(bool success) {
			Game.Manager.OnLoadingData(false, string.Empty);
			
			referenceModel.challengeManager.GetChallenges();
		});
	}
	
	private void ViewScore()
	{
		// This must happen before GetChallengeScore, because that method reads the challenge ID
		// and the opponent's name from referenceChallenge.
		Game.Manager.referenceChallenge = referenceModel;
		Transition.manager.TransitionPage("ChallengeManager", "ViewScore");
		ChallengeScoreView.Manager.GetChallengeScore();
	}
	
	public void PlayChallenge()
	{
		if (play_lock)
			return;
		
		play_lock = true;
		
		Game.Manager.mode = Mode.Challenge;
		Game.Manager.referenceChallenge = referenceModel;
		Game.Manager.LoadScene(2, 0.8f, 0);
	}
	
	private void DeleteChallenge()
	{
	}
	
	/// <summary>
	/// Each case hides the invitation view and shows the playable view, so the cases differ only in
	/// their buttons. canPlay leaves rightViewScoreButton as it was.
	/// </summary>
	private void SetupStatus(ChallengeStatus status)
	{
		switch (status) {
		case ChallengeStatus.canPlay:
			viewInvitation.SetActive(false);
			viewPlayable.SetActive(true);
			
			pendingButton.SetActive(false);
			
			leftViewScoreButton.SetActive(false);
			
			if (!playButton.activeSelf)
				playButton.SetActive(true);
			
			break;
		case ChallengeStatus.alreadyPlayed:
			viewInvitation.SetActive(false);
			viewPlayable.SetActive(true);
			
			playButton.SetActive(false);
			
			pendingButton.SetActive(false);
			leftViewScoreButton.SetActive(true);
			rightViewScoreButton.SetActive(false);
			break;
		case ChallengeStatus.pending:
			viewInvitation.SetActive(false);
			viewPlayable.SetActive(true);
			
			playButton.SetActive(false);
			leftViewScoreButton.SetActive(false);
			rightViewScoreButton.SetActive(false);
			
			if (!pendingButton.activeSelf)
				pendingButton.SetActive(true);
			
			break;
		}
	}
	
	private void OnAcceptChallenge(bool success)
	{
		if (success)
		{
			Game.Manager.OnLoadingData(false, string.Empty);
			SetupStatus(ChallengeStatus.canPlay);
		}
		
		Game.Manager.OnLoadingData(false, string.Empty);
	}
}
