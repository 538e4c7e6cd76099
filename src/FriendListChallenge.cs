/*
 * Drives a paged friend picker for challenges. GetFriendLists asks the web service which friends
 * were already challenged and removes them from a copy of Manager.userFriends to build
 * availableFriends, then fills the rows. The same FriendObject rows in friends are reused for
 * every page. Row i shows item i + Menu.NumberOfFriends * currentPage of searchResult when it has
 * entries, otherwise of availableFriends, and rows past the end are hidden. OnSearch, NextPage and
 * PreviousPage rebuild the rows from this shared state and restore checkbox ticks from
 * selectedFriends, then reposition the grid.
 */
using UnityEngine;
using System.Collections.Generic;
using static FacebookSocial;
using System;
using JsonExtensions = Prime31.JsonExtensions;

public class FriendListChallenge : MonoBehaviour
{
	public GameObject loadingObject;
	/// <summary>
	/// Shown only while the search input holds text, as polled by Update.
	/// </summary>
	public GameObject theExecutioner;
	public List<User> selectedFriends = new List<User>();
	public UIGrid friendsGrid;
	
	public GameObject friendObject;	
	public List<FriendObject> fObj = new List<FriendObject>();
	public List<FriendObject> friends = new List<FriendObject>();
	public List<User> searchResult = new List<User>();
	
	/// <summary>
	/// Zero-based page index into whichever list is currently displayed.
	/// </summary>
	public int currentPage = 0;
	public UILabel searchLabel;
	
	public UIPanel friendsPanel;
	public UIInput searchInput;
	
	/// <summary>
	/// Raw ids parsed from the service's JSON, matched against User.fbid through ToString.
	/// </summary>
	List<object> invitedFriends = new List<object>();
	List<User> availableFriends = new List<User>();
	
	/// <summary>
	/// When false, it suppresses the "No friends found" popup. OnSearch and CloseFriendList set it
	/// back to true.
	/// </summary>
	private bool allowDisplayNoResult = true;
		
	public bool fromManager = false;
		
	void Start()
	{
		theExecutioner.SetActive(false);
	}
	
	void Update()
	{
		// SetActive is only called when the state actually differs from the text's presence.
		if (searchInput.text.Length > 0)
		{
			if (!theExecutioner.activeSelf)
				theExecutioner.SetActive(true);						
		}
		else
		{
			if (theExecutioner.activeSelf)
				theExecutioner.SetActive(false);					
		}
	}
	private void CloseFriendList()
	{
		ClearSearch();
		CleanUp();
		
		// Returns to ChallengeManager when fromManager was set, otherwise to ChallengeAFriend. The
		// flag is reset so the next opening defaults back to ChallengeAFriend.
		if (!fromManager)
			Transition.manager.TransitionPage("FriendListChallenge", "ChallengeAFriend");
		else {
			fromManager = false;
			Transition.manager.TransitionPage("FriendListChallenge", "ChallengeManager");
		}
		
		if (!allowDisplayNoResult)
			allowDisplayNoResult = true;
	}
		
