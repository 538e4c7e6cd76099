using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// One row of a leaderboard (the row prefab of TeamLeaderboard and SoloLeaderboard).
/// </summary>
public class LeaderboardRow : MonoBehaviour
{
	public UILabel rank;
	public UILabel player;
	public UILabel score;

	/// <summary>
	/// Replaces the rows under grid with one row per entry of the board's JSON array, best first.
	/// </summary>
	public static void Fill (List<GameObject> rows, GameObject prefab, UIGrid grid, string board)
	{
		// Hidden first: a destroyed row stays under the grid until the end of the frame.
		for(int i = 0; i < rows.Count; i ++)
		{
			rows[i].SetActive(false);
			
			Destroy(rows[i]);
		}
		
		rows.Clear();
		
		foreach(object element in board.listFromJson())
		{
			Dictionary<string, object> entry = Json.decode(element.ToString()) as Dictionary<string, object>;
			
			GameObject row = (GameObject) Instantiate(prefab);
			
			row.transform.parent = grid.transform;
			
			row.transform.localScale = Vector3.one;
			
			LeaderboardRow labels = row.GetComponent<LeaderboardRow>();
			labels.rank.text = entry["rank"].ToString();
			labels.player.text = entry["name"].ToString();
			labels.score.text = entry["score"].ToString();
			
			rows.Add(row);
		}
		
		grid.Reposition();
	}
}
