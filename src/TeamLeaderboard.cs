using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The team board; it asks the server at most once per 30 s (Game counts the time while
/// loadLeaderboard is false) and keeps its rows in between.
/// </summary>
public class TeamLeaderboard : MonoBehaviour
{
	public GameObject rowPrefab;
	public UIGrid grid;
	public GameObject YourTeamRank;
	public UILabel yourRank;
	public GameObject createTeamNotify;
	
	List<GameObject> rows = new List<GameObject>();
	
	public IEnumerator InitializeTeamLeaderboard ()
	{
		if(!Game.Manager.loadLeaderboard)
		{
			yield break;
		}
		
		Game.Manager.loadLeaderboard = false;
		
		WebServices.Instance.GetTeamLeaderboard((ok, board, rank) =>
		{
			if(ok)
			{
				LeaderboardRow.Fill(rows, rowPrefab, grid, board);
				
				yourRank.text = string.IsNullOrEmpty(rank) ? "-" : rank;
			}
		});
	}
	
	public void TeamCreateNotify (bool show)
	{
		createTeamNotify.SetActive(show);
	}
}