	/// <summary>
	/// Gets the already challenged friends and stores them in the invitedFriends list.
	/// The availableFriends list is filled with the user's friends that have not been challenged yet.
	/// </summary>
	public void GetFriendLists()
	{
		ClearSearch();
		// A non-empty label keeps the guard in ClearSearch open, so a later ClearSearch call
		// actually clears.
		searchLabel.text = "Search";
		loadingObject.SetActive(true);
		friendsPanel.gameObject.SetActive(false);
		
		WebServices.Instance.GetChallengedFriends((bool success, string challengedFriends) => {
			
			if (success)
			{
				friendsPanel.gameObject.SetActive(true);
				
				invitedFriends = JsonExtensions.listFromJson(challengedFriends);
				// A copy is taken so that removing challenged friends leaves Manager.userFriends
				// untouched.
				List<User> tempfriends = new List<User>(Manager.userFriends);
														
				if (invitedFriends.Count > 0)
				{
					foreach (object id in invitedFriends)
					{
						string friendID = id.ToString();
						
						for (int a = 0; a < tempfriends.Count; a++)
						{
							User fri = tempfriends[a];
							if (fri.fbid == friendID)
								tempfriends.Remove(fri);
						}
					}
				}			
				
				availableFriends = tempfriends;
				if (availableFriends.Count > 0)
				{
					StartCoroutine(_GetFriendsList());
				}
				else {		
					// Comparing against Manager.userFriends tells "everyone already challenged"
					// apart from "no friends at all". Either message returns to ChallengeAFriend
					// when dismissed.
					if (availableFriends.Count == 0 && Manager.userFriends.Count > 0) //All Friends Challenged
					{
						Game.Manager.OnMessage(string.Empty, "You've challenged all of your friends! Come back again later.", TypeofMessage.Ok, () => {
							Transition.manager.TransitionPage("FriendListChallenge", "ChallengeAFriend");
						});		
					}
					
					if (availableFriends.Count == 0 && Manager.userFriends.Count == 0) //No Friends in friend's list
				    {
						Game.Manager.OnMessage(string.Empty, "You have no friends to challenge!", TypeofMessage.Ok, () => {
							Transition.manager.TransitionPage("FriendListChallenge", "ChallengeAFriend");
						});							
					}
				}				
			}
			else {
				// OnFailure leaves the screen once the error message is dismissed.
				Game.Manager.OnMessage("Ooopsie!", "Unexpected error occured. Please try again later.", TypeofMessage.Ok, OnFailure);					
			}
			
			// Runs on both success and failure, so the spinner is hidden and input re-enabled
			// either way.
			loadingObject.SetActive(false);
			searchInput.enabled = true;
		});
	}
	
	private void ClearSearchText()
	{
		// OnSearch resets this flag to true when it finds no results.
		allowDisplayNoResult = false;
		searchInput.text = string.Empty;
		theExecutioner.SetActive(false);
		ClearSearch();
	}
	
	private void OnFailure()
	{
		Transition.manager.TransitionPage("FriendListChallenge", "ChallengeAFriend");
	}
	
