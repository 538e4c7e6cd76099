using UnityEngine;

/// <summary>
/// A team's profile with its members. On a pending team's profile a member slot can be replaced:
/// ReplaceMember opens the friend picker, FriendObject.OnSelected and Menu.CloseFriendList bring
/// the pick back, and ConfirmReplace sends it to the server.
/// </summary>
public class TeamProfile : MonoBehaviour
{
	public UILabel teamName;
	public UILabel topScore;
	public UILabel rank;
	public UILabel[] memberNames;
	public UITexture[] memberPics;
	
	WebServicesTeams team;
	int replaceSlot;
	Menu menu;
	
	void Awake ()
	{
		menu = (Menu) FindObjectOfType(typeof(Menu));
	}
	
	public void InitializeTeamProfile (string name, string topScore, string rank, WebServicesTeams team)
	{
		this.team = team;
		
		teamName.text = name;
		this.topScore.text = topScore;
		this.rank.text = rank;
		
		for(int i = 0; i < memberNames.Length; i ++)
		{
			memberNames[i].gameObject.SetActive(i < team.members.Count);
			memberPics[i].gameObject.SetActive(i < team.members.Count);
			
			if(i < team.members.Count)
			{
				ShowMember(i, team.members[i].fb_Name, team.members[i].profilePic);
			}
		}
	}
	
	void ShowMember (int slot, string name, Texture2D pic)
	{
		memberNames[slot].text = name;
		
		// Each picture gets its own material, as FriendObject does.
		memberPics[slot].material = new Material(memberPics[slot].shader);
		memberPics[slot].mainTexture = pic != null ? pic : FacebookSocial.Manager.defaultProfilePic;
	}
	
	// Sent by a member slot's button with the slot number as its param.
	void ReplaceMember (int slot)
	{
		replaceSlot = slot;
		
		menu.isReplaceUser = true;
		menu.teamBeingReplaced = team;
		menu.userToReplace = team.members[slot];
		menu.userReplacement = null;
		menu.pendingProfile = this;
		
		// CloseFriendList slides TeamPage back in and toggles the profile once, so the list is
		// shown under the picker and the profile comes back with the pick.
		Team.manager.ToggleProfile();
		
		Transition.manager.TransitionPage("TeamPage", "FriendsList");
		
		menu.friendsGrid.repositionNow = true;
		menu.friendsGrid.Reposition();
		menu.StartCoroutine("_OnFriendsList");
	}
	
	public void ReplaceTexture (Texture2D texture)
	{
		ShowMember(replaceSlot, menu.userReplacement.fb_Name, texture);
	}
	
	void ConfirmReplace ()
	{
		// CloseFriendList clears userToReplace when the picker closed without a pick.
		if(!menu.isReplaceUser || menu.userToReplace == null || menu.userReplacement == null)
		{
			return;
		}
		
		Game.Manager.OnLoadingData(true, "Please wait...");
		
		WebServices.Instance.ReplaceTeamMember(team.id_team, menu.userToReplace.fbid, menu.userReplacement.fbid, OnReplaced);
	}
	
	void OnReplaced (bool ok, string msg)
	{
		Game.Manager.OnLoadingData(false, string.Empty);
		
		Game.Manager.OnMessage(string.Empty, msg, TypeofMessage.Close, null);
		
		if(ok)
		{
			// Back to the list, which ForceReset reloads with the new member.
			Team.manager.ToggleProfile();
		}
		else
		{
			ShowMember(replaceSlot, menu.userToReplace.fb_Name, menu.userToReplace.profilePic);
		}
		
		menu.isReplaceUser = false;
		menu.userToReplace = null;
		menu.userReplacement = null;
		
		Team.manager.ForceReset();
	}
}
