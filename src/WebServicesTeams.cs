using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class contains the properties of the teams a user belongs to.
/// </summary>
[System.Serializable]
public class WebServicesTeams {
	
	public string id_team;
	public string name;
	public int top_score;
	public string date_created;
	/// <summary>
	/// The constructor never sets owner or rank, so callers must fill them after construction.
	/// </summary>
	public User owner;
	public TeamStatus status;
	public string rank;
	/// <summary>
	/// Starts empty and is not filled by the constructor.
	/// </summary>
	public List<User> members = new List<User>();

	public WebServicesTeams(string teamID, string TeamName, int topScore, string dateCreated, TeamStatus t_status)
	{
		this.id_team = teamID;
		this.name = TeamName;
		this.top_score = topScore;
		this.date_created = dateCreated;
		this.status = t_status;
	}
}
