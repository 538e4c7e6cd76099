using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The solo board; it asks the server at most once per 30 s (Game counts the time while
/// loadSoloLeaderboard is false) and keeps its rows in between.
/// </summary>
public class SoloLeaderboard : MonoBehaviour
{
	public GameObject rowPrefab;
	public UIGrid grid;
	public UILabel yourRank;
	
	List<GameObject> rows = new List<GameObject>();
	
	public IEnumerator InitializeSoloLeaderboard ()
	{
		if(!Game.Manager.loadSoloLeaderboard)
		{
			yield break;
		}
		
		Game.Manager.loadSoloLeaderboard = false;
		
		WebServices.Instance.GetSoloLeaderboard((ok, board, rank) =>
		{
			if(ok)
			{
				LeaderboardRow.Fill(rows, rowPrefab, grid, board);
				
				yourRank.text = string.IsNullOrEmpty(rank) ? "-" : rank;
			}
		});
	}
}
