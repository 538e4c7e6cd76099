/*
 * Switches the leaderboard page between team and solo tabs; both need a valid Facebook session. A
 * switch sets the label colours, shows one board and hides the other, swaps the tab sprites and
 * starts that board's initialize coroutine. For the team tab it also uses
 * WebServices.Instance.teams to choose between the create-team notice and the player's team rank.
 * CheckAccess gates the page: with no session both boards are hidden and a warning is shown;
 * otherwise the solo tab opens.
 */
using UnityEngine;

public class Leaderboards : MonoBehaviour
{
	/// <summary>
	/// Static reference, set in Awake to this component.
	/// </summary>
	public static Leaderboards manager = null;
	
	public GameObject team_leaderboard;
	public GameObject solo_leaderboard;
	
	
	public GameObject display_warning;
	
	public Color selected_color;
	public Color unselected_color;

	public UILabel team_lead_label;
	public UILabel solo_lead_label;

	public GameObject team_lead_sprite;
	public GameObject solo_lead_sprite;
	
	public TeamLeaderboard team_lead;
	public SoloLeaderboard solo_lead;

	void Awake ()
	{
		manager = this;	
	}

	public void OnTeamLeaderboard ()
	{
		if(!FacebookSocial.isSessionValid)
		{
			return;
		}

		solo_lead_label.color = unselected_color;
		
		solo_leaderboard.SetActive (false);
		
		team_lead_sprite.SetActive(false);
		
		team_lead_label.color = selected_color;
		
		team_leaderboard.SetActive (true);
		
		solo_lead_sprite.SetActive(true);
		
		StartCoroutine(team_lead.InitializeTeamLeaderboard ());
		
		team_leaderboard.GetComponent<TeamLeaderboard>().TeamCreateNotify(false);
		team_leaderboard.GetComponent<TeamLeaderboard>().YourTeamRank.SetActive(false);
		
		// With no teams, the create-team notice is shown. Otherwise the loop stops at the first
		// team with a non-zero top_score and shows the rank. If every team has a top_score of 0,
		// the notice stays and the rank stays hidden.
		if(WebServices.Instance.teams.Count == 0)
		{
			team_leaderboard.GetComponent<TeamLeaderboard>().TeamCreateNotify(true);
		}
			
		else
		{
			//If team is played but you don't have a rank
			for(int i = 0; i < WebServices.Instance.teams.Count; i ++)
			{
				if(WebServices.Instance.teams[i].top_score == 0)
				{
					team_leaderboard.GetComponent<TeamLeaderboard>().TeamCreateNotify(true);
					team_leaderboard.GetComponent<TeamLeaderboard>().YourTeamRank.SetActive(false);
				}
				
				else
				{
					team_leaderboard.GetComponent<TeamLeaderboard>().TeamCreateNotify(false);
					team_leaderboard.GetComponent<TeamLeaderboard>().YourTeamRank.SetActive(true);
					break;
				}
			}
		}
	}

	public void OnSoloLeaderboard ()
	{
		if(!FacebookSocial.isSessionValid)
		{
			return;
		}
		
		team_lead_label.color = unselected_color;
		
		team_leaderboard.SetActive (false);
		
		solo_lead_sprite.SetActive(false);
		
		solo_lead_label.color = selected_color;
		
		solo_leaderboard.SetActive (true);
		
		team_lead_sprite.SetActive(true);
		
		StartCoroutine(solo_lead.InitializeSoloLeaderboard ());
	}
	
	public void CheckAccess ()
	{	
		if(!FacebookSocial.isSessionValid)
		{
			solo_leaderboard.SetActive (false);
		
			team_leaderboard.SetActive (false);
			
			display_warning.SetActive(true);
			
			return;
		}

		display_warning.SetActive(false);
		
		OnSoloLeaderboard ();
	}
	
	public void BackToMainMenu ()
	{
	}
	
	public void CreateTeam ()
	{
		Transition.manager.TransitionPage("CreateTeamPage", "Leaderboards");
	}
}
