/*
 * Shows one friend's first name and profile picture in a list row, and turns the row's checkbox
 * toggles into edits of the menu's shared selection. The picture coroutine uses a texture already
 * cached on the friend if there is one; otherwise it shows a default, downloads from the friend's
 * URL and caches the result on the friend. Selection works in one of two modes. Replacing a team
 * member picks one friend and closes the list, while inviting caps the selected count at one for
 * challenges and three otherwise. In challenge mode a confirmed pick opens a Facebook request
 * dialog, and its result URL feeds a saved challenge.
 */
using UnityEngine;
using System.Collections;
using System;
using Prime31;

public class FriendObject : MonoBehaviour 
{
	public FriendListChallenge friendListManager;
	public bool forChallenge;
	public int maxSelectedUsers;
	public UITexture profilePic;
	public Texture2D picrure;
	Menu menu;
	public int index;
	public User currentFriend;
	public UICheckbox checkBox;
	bool loadingPic;

	public UILabel fname;

	void Start()
	{
		// OnSelected returns early while menu is null, so toggles before Start, or with no Menu in
		// the scene, change nothing.
		menu = (Menu) FindObjectOfType (typeof(Menu));
		// Both invite branches of OnSelected compare the shared selectedFriends count against this
		// cap.
		maxSelectedUsers = forChallenge ? 1 : 3;
	}

	public void Initialize(Texture2D pic)
	{
		// The row gets its own material instance before its texture is set, so other rows built
		// from the same widget keep their pictures.
		Shader uniqueShader = profilePic.shader;
		profilePic.material = new Material(uniqueShader);
		profilePic.mainTexture = pic;
		profilePic.transform.localScale = new Vector3 (100, 100, 1);
	}

	public void Initialize()
	{
		// StartCoroutine needs an active, enabled behaviour, and stopping first drops any load
		// still running for a previous friend.
		if (enabled && gameObject.activeInHierarchy)
		{
			StopCoroutine("LoadPic");
			StartCoroutine("LoadPic");
		}
	}

	void OnDisable()
	{
		// Deactivating the row halts a pending download, so a later Initialize must restart it.
		StopCoroutine("LoadPic");
	}

	void OnEnable()
	{
	}

	public IEnumerator LoadPic()
	{
		fname.text = currentFriend.fb_firstName;
		if(currentFriend.profilePic != null)
		{
			Shader uniqueShader = profilePic.shader;
			profilePic.material = new Material(uniqueShader);
			profilePic.mainTexture = currentFriend.profilePic;

			yield return new WaitForEndOfFrame();
		}
		else
		{
			// The download starts here, and the default picture stays visible until it completes.
			WWW pic = new WWW(currentFriend.picUrl);

			Shader uniqueShader = profilePic.shader;
			profilePic.material = new Material(uniqueShader);
			profilePic.mainTexture = FacebookSocial.Manager.defaultProfilePic;

			yield return pic;

			// On failure the default picture stays and nothing is cached, so the next load tries
			// the download again.
			if (pic.error == null)
			{
				profilePic.mainTexture = pic.texture;
				currentFriend.profilePic = pic.texture;
			}
			else
				Debug.Log(pic.error);
		}

		StopCoroutine("LoadPic");
	}

