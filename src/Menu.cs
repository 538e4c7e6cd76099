/*
 * Drives the main menu: page changes through Transition, solo and challenge entry, Facebook login,
 * and team creation. A Facebook login saves the user to the server and syncs the best score. When
 * the menu state is PlayTeam, it then opens the team page. Team creation runs from a pooled, paged
 * friend picker, which OnSearch filters, into selectedFriends. The team name is checked through
 * WebServices, a Facebook request goes to exactly three friends, and the team is created from the
 * IDs returned in the dialog's URL. The picker methods share the page, search-result and selection
 * lists and redraw the same slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Prime31;
using Debug = UnityEngine.Debug;
// This object is meant for all menu functions
// menu states in the Game class
public class Menu : MonoBehaviour {

	/// <summary>
	/// Page size of the friend pickers (this one and FriendListChallenge); page p shows list entries
	/// p*20 to p*20+19, so page 2 starts at entry 40.
	/// </summary>
	public const int NumberOfFriends = 20;

	// objects
	public ChallengeManager challengeManager;
	public RandomChallengeManager randomChallengeManager;
	public FriendListChallenge friendListChallenge;
	public GameObject theExecutioner;
	public MapManager mapManager;
	public ScannerManager scannerManager;
	// pages
	public GameObject mainMenu, facebookConnect, teamPage, createTeamPage, myTeamPage, howToWinPage, newTeamPage, teamProfile, friendsList;
	 
	// scroll bar list of friends
	public UIGrid friendsGrid;
	public GameObject friendObject;
	public List<FriendObject> fObj = new List<FriendObject>();
	/// <summary>
	/// Fixed pool of picker slots reused on every page. Slot i shows entry i +
	/// NumberOfFriends*currentPage of searchResult, or of the full friend list when searchResult is
	/// empty, and is hidden past the end.
	/// </summary>
	public List<FriendObject> friends = new List<FriendObject>();
	public UILabel teamNameNotice;
	public UISprite okBtn;
	public BoxCollider okCollider;

	// object picture for team members
	public List<UITexture> friendsPics;
	
	public GameObject selectFriendsLabel, tutorialPage;
	
	/// <summary>
	/// Chooses where CloseFriendList returns: true goes back to the team page for a member swap,
	/// false goes to the create-team page. CreateTeam sets it to false.
	/// </summary>
	public bool isReplaceUser = false;
	public int userIDToReplace = 0;
	public int userIdReplacement;
	public WebServicesTeams teamBeingReplaced;
	public TeamProfile pendingProfile;

	public UILabel inbox_counter;
	public GameObject inbox_counter_parent;

	public UILabel searchLabel, teamNameInput;
	public UIInput inputField;
	
	// use to prevent multiple solo plays in the main menu
	private bool solo_play_lock = false;

	// friends search
	public UIPanel friendsPanel;
	public UIInput searchInput;
	private string teamName;
	public Color noticeColor;
	public GameObject loadingObject;
	public User userToReplace, userReplacement;
	public int currentPage;
	/// <summary>
	/// One-shot switch: ClearSearchText sets it false so the next empty-result OnSearch skips the
	/// "No friends found." message, and OnSearch then sets it back to true.
	/// </summary>
	private bool allowDisplayNoResult = true;
	/// <summary>
	/// When non-empty, the picker pages through these matches instead of the full friend list.
	/// </summary>
	public List<User> searchResult = new List<User>();
	/// <summary>
	/// Friends picked in the picker. CreateTeamNow needs exactly three, and the create page shows
	/// their pictures only when at least three are chosen.
	/// </summary>
	public List<User> selectedFriends = new List<User>();
	
	void Start() {
		theExecutioner.SetActive(false);
		// The transition only runs when NextScene is above zero. NextScene is then set to 1
		// whatever its value was.
		if (Game.Manager.NextScene > 0) {
			StartCoroutine(Game.Manager.SetTransition(0));
		}
		
		Game.Manager.NextScene = 1;
		teamNameNotice.text = string.Empty;
		StartCoroutine(CheckIfChallenge());
	}

	/// <summary>
	/// Subscribed in OnEnable and removed in OnDisable, so a menu disabled and enabled again still
	/// reaches OnFacebookLogin.
	/// </summary>
	private void OnEnable()
	{
		FacebookSocial.OnLoggedIn += OnFacebookLogin;
		teamNameNotice.text = string.Empty;
	}
	private void OnDisable()
	{
		FacebookSocial.OnLoggedIn -= OnFacebookLogin;
	}
	/// <summary>
	/// Shows a loading message for one second. Then, only in Challenge mode, it fetches challenges
	/// and moves from the main menu to the challenge manager page.
	/// </summary>
	System.Collections.IEnumerator CheckIfChallenge()
	{
		Game.Manager.OnLoadingData(true, "Please wait...");
		yield return new WaitForSeconds(1f);
		Game.Manager.OnLoadingData(false, string.Empty);
		
		if (Game.Manager.mode == Mode.Challenge) 
		{
			challengeManager.GetChallenges();
			Transition.manager.TransitionPage("MainMenu", "ChallengeManager");
		}
	}
	public void Update()
	{
		// Polled every frame: theExecutioner is active exactly while the search input holds text.
		if (searchInput.text.Length > 0) {
			if (!theExecutioner.activeSelf) theExecutioner.SetActive(true);
		}
		else {
			if (theExecutioner.activeSelf) theExecutioner.SetActive(false);
		}
		
		// exit out of the app
		if (Input.GetKey(KeyCode.Escape) && Game.Manager.menu == MenuState.MainMenu) 
			Application.Quit();
	}

	// facebook connect method
	void FacebookConnect() 
	{
		Game.Manager.OnTerms();
	}

	// solo play method
	
	void EnterSolo() 
	{
		// Nothing in this class clears the lock, so only the first EnterSolo call on this Menu
		// loads the scene.
		if (solo_play_lock) return;
		
		solo_play_lock = true;
		
		Game.Manager.mode = Mode.Solo;
		Game.Manager.LoadScene(2, 0.8f, 0);
	}

	//Challenge Menu
	void BackFromChallengeToMainMenu()
	{
		Transition.manager.TransitionPage("ChallengeAFriend","MainMenu");
	}

	void ChallengeFriends() 
	{
		Transition.manager.TransitionPage("MainMenu","ChallengeAFriend");
	}
	
	void OnChallengeRandom()
	{
		Transition.manager.TransitionPage("ChallengeAFriend", "ChallengeRandom");
		randomChallengeManager.GetRandomPlayer();
	}
	
	void OnChallengeFacebookFriends()
	{
		Transition.manager.TransitionPage("ChallengeAFriend", "FriendListChallenge");
		friendListChallenge.GetFriendLists();
	}
	
	void OnChallengeFriendsFromManager()
	{
		// Flags the picker before it loads, and the transition starts from ChallengeManager
		// instead of ChallengeAFriend.
		friendListChallenge.fromManager = true;
		Transition.manager.TransitionPage("ChallengeManager", "FriendListChallenge");
		friendListChallenge.GetFriendLists();
	}
	
	void OnRandomChallengeFromManager()
	{
		randomChallengeManager.fromManager = true;
		Transition.manager.TransitionPage("ChallengeManager", "ChallengeRandom");
		randomChallengeManager.GetRandomPlayer();
	}
	
	
	void OnViewMyChallenges()
	{
		challengeManager.GetChallenges();
		Transition.manager.TransitionPage("ChallengeAFriend","ChallengeManager");
	}
	
	void BackToChallengeMenu()
	{
		Transition.manager.TransitionPage("BackToChallengeMenu","ChallengeAFriend");
	}
	
	void ClearSearchText()
	{
		// Cleared first so the next empty-result OnSearch stays silent instead of reporting no
		// friends.
		allowDisplayNoResult = false;
		searchInput.text = string.Empty;
		theExecutioner.SetActive(false);
	}
	
	public void OnFacebookConnect()
	{
		Transition.manager.TransitionPage("Leaderboards", "FacebookConnect");
		Game.Manager.menu = MenuState.PlayTeam;
	}
	
	public void PlayTeam()
	{
		// Team play needs the network and a Facebook user. Offline, it shows an error and stops.
		// Without a valid session or fbid, the user goes to FacebookConnect, and after login
		// ClosefacebookConnect continues to the team page because menu is already PlayTeam.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Game.Manager.OnMessage("Connection Error", "Internet Connection is needed for Team Play mode", TypeofMessage.Close, null);
			return;
		}
		
		Game.Manager.menu = MenuState.PlayTeam;

		if(!FacebookSocial.isSessionValid || FacebookSocial.Manager.currentUser.fbid == string.Empty)
		{
			Transition.manager.TransitionPage("MainMenu", "FacebookConnect");
		}
		else
		{
			// isCreateTeam is a one-shot request: it is cleared as it is used, so only the next
			// PlayTeam opens CreateTeamPage directly.
			if(Game.Manager.isCreateTeam)
			{
				Game.Manager.isCreateTeam = false;
				Transition.manager.TransitionPage("MainMenu", "CreateTeamPage");
			}
			else
			{
				Transition.manager.TransitionPage("MainMenu", "PlayTeamPage");
			}
		}
	}
	
	/// <summary>
	/// Subscribed to FacebookSocial.OnLoggedIn. Forwards the Facebook profile fields to the server,
	/// and ClosefacebookConnect runs with the save result.
	/// </summary>
	void OnFacebookLogin(User fbUser)
	{
		// send user info to server
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("id_user", fbUser.fbid);
		data.Add("fname", fbUser.fb_firstName);
		data.Add("lname", fbUser.fb_lastName);
		data.Add("gender", fbUser.fb_gender);
		data.Add("email", fbUser.fb_email);
		
		Debug.Log("Called OnFacebookLogin");
		WebServices.Instance.SaveUserInformation(data, ClosefacebookConnect);	
	}
	
	/// <summary>
	/// Runs after the user record is saved. The score sync is requested whether or not the save
	/// succeeded. The page change and team fetch only happen on success, and a failure shows the
	/// server message.
	/// </summary>
	public void ClosefacebookConnect(bool success, string msg)
	{
		Debug.Log("Called ClosefacebookConnect");
		// get the Highest Score
		
		WebServices.Instance.GetScore((scoreHighest, myhighest, rank) =>
		{
			
			// Syncs the best score both ways. The local value is clamped to 0..1280 and stored
			// back. If it beats the server value (empty counts as 0), it is posted as a solo
			// score; otherwise a non-empty server value replaces the local one. Example: local 900
			// and server "700" posts 900; local 500 and server "700" stores 700.
			int bestScore = PlayerPrefs.GetInt("HighestScore", 0);
			bestScore = Mathf.Clamp(bestScore, 0, 1280);
			PlayerPrefs.SetInt("HighestScore", bestScore);
			
			if (bestScore > int.Parse(string.IsNullOrEmpty(myhighest) ? "0" : myhighest)) 
			{
				WebServices.Instance.PostScore(bestScore, "solo", "0", null);
			}
			else if (!string.IsNullOrEmpty(myhighest))
			{
				PlayerPrefs.SetInt("HighestScore", int.Parse(myhighest));
			}
			
		});
		if (success) {
			Debug.Log("success save info:" + success);
			// Menu is PlayTeam when login was started from PlayTeam or OnFacebookConnect, so only
			// then does login continue to the team page.
			if (Game.Manager.menu == MenuState.PlayTeam) {
				Debug.Log("Calling OnTeamPage");
				OnTeamPage();
			}
			
			Debug.Log("Close FacebookConnect");
			Game.Manager.OnLoadingData(false, string.Empty);
			WebServices.Instance.GetUserTeams(FacebookSocial.Manager.currentUser.fbid, null);
		} else {
			Debug.Log("success save info:" + success);
			Game.Manager.OnMessage(string.Empty, msg, TypeofMessage.Close, null);
			Game.Manager.OnLoadingData(false, string.Empty);
		}
		
		
	}
	
	void OnTeamPage() 
	{
		// Resets the selection and team name so each visit starts a fresh team. Both branches
		// below open PlayTeamPage from whatever page is active.
		selectedFriends.Clear();
		teamNameInput.text = string.Empty;
		teamNameNotice.text = string.Empty;
		teamName = string.Empty;
		
		// use is already connected
		if (facebookConnect.activeSelf) {
			Transition.manager.TransitionPage(Transition.manager.active_node, "PlayTeamPage");
		}
		// user is not connected yet
		else {
			Transition.manager.TransitionPage(Transition.manager.active_node, "PlayTeamPage");
		}
	}
	
	void OnHome()
	{
		Game.Manager.menu = MenuState.MainMenu;
		
		Transition.manager.TransitionPage(Transition.manager.active_node, "MainMenu");
		// OnMap enables this camera, so going home turns it off again.
		mapManager.mapCamera.enabled = false;
	}
	
	void CreateTeam()
	{
		isReplaceUser = false;
		Transition.manager.TransitionPage("PlayTeamPage", "CreateTeamPage");
		// With fewer than three picks, the first three pictures are hidden. Otherwise each picture
		// gets a new material from its own shader and the profile picture of the friend at the
		// same position, so there must be at least as many picks as pictures.
		if(selectedFriends.Count < 3)
		{
			friendsPics[0].enabled = false;
			friendsPics[1].enabled = false;
			friendsPics[2].enabled = false;
		}
		else
		{
			
			for(int index = 0; index < friendsPics.Count; index++)
			{
				friendsPics[index].enabled = true;
				var shader = friendsPics[index].shader;
				friendsPics[index].material = new Material(shader);
				friendsPics[index].mainTexture = selectedFriends[index].profilePic;
			}
		}
	}
	
	// used for friends list search
	public void ClearSearch()
	{
		// An empty label means there is nothing to clear. Otherwise the input and label are reset,
		// and OnSearch("") empties searchResult and shows page 0 of the full list.
		if (searchLabel.text == string.Empty) return;
		
		Debug.Log("Clear Search");
		
		searchInput.text = string.Empty;
		searchInput.label.text = string.Empty;
		searchLabel.text = "Search";
		OnSearch(string.Empty);
	}

	/// <summary>
	/// Filters Facebook friends by case-insensitive substring of fb_Name into searchResult, adding
	/// new matches at the end and removing non-matches, then redraws page 0. An empty value clears
	/// the result. With no matches the full list is shown. A non-empty query also reports "No
	/// friends found." unless allowDisplayNoResult was turned off.
	/// </summary>
	void OnSearch(string val)
	{
		// Resets the panel offset and clip range to fixed values before the grid is refilled.
		friendsPanel.transform.localPosition = new Vector3(0f, -37.6f, 0f);
		friendsPanel.clipRange = new Vector4(0f, 0f, 486.8f, 680.1f);
		
		if (!string.IsNullOrEmpty(val))
		{
			for (int index = 0; index < FacebookSocial.Manager.userFriends.Count; index++) 
			{
				if (FacebookSocial.Manager.userFriends[index].fb_Name.ToLower().Contains(val.ToLower())) 
				{
					if (!searchResult.Contains(FacebookSocial.Manager.userFriends[index])) 
						searchResult.Add(FacebookSocial.Manager.userFriends[index]);
				} 
				else 
				{
					if (searchResult.Contains(FacebookSocial.Manager.userFriends[index])) 
						searchResult.Remove(FacebookSocial.Manager.userFriends[index]);
				}
			}
			currentPage = 0;
		} 
		else {
			searchResult.Clear();
			currentPage = 0;
		}
		
		if (searchResult.Count > 0) 
		{
			for (int index = 0; index < friends.Count; index++) 
			{
				// Example: with 45 matches on page 2, slot 0 shows match 40, slots 0 to 4 show
				// matches 40 to 44, and slots 5 and up are hidden.
				if (index + (NumberOfFriends * currentPage) < searchResult.Count) {
					// some friends
					friends[index].currentFriend = searchResult[index + (NumberOfFriends * currentPage)];
					friends[index].gameObject.SetActive(true);
					friends[index].Initialize();
					// Each check box mirrors whether its friend is in selectedFriends, so
					// selections survive filtering and paging.
					if (selectedFriends.Count == 0) {
						friends[index].checkBox.isChecked = false;
					} else {
						if (!selectedFriends.Contains(searchResult[index + (NumberOfFriends * currentPage)]))
						{
							friends[index].checkBox.isChecked = false;
						} 
						else
						{
							friends[index].checkBox.isChecked = true;
						}
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		} 
		else 
		{
			if (!string.IsNullOrEmpty(val) && allowDisplayNoResult)
			{
				Game.Manager.OnMessage(string.Empty, "No friends found.", TypeofMessage.Ok, () => { });
			}
			if (!allowDisplayNoResult) allowDisplayNoResult = true;
			
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < FacebookSocial.Manager.userFriends.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					// Stores the slot's position in the full friend list; the search branch above
					// leaves index unchanged.
					friends[index].index =  index + (NumberOfFriends * currentPage);
					friends[index].currentFriend = FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					
					if (selectedFriends.Count == 0) 
 					{
						// refresh
						friends[index].checkBox.isChecked = false;
					}
 					else 
					{
						if (!selectedFriends.Contains(FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)]))
						{
							friends[index].checkBox.isChecked = false;
						} 
						else
						{
							friends[index].checkBox.isChecked = true;
						}
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		}
		
		friendsGrid.Reposition();
	}

	/// <summary>
	/// Stores the typed name and asks the server whether it is free; TeamNameAvailable shows the
	/// answer.
	/// </summary>
	void OnSubmit(string val)
	{
		teamName = val;
		WebServices.Instance.CheckTeamNameAvailable(teamName, TeamNameAvailable);
	}

	/// <summary>
	/// The notice uses noticeColor only for the exact text "Team name is available". CreateTeamNow
	/// compares the notice to that same string, so the server text and both checks must stay
	/// identical.
	/// </summary>
	void TeamNameAvailable(bool noError, string message)
	{
		if (noError) {
			if (message == "Team name is available") {
				teamNameNotice.color = noticeColor;
			} else {
				teamNameNotice.color = Color.red;
			}
			
			teamNameNotice.text = message;
		} else {
			teamNameNotice.color = Color.red;
			teamNameNotice.text = message;
		}
	}
	
	void InviteFriends()
	{	
		OnFriendsList();
	}
	
	/// <summary>
	/// Leaves the picker: resets the page and search, then returns either to the team page for a
	/// member swap or to the create page. On the create page the OK button is enabled only with at
	/// least three picks.
	/// </summary>
	public void CloseFriendList()
	{
		currentPage = 0;
		if(allowDisplayNoResult == false) allowDisplayNoResult = true;
		
		ClearSearch();
		
		if (isReplaceUser) {
			if (userReplacement != null) {
				// A replacement without an fbid counts as no replacement, so the pending swap is
				// dropped.
				if (string.IsNullOrEmpty(userReplacement.fbid)) {
					userToReplace = null;
				}
			} else {
				userToReplace = null;
			}
			
			Transition.manager.TransitionPage("FriendsList", "TeamPage");
			Team.manager.ToggleProfile();
		}
		else 
		{
			Transition.manager.TransitionPage("FriendsList", "CreateTeamPage");
			
			if(selectedFriends.Count < 3)
			{
				friendsPics[0].enabled = false;
				friendsPics[1].enabled = false;
				friendsPics[2].enabled = false;
				okCollider.enabled = false;
				okBtn.color = Color.gray;
			}
			else
			{
				for (int index = 0; index < friendsPics.Count; index++)
				{
					friendsPics[index].enabled = true;
					var shader = friendsPics[index].shader;
					friendsPics[index].material = new Material(shader);
					friendsPics[index].mainTexture = selectedFriends[index].profilePic;
				}
				okCollider.enabled = true;
				okBtn.color = Color.white;
			}
		}
		
		// Routes the team back button to ToggleProfile in both paths.
		Team.manager.back_button.FunctionName = "ToggleProfile";
	}
	
	void OnFriendsList()
	{		
		Transition.manager.TransitionPage("FriendsList", "CreateTeamPage");		
		friendsGrid.repositionNow = true;
		friendsGrid.Reposition();
		// Started by name so _OnFriendsList can stop it by that same name.
		StartCoroutine("_OnFriendsList");
	}
	
	/// <summary>
	/// Moves one page forward through searchResult, or the full list when there are no matches, and
	/// steps back if that passes the last page. The last page index is (count - 1) / 20 in integer
	/// division: 45 entries give 2 (pages 0..2), 40 give 1, and 0 gives 0. Ignored while friends
	/// are still loading.
	/// </summary>
	public void NextPage()
	{
		if(FacebookSocial.Manager.IsLoadingFriends) return;
		
		currentPage++;

		if (searchResult.Count > 0) 
		{
			if (currentPage > Mathf.RoundToInt((searchResult.Count - 1) / NumberOfFriends)) 
			{
				currentPage--;
			}
			
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < searchResult.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					friends[index].currentFriend = searchResult[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					if (!selectedFriends.Contains(searchResult[index + (NumberOfFriends * currentPage)]))
					{
						friends[index].checkBox.isChecked = false;
					} 
					else
					{
						friends[index].checkBox.isChecked = true;
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		} 
		else 
		{
			if (currentPage > Mathf.RoundToInt((FacebookSocial.Manager.userFriends.Count - 1) / NumberOfFriends)) 
			{
				currentPage--;
			}
			
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < FacebookSocial.Manager.userFriends.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					friends[index].currentFriend = FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					if (!selectedFriends.Contains(FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)]))
					{
						friends[index].checkBox.isChecked = false;
					} 
					else
					{
						friends[index].checkBox.isChecked = true;
					}
					
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		}
		
		friendsGrid.Reposition();
	}
	
	/// <summary>
	/// Moves one page back, never below 0, and redraws from searchResult or the full list the same
	/// way NextPage does. Ignored while friends are still loading.
	/// </summary>
	public void PreviousPage()
	{
		if(FacebookSocial.Manager.IsLoadingFriends) return;
		
		currentPage--;
		if (currentPage < 0) currentPage = 0;
		
		if (searchResult.Count > 0) 
		{
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < searchResult.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					friends[index].currentFriend = searchResult[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					if (!selectedFriends.Contains(searchResult[index + (NumberOfFriends * currentPage)]))
					{
						friends[index].checkBox.isChecked = false;
					} 
					else
					{
						friends[index].checkBox.isChecked = true;
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		} 
		else 
		{
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < FacebookSocial.Manager.userFriends.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					friends[index].currentFriend = FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					if (!selectedFriends.Contains(FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)]))
					{
						friends[index].checkBox.isChecked = false;
					} 
					else
					{
						friends[index].checkBox.isChecked = true;
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		}
		
		friendsGrid.Reposition();
	}
	
	/// <summary>
	/// Clears the selection, then hides every slot and shows loadingObject while friends are
	/// loading, polling once per frame. Afterwards it fills the current page. Because
	/// selectedFriends was just cleared, every shown check box starts unchecked.
	/// </summary>
	IEnumerator _OnFriendsList()
	{
		selectedFriends.Clear();
		
		if (FacebookSocial.Manager.IsLoadingFriends) 
		{
			for (int index = 0; index < friends.Count; index++) 
			{
				friends[index].gameObject.SetActive(false);
			}
		}
		
		while (FacebookSocial.Manager.IsLoadingFriends) 
		{
			loadingObject.SetActive(true);
			yield return new WaitForEndOfFrame();
		}
		loadingObject.SetActive(false);
		
		if (searchResult.Count > 0) 
		{	
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < searchResult.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					friends[index].currentFriend = searchResult[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					if (selectedFriends.Count == 0) {
						friends[index].checkBox.isChecked = false;
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}	
		} 
		else 
		{
			Debug.Log(FacebookSocial.Manager.userFriends.Count % NumberOfFriends);
			for (int index = 0; index < friends.Count; index++) 
			{
				if (index + (NumberOfFriends * currentPage) < FacebookSocial.Manager.userFriends.Count) 
				{
					// some friends
					friends[index].gameObject.SetActive(true);
					friends[index].index =  index + (NumberOfFriends * currentPage);
					friends[index].currentFriend = FacebookSocial.Manager.userFriends[index + (NumberOfFriends * currentPage)];
					friends[index].Initialize();
					
					if (selectedFriends.Count == 0) 
 					{
						// refresh
						friends[index].checkBox.isChecked = false;
					}
				} 
				else 
				{
					// empty
					friends[index].currentFriend = null;
					friends[index].gameObject.SetActive(false);
				}	
			}
		}
		
		friendsGrid.Reposition();
		StopCoroutine("_OnFriendsList");
	}
	/// <summary>
	/// Needs a name confirmed available by TeamNameAvailable and exactly three picks. It then sends
	/// one Facebook request addressed to the three fbids joined by commas, and OnDialogCompleted
	/// finishes the team from the dialog result.
	/// </summary>
	void CreateTeamNow()
	{
		if(teamName != null && teamNameNotice.text == "Team name is available" && selectedFriends.Count == 3)
		{
			// Both handlers unsubscribe themselves when either fires; removing them first keeps a
			// second tap before the dialog returns from adding a second subscription.
			FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompleted;
			FacebookManager.dialogFailedEvent -= OnDialogFailed;
			FacebookManager.dialogCompletedWithUrlEvent += OnDialogCompleted;
			FacebookManager.dialogFailedEvent += OnDialogFailed;
			FacebookSocial.Manager.SingleRequest("Dragon Tap", " You have been invited to join team " + teamName + " by " + FacebookSocial.Manager.currentUser.fb_Name,null, selectedFriends[0].fbid + "," + selectedFriends[1].fbid + "," + selectedFriends[2].fbid);

		}
		else if(string.IsNullOrEmpty(teamName))
		{
			Game.Manager.OnMessage(string.Empty, "Team name is empty.", TypeofMessage.Close, null);
		}
		else
		{
			if(selectedFriends.Count == 0)
			{
				Game.Manager.OnMessage(string.Empty, "Please invite some friends to play!", TypeofMessage.Close, null);
				return;
			}
			
			Game.Manager.OnMessage(string.Empty, "Please pick a different team name.", TypeofMessage.Close, null);
		}
	}


	/// <summary>
	/// Callback of WebServices.CreateTeam. On success it refreshes the team list and team view,
	/// shows the message, clears the picks and leaves the create page. On failure it only shows the
	/// message.
	/// </summary>
	void ReturnToTeamPage(bool success, string msg)
	{
		if(success)
		{
			WebServices.Instance.GetUserTeams(FacebookSocial.Manager.currentUser.fbid, null);
			Team.manager.RefreshFromCreatePage();
			Game.Manager.OnMessage(string.Empty, msg, TypeofMessage.Close, null);
			selectedFriends.Clear();
			Transition.manager.TransitionPage("TeamPage","CreateTeamPage");	
		}
		else
		{
			Game.Manager.OnMessage(string.Empty, msg, TypeofMessage.Close, null);
		}
	}
	
	// Post Message to Invited Users
	#region BackPost
	void OnDialogCompleted(string url){
		try{
			char[] delimiterChars = {'?','&'};
			string[] tokens = url.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
			char[] keyValueDelimiter = {'='};
			List<string> fbIDs = new List<string>();

			for(int i = 0; i < tokens.Length; i++)
			{
				string[] keyvalue = tokens[i].Split(keyValueDelimiter, StringSplitOptions.None);
				string key = WWW.UnEscapeURL(keyvalue[0]);
				if(key.Contains("to"))
				{
					fbIDs.Add(WWW.UnEscapeURL(keyvalue[1]));
				}
			}
			string[] teammateIDs = new string[] {fbIDs[0], fbIDs[1], fbIDs[2]};
			WebServices.Instance.CreateTeam(teammateIDs, teamName, ReturnToTeamPage);
		} catch (Exception ex){
			Game.Manager.OnMessage(string.Empty, ex.ToString(), TypeofMessage.Close, null);
		}
		FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompleted;
		FacebookManager.dialogFailedEvent -= OnDialogFailed;
	}

	/// <summary>
	/// Removes both handlers so a later CreateTeamNow starts with a single subscription.
	/// </summary>
	void OnDialogFailed(P31Error error){
		Debug.Log(error);
		FacebookManager.dialogCompletedWithUrlEvent -= OnDialogCompleted;
		FacebookManager.dialogFailedEvent -=OnDialogFailed;
	}
	#endregion
	
	void MyTeams()
	{
		Team.manager.OnMyTeams();
	}
	
	void OnLeaderBoards()
	{
		Leaderboards.manager.CheckAccess();
		
		Transition.manager.TransitionPage("MainMenu", "Leaderboards");
	}
	
	/// <summary>
	/// Uses the same page pair as OnLeaderBoards, without the CheckAccess call.
	/// </summary>
	void OffLeaderBoards()
	{
		Transition.manager.TransitionPage("MainMenu", "Leaderboards");
	}
	
	void OnTutorialPage()
	{
		Transition.manager.TransitionPage("MainMenu", "Tutorial");
	}
	
	void OffTutorialPage()
	{
		Transition.manager.TransitionPage("MainMenu", "Tutorial");
	}
	
	void OpenInstructionsPage()
	{
		// Initializes the HowToWin content before the Instructions page is shown;
		// CloseInstructionsPage uses the same page pair.
		HowToWin.instance.InitializeHowToWin();
		Transition.manager.TransitionPage("PlayTeamPage", "Instructions");
	}
	
	public void CloseInstructionsPage()
	{
		Transition.manager.TransitionPage("PlayTeamPage", "Instructions");
	}
	
	void OnInbox() {
		Transition.manager.TransitionPage("MainMenu", "Inbox");
		Inbox.manager.OnEnable();
	}
	
	void OnMap() {
		Transition.manager.TransitionPage("MainMenu", "Map");
		// Enables the map camera that MapManager.Start turns off; OnHome turns it off again.
		mapManager.mapCamera.enabled = true;
	}
	
	void OnScanner() {
		// The scanner requires a valid Facebook session and a current user; otherwise a message is
		// shown.
		if(FacebookSocial.isSessionValid && FacebookSocial.Manager.currentUser != null) {
			scannerManager.LaunchScanner();
		} else {
			Game.Manager.OnMessage("Ooops!", "You need to connect your Facebook to access this feature.", TypeofMessage.Ok, null);
		}
	}
	
	void OnScannerHome() {
		scannerManager.EndScanner();
	}
}
