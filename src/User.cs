using UnityEngine;

/// <summary>
/// A Facebook account as the game keeps it: the signed-in user or one of their friends. The
/// strings start empty, as the engine's serializer leaves them.
/// </summary>
[System.Serializable]
public class User
{
	public string fbid = string.Empty;
	public string fb_firstName = string.Empty;
	public string fb_lastName = string.Empty;
	public string fb_Name = string.Empty;
	public string fb_gender = string.Empty;
	public string fb_email = string.Empty;
	public string picUrl = string.Empty;
	public Texture2D profilePic;

	public User()
	{
	}
}
