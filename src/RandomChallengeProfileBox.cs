using UnityEngine;

/// <summary>
/// View references for one player's card; crossLabel is shown when no opponent was found.
/// </summary>
public class RandomChallengeProfileBox : MonoBehaviour
{
	public Texture2D defaultAvatar;
	
	public UITexture avatarImage;
	public UILabel userNameLabel;
	public UILabel totalScoreLabel;
	
	public UILabel crossLabel;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
