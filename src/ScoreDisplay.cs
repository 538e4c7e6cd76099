using UnityEngine;

/// <summary>
/// One result panel of the run scene; HUD points its score labels at the panel of the current mode.
/// </summary>
public class ScoreDisplay : MonoBehaviour
{
	public UILabel high_score;
	public UILabel best_score;
	public UILabel current_score;
	public GameObject bestScoreParent;
}
