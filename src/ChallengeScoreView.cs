/*
 * Shows the per-round and total scores of the player and the opponent for the challenge in
 * Game.Manager.referenceChallenge. GetChallengeScore runs when called directly, or from OnEnable
 * if loadChallengeScoresOnEnable is set. It first blanks and hides every prebuilt row, then
 * requests both score lists from the web service. OnReceiveChallengeScore parses each JSON list,
 * fills one prebuilt row per entry in order, and adds the entries up into the totals. If both
 * lists are empty, it shows a message whose button leads back to the challenge list.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class ChallengeScoreView : MonoBehaviour
{
	public UILabel challengerLabel;
	
	public ChallengeScoreObject totalScoreUser;
	public ChallengeScoreObject totalScoreOpponent;
	
	public UIGrid userScoreTable;
	public UIPanel userScorePanel;
	
	public UIGrid challengerScoreTable;
	public UIPanel challengerScorePanel;
	
	/// <summary>
	/// Rows are used by position: entry i shows round i+1, so each list needs at least as many rows
	/// as the server returns scores.
	/// </summary>
	public List<ChallengeScoreObject> myScores = new List<ChallengeScoreObject>();
	public List<ChallengeScoreObject> opponentScores = new List<ChallengeScoreObject>();
	
	public ChallengeScoreObject scoreObjectPrefab;
	
	public bool loadChallengeScoresOnEnable;
	
	/// <summary>
	/// Running totals for the player and the opponent, reset to zero on each response before
	/// summing.
	/// </summary>
	int userScoreValue, userScoreOpponent;
	
	void Start()
	{
		instance = this;
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	void OnEnable()
	{
		if (!loadChallengeScoresOnEnable)
			return;
		
		GetChallengeScore();
	}
	
	private void BackToChallenges()
	{
		Transition.manager.TransitionPage("ViewScore", "ChallengeManager");
	}
	
	private static ChallengeScoreView instance;
	public static ChallengeScoreView Manager
	{ 
		get
		{
			// Falls back to a scene search when Start has not yet stored the instance, for example
			// when another object calls Manager first.
			if (instance == null)
				instance = (ChallengeScoreView) FindObjectOfType(typeof (ChallengeScoreView));
			return instance;
		}
	}
	
	public void GetChallengeScore()
	{
		CleanUp();
		
		Game.Manager.OnLoadingData(true, "Loading Scores...");
		
		WebServices.Instance.GetChallengeScores(Game.Manager.referenceChallenge.challengeID, OnReceiveChallengeScore);
		
		challengerLabel.text = Game.Manager.referenceChallenge.userName;
	}
	
	private void CleanUp()
	{
		foreach (ChallengeScoreObject s in myScores)
		{
			s.scoreLabel.text = string.Empty;
			s.roundLabel.text = string.Empty;
			s.gameObject.SetActive(false);
		}
		// Reposition lays out the grid again now that its rows are hidden.
		userScoreTable.Reposition();
		
		totalScoreUser.scoreLabel.text = string.Empty;
		totalScoreUser.roundLabel.text = string.Empty;
		
		foreach (ChallengeScoreObject s in opponentScores)
		{
			s.scoreLabel.text = string.Empty;
			s.roundLabel.text = string.Empty;
			s.gameObject.SetActive(false);
		}
		challengerScoreTable.Reposition();
		
		totalScoreOpponent.scoreLabel.text = string.Empty;
		totalScoreOpponent.roundLabel.text = string.Empty;
	}
	
	private void OnReceiveChallengeScore(string myscores, string opponentscores)
	{
		List<object> st_myscores = JsonExtensions.listFromJson(myscores);
		List<object> st_opponentscores = JsonExtensions.listFromJson(opponentscores);
		
		userScoreValue = 0;
		userScoreOpponent = 0;
		
		if (st_myscores.Count > 0)
		{
			for (int ctr = 0; ctr < st_myscores.Count; ctr++)
			{
				if (userScoreTable != null)
				{
					ChallengeScoreObject obj = myScores[ctr];
					obj.gameObject.SetActive(true);
					// Example: scores [120, 80] give the rows "ROUND 1 / 120 PTS" and "ROUND 2 /
					// 80 PTS", and a total of 200 PTS.
					obj.roundLabel.text = "ROUND " + (ctr+1);
					obj.scoreLabel.text = st_myscores[ctr].ToString() + " PTS";
					userScoreValue += System.Convert.ToInt32(st_myscores[ctr]);
				}
			}
			totalScoreUser.scoreLabel.text = userScoreValue.ToString() + " PTS";
			totalScoreUser.roundLabel.text = "Total score"; 
		}
		
		if (st_opponentscores.Count > 0)
		{
			for (int ctr = 0; ctr < st_opponentscores.Count; ctr++)
			{
				if (challengerScoreTable != null)
				{
					ChallengeScoreObject obj = opponentScores[ctr];
					obj.gameObject.SetActive(true);
					obj.roundLabel.text = "ROUND " + (ctr+1);
					obj.scoreLabel.text = st_opponentscores[ctr].ToString() + " PTS";
					userScoreOpponent += System.Convert.ToInt32(st_opponentscores[ctr]);
				}
			}
			totalScoreOpponent.scoreLabel.text = userScoreOpponent.ToString() + " PTS";
			totalScoreOpponent.roundLabel.text = "Total score"; 
		}
				
		// An empty list keeps the blank total that CleanUp left; only when both lists are empty is
		// the message shown.
		if (st_myscores.Count == 0 && st_opponentscores.Count == 0)
		{
			Game.Manager.OnMessage(string.Empty, "You haven't played any games yet!", TypeofMessage.Ok, BackToChallenges);
		}
		
		Game.Manager.OnLoadingData(false, string.Empty);
	}
	
	
} // class
