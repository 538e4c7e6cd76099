using UnityEngine;

/// <summary>
/// One row of My Teams; a click opens the team's profile.
/// </summary>
public class TeamObject : MonoBehaviour
{
	public UILabel teamName;
	public UILabel teamStatus;
	
	WebServicesTeams team;
	
	public void InitializeTeamObject (string name, TeamStatus status, WebServicesTeams team)
	{
		this.team = team;
		
		// Named after the team so a row can be told apart from the others (team names are unique).
		gameObject.name = name;
		
		teamName.text = name;
		teamStatus.text = status.ToString();
	}
	
	void OnClick ()
	{
		Team.manager.SetTeamProfileValues(team);
	}
}
