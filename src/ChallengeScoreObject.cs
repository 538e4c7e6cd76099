/*
 * Round and score labels for one row, filled by ChallengeScoreView.
 */
using UnityEngine;

public class ChallengeScoreObject : MonoBehaviour {

	public UILabel roundLabel;
	public UILabel scoreLabel;
}