	public void OnSelected(bool selected)
	{
		if (menu == null)
			return;

		// With an empty friend list the toggle is reverted and nothing is recorded.
		if (FacebookSocial.Manager.userFriends.Count == 0)
		{
			checkBox.isChecked = false;
			return;
		}

		Debug.Log ("OnSelected");
		if (menu.isReplaceUser)
		{
			if (selected)
			{
				Debug.Log ("selected");
				if (menu.userReplacement != null)
				{
					Debug.Log ("menu.userReplacement not equal to null");
					// A replacement that already has a non-empty fbid is cleared and this toggle
					// is reverted; the next selection then goes through the null branch below.
					if (menu.userReplacement.fbid != string.Empty)
					{
						checkBox.isChecked = false;
						menu.userReplacement = null;
						return;
					}
					bool alreadyIn = false;
					// A friend who is already on the team being replaced cannot be picked as its
					// replacement.
					for (int t = 0; t < menu.teamBeingReplaced.members.Count; t++)
					{
						if (menu.teamBeingReplaced.members[t].fbid == currentFriend.fbid)
						{
							alreadyIn = true;
							break;
						}
					}

					if (alreadyIn)
					{
						checkBox.isChecked = false;
						return;
					}

					menu.userReplacement = currentFriend;
					
					// This passes the friend's cached picture, which LoadPic fills only after a
					// successful download.
					menu.pendingProfile.ReplaceTexture(currentFriend.profilePic);
					menu.CloseFriendList();
				}
				else
				{
					Debug.Log ("menu.userReplacement equal to null");
					bool alreadyIn = false;
					for (int t = 0; t < menu.teamBeingReplaced.members.Count; t++)
					{
						if (menu.teamBeingReplaced.members[t].fbid == currentFriend.fbid)
						{
							alreadyIn = true;
							break;
						}
					}
					
					if (alreadyIn)
					{
						checkBox.isChecked = false;
						return;
					}

					menu.userReplacement = currentFriend;
					menu.pendingProfile.ReplaceTexture(currentFriend.profilePic);
					menu.CloseFriendList();
				}
			}
			else
			{
				Debug.Log ("deselected");
			}
			return;
		}

		if (selected)
		{
			// At the cap, a friend already in the list is moved to its end, and any new friend is
			// refused with the checkbox reverted. For example, with a cap of 3 and three friends
			// selected, a fourth friend gets the maximum message.
			if (menu.selectedFriends.Count >= maxSelectedUsers)
			{
				bool alreadySelected = false;
				foreach (User cu in menu.selectedFriends)
				{
					if (cu.fbid == currentFriend.fbid)
					{
						alreadySelected = true;
						break;
					}
				}

				if (alreadySelected)
				{
					menu.selectedFriends.Remove (currentFriend);
					menu.selectedFriends.Add (currentFriend);
				}
				else
				{
					checkBox.isChecked = false;
					Game.Manager.OnMessage(string.Empty, "You have selected the maximum number of friends to invite.", TypeofMessage.Close, null);
					return;
				}
			}
			else
			{
				bool alreadySelected = false;
				foreach (User cu in menu.selectedFriends)
				{
					if (cu.fbid == currentFriend.fbid)
					{
						alreadySelected = true;
						break;
					}
				}
				
				if (alreadySelected)
				{
					menu.selectedFriends.Remove (currentFriend);
				}
				
				menu.selectedFriends.Add (currentFriend);

				// The search is cleared only when a friend is newly added, not when an existing
				// entry is re-added.
				if (!alreadySelected)
				{
					menu.ClearSearch();
				}

				// Reaching the cap exactly brings up a prompt. For invites, Ok closes the list;
				// for a challenge, Ok sends the invite and cancel unchecks the row.
				if (menu.selectedFriends.Count == maxSelectedUsers)
				{
					if (!forChallenge)
						Game.Manager.OnMessage(string.Empty, "Tap Ok to continue.", TypeofMessage.OkCancel, menu.CloseFriendList);
					else
						Game.Manager.OnMessage(string.Empty, "Are you sure you want to challenge this user?", TypeofMessage.OkCancel, OnSendInvite, Deselect);
				}
			}

		}
		else
		{
			menu.selectedFriends.Remove(currentFriend);
		}
	}

	public void Deselect()
	{
		checkBox.isChecked = false;
	}

	void OnSendInvite()
	{
		// The handlers are added on each send and removed by both the completion and the failure
		// handler, so each dialog result reaches this row once.
		FacebookManager.dialogCompletedWithUrlEvent += this.OnDialogCompleted;
		FacebookManager.dialogFailedEvent += this.OnDialogFailed;

		FacebookSocial.Manager.SingleRequest("Dragon Tap", FacebookSocial.Manager.currentUser.fb_Name + " has challenged you to Dragon Tap! Experience the dragon boating action at ALNOVIA Marina Regatta on your mobile device.", null, currentFriend.fbid);
	}

	void OnDialogCompleted(string url)
	{
		try
		{
			char[] seps = new char[] {'?', '&'};
			string[] tokens = url.Split(seps, StringSplitOptions.RemoveEmptyEntries);

			seps = new char[] {'='};
			string TO_PARAM = string.Empty;
			for (int i = 0; i < tokens.Length; i++)
			{
				string[] t = tokens[i].Split(seps);
				string val = WWW.UnEscapeURL(t[0]);
				// This is a substring test, so any parameter name containing "to" matches; the
				// first match wins, and with no match nothing is sent.
				if (val.Contains("to"))
				{
					TO_PARAM = WWW.UnEscapeURL(t[1]);
					break;
				}
			}

			// A dialog closed without a recipient undoes the pick, as the confirm's cancel does.
			if (TO_PARAM == string.Empty)
			{
				Deselect();
			}
			else
			{
				Game.Manager.OnLoadingData(true, "Please wait...");

				// The callback unchecks the row, clears the whole shared selection and hides the
				// loading indicator whether the save succeeds or not.
				WebServices.Instance.SaveChallenge(TO_PARAM, ChallengeType.invite, (success) =>
				                                   {
					Deselect();
					menu.selectedFriends.Clear();
					Game.Manager.OnLoadingData(false, string.Empty);
					if (success)
						Transition.manager.TransitionPage("FriendListChallenge", "BackToChallengeMenu");
					else
						Game.Manager.OnMessage(string.Empty, "Unexpected error occured. Please try again.", TypeofMessage.Ok, null);
				});
			}
		}
		catch (Exception error)
		{
			// Any exception from parsing or from starting the save is shown as a message, and the
			// unsubscription below still runs.
			Game.Manager.OnMessage(string.Empty, error.ToString(), TypeofMessage.Close, null);
		}

		FacebookManager.dialogCompletedWithUrlEvent -= this.OnDialogCompleted;
		FacebookManager.dialogFailedEvent -= this.OnDialogFailed;
	}
	
	/// <summary>
	/// A failed dialog is only logged, so the row stays checked and the selection keeps this
	/// friend.
	/// </summary>
	void OnDialogFailed(P31Error error)
	{
		Debug.Log(error);
		FacebookManager.dialogCompletedWithUrlEvent -= this.OnDialogCompleted;
		FacebookManager.dialogFailedEvent -= this.OnDialogFailed;
	}
}