	/// <summary>
	/// Hides the rows while Manager.IsLoadingFriends is set and waits one frame at a time until
	/// loading ends. It then fills page currentPage from searchResult or availableFriends.
	/// </summary>
	private System.Collections.IEnumerator _GetFriendsList()
	{	
		//Clear Selection
		selectedFriends.Clear();
		
		if (Manager.IsLoadingFriends)
		{
			for (int i = 0; i < friends.Count; i++)
	        {
	            friends[i].gameObject.SetActive(false);
	        }			
		}
		
		//Loading
		while (Manager.IsLoadingFriends)
		{
			loadingObject.SetActive(true);
			yield return new WaitForEndOfFrame();	
		}
		
		loadingObject.SetActive(false);
		
		if (searchResult.Count > 0)
		{
			for (int i = 0; i < friends.Count; i++)
			{
				if (i + (Menu.NumberOfFriends * currentPage) < searchResult.Count)
				{
					friends[i].gameObject.SetActive(true);				
					friends[i].currentFriend = searchResult[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();
					
					if (selectedFriends.Count == 0)
						friends[i].checkBox.isChecked = false;
	            }
	            else
	            {
					friends[i].currentFriend = null;
	                friends[i].gameObject.SetActive(false);
	            }		
			}
		}
		else {
			for (int i = 0; i < friends.Count; i++)
	        {
	            if (i + (Menu.NumberOfFriends * currentPage) < availableFriends.Count)
	            {
	                friends[i].gameObject.SetActive(true);
					// Records the row's position in availableFriends. The search branch above
					// leaves index unchanged.
					friends[i].index = i + (Menu.NumberOfFriends * currentPage);
					friends[i].currentFriend = availableFriends[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();
					
					if (selectedFriends.Count == 0)
						friends[i].checkBox.isChecked = false;
	            }
	            else
	            {
					friends[i].currentFriend = null;
	                friends[i].gameObject.SetActive(false);
	            }
	        }
		}
		
        friendsGrid.Reposition();
		StopCoroutine("GetFriendsList");
	}
	
	/// <summary>
	/// Blanks and hides every row and unticks its checkbox. The friend lists and selectedFriends
	/// are not touched.
	/// </summary>
	public void CleanUp()
	{
		for (int i = 0; i < friends.Count; i++)
		{
				friends[i].fname.text = string.Empty;			
			friends[i].currentFriend = null;
			friends[i].gameObject.SetActive(false);					
			friends[i].checkBox.isChecked = false;
		}
	}
	
	public void ClearSearch()
	{		
		// An empty label marks the search as already cleared, so repeat calls do nothing until
		// something such as GetFriendLists sets the label again.
		if (searchLabel.text == string.Empty)
			return;
		
		Debug.Log("Clear Search");
		searchInput.text = string.Empty;
		searchInput.label.text = string.Empty;
		searchLabel.text = string.Empty;
		OnSearch(string.Empty);
	}
	
	/// <summary>
	/// This is where most of the character search function is handled
	/// </summary>
	private void OnSearch(string val)
	{
		Debug.Log(val);
		//Look for records containing value in friendlist record
		friendsPanel.transform.localPosition = new Vector3(0F, -37.6F, 0F);
		friendsPanel.clipRange = new Vector4(0, 0, 486.8F, 680.1F);
		
		if (string.IsNullOrEmpty(val))
		{
			searchResult.Clear();
			currentPage = 0;
		}
		else {
			// Updates searchResult in place with a case-insensitive substring match, removing
			// entries that no longer match and appending new matches. For example, the query "an"
			// over Anna and Bob keeps only Anna.
			for (int i = 0; i < availableFriends.Count; i++)
			{
				if (availableFriends[i].fb_Name.ToLower().Contains(val.ToLower()))
		        {
					if (!searchResult.Contains(availableFriends[i]))
		           		searchResult.Add(availableFriends[i]);
				}
				else
				{
					if (searchResult.Contains(availableFriends[i]))
						searchResult.Remove(availableFriends[i]);
				}
			}
			
			// Any new query starts again at page 0.
			currentPage = 0;
		}
		
		if (searchResult.Count > 0)
		{
            for (int i = 0; i < friends.Count; i++)
            {
				if (i + (Menu.NumberOfFriends * currentPage) < searchResult.Count)
		        {
	                friends[i].currentFriend = searchResult[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].gameObject.SetActive(true);
					
					friends[i].Initialize();
					
					if (!selectedFriends.Contains(searchResult[i + (Menu.NumberOfFriends * currentPage)]))
						friends[i].checkBox.isChecked = false;
					else
						friends[i].checkBox.isChecked = true;
		        }
		        else
		        {
					friends[i].currentFriend = null;
		            friends[i].gameObject.SetActive(false);
		        }
            }
		}
		else
		{
			// The popup appears only for a non-empty query with no matches. Either way, the rows
			// then fall back to showing availableFriends.
			if (!string.IsNullOrEmpty(val) && allowDisplayNoResult)
			{
				Game.Manager.OnMessage(string.Empty, "No friends found.", TypeofMessage.Ok, () => {
					return;	
				});
			}

			if (!allowDisplayNoResult)
				allowDisplayNoResult = true;
			
			for (int i = 0; i < friends.Count; i++)
			{
				if (i + (Menu.NumberOfFriends * currentPage) < availableFriends.Count)
				{
					friends[i].gameObject.SetActive(true);
					friends[i].index = i + (Menu.NumberOfFriends * currentPage);
					friends[i].currentFriend = availableFriends[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();
			
					if (selectedFriends.Count == 0)
						friends[i].checkBox.isChecked = false;
					else
					{
						// Ticks are restored through List.Contains, which compares User entries
						// with Equals.
						if (!selectedFriends.Contains(availableFriends[i + (Menu.NumberOfFriends * currentPage)]))
							friends[i].checkBox.isChecked = false;
						else
							friends[i].checkBox.isChecked = true;
					}
				}
				else {
					friends[i].currentFriend = null;
					friends[i].gameObject.SetActive(false);
				}
			}
		}
		friendsGrid.Reposition();
	}
	
	public void NextPage()
	{
		// Paging is ignored while friends are still loading.
		if (Manager.IsLoadingFriends)
			return;
		
		currentPage++;
		
		if (searchResult.Count > 0)
	    {
			// The last page index is (Count - 1) / NumberOfFriends in integer division, so with 10
			// rows and 25 results the pages run 0 to 2. Stepping past the last page puts
			// currentPage back.
			if (currentPage > Mathf.RoundToInt((searchResult.Count - 1) / Menu.NumberOfFriends))
				currentPage--;

	        for (int i = 0; i < friends.Count; i++)
	        {
	            if (i + (Menu.NumberOfFriends * currentPage) < searchResult.Count)
	            {
	                friends[i].gameObject.SetActive(true);		
					friends[i].currentFriend = searchResult[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();
					
					if (!selectedFriends.Contains(searchResult[i + (Menu.NumberOfFriends * currentPage)]))
						friends[i].checkBox.isChecked = false;
					else
						friends[i].checkBox.isChecked = true;
	            }
	            else
	            {
					friends[i].currentFriend = null;
	                friends[i].gameObject.SetActive(false);
	            }
	        }
	    }
	    else
	    {
        	// For an empty availableFriends, (0 - 1) / NumberOfFriends truncates toward zero to 0,
        	// so currentPage stays at 0.
        	if (currentPage > Mathf.RoundToInt((availableFriends.Count - 1) / Menu.NumberOfFriends))
				currentPage--;
			
	        for (int i = 0; i < friends.Count; i++)
	        {
	            if (i + (Menu.NumberOfFriends * currentPage) < availableFriends.Count)
	            {
	                friends[i].gameObject.SetActive(true);	
					friends[i].currentFriend = availableFriends[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();
			
					if (!selectedFriends.Contains(availableFriends[i + (Menu.NumberOfFriends * currentPage)]))
						friends[i].checkBox.isChecked = false;
					else
						friends[i].checkBox.isChecked = true;
	            }
	            else
	            {
					friends[i].currentFriend = null;
	                friends[i].gameObject.SetActive(false);
	            }
	        }
	    }
		
        friendsGrid.Reposition();
	}
	
	public void PreviousPage()
	{
		if (Manager.IsLoadingFriends)
			return;
		
		currentPage--;
		
		// Only a lower bound is needed, because this method only ever decreases the page.
		if (currentPage < 0)
			currentPage = 0;
	        
	    if (searchResult.Count > 0)
	    {
	        for (int i = 0; i < friends.Count; i++)
	        {
	            if (i + (Menu.NumberOfFriends * currentPage) < searchResult.Count)
	            {
	                friends[i].gameObject.SetActive(true);	
					friends[i].currentFriend = searchResult[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();

					if (!selectedFriends.Contains(searchResult[i + (Menu.NumberOfFriends * currentPage)]))
						friends[i].checkBox.isChecked = false;
					else
						friends[i].checkBox.isChecked = true;
	            }
	            else
	            {
					friends[i].currentFriend = null;
	                friends[i].gameObject.SetActive(false);
	            }
	        }
	    }
	    else
	    {
	        for (int i = 0; i < friends.Count; i++)
	        {
	            if (i + (Menu.NumberOfFriends * currentPage) < availableFriends.Count)
	            {
	                friends[i].gameObject.SetActive(true);
					friends[i].currentFriend = availableFriends[i + (Menu.NumberOfFriends * currentPage)];
					friends[i].Initialize();

					if (!selectedFriends.Contains(availableFriends[i + (Menu.NumberOfFriends * currentPage)]))
						friends[i].checkBox.isChecked = false;
					else
						friends[i].checkBox.isChecked = true;
	            }
	            else
	            {
					friends[i].currentFriend = null;
	                friends[i].gameObject.SetActive(false);
	            }
	        }
	    }
		
        friendsGrid.Reposition();	
	}
}
