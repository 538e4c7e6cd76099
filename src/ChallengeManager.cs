/*
 * Lists a player's challenges in two tabs, invited friends and random players. It fetches them
 * from the web service, parses the JSON into ChallengeModel entries and instantiates one row
 * prefab per entry under that tab's table. Each tab keeps its own model list and row list, and
 * switching tabs destroys the other tab's rows and stops the avatar coroutine. Random-player
 * challenges are fetched once and then kept until the friends tab or the main-menu exit resets the
 * loaded flag. Once the rows are laid out, a coroutine downloads each row's profile picture in
 * turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Record for one challenge row as parsed from the server; the constructor always overwrites the
/// alreadyPlayed default status.
/// </summary>
[System.Serializable()]
public class ChallengeModel {
	public ChallengeManager challengeManager;
	public string  challengeID;
	public string  userID;
	public string  userName;
	public string dateCreated;
	public string challengeeID;
	public ChallengeStatus status = ChallengeStatus.alreadyPlayed;
	public int opponentScore = 0;
	

	public ChallengeModel(string challengeID, string userID, string userName, string dateCreated, ChallengeStatus challengeStatus, ChallengeManager manager, string challengee, int scoreOpponent){
		this.challengeID = challengeID;
		this.userID = userID;
		this.userName = userName;
		this.dateCreated = dateCreated;
		this.status  = challengeStatus;
		challengeManager = manager;
		this.challengeeID = challengee;
		this.opponentScore = scoreOpponent;
	}
}


public class ChallengeManager : MonoBehaviour {


	#region UI Data
	public GameObject lblNotification;
	public GameObject lblRandomNotification;
	public GameObject challengeObjectPrefab;
	public GameObject tabFacebookFriends;
	public GameObject tabRandomPlayers;
	public UILabel facebookLabel;
	public UILabel randomLabel;
	public Color selected_color;
	public Color unselected_color;
	public UITable tableFacebookFriends;
	public UITable tableRandomPlayers;
	public UIPanel panelFacebookFriends;
	public UIPanel panelRandomPlayers;
	#endregion

	#region Facebook Challenge
	List<ChallengeModel> totalChallenges = new List<ChallengeModel>();
	List<ChallengeObject> challengeObjects = new List<ChallengeObject>();
	#endregion

	#region Random Invite Challenge
	List<ChallengeModel> totalRandomPlayerChallenges = new List<ChallengeModel>();
	List<ChallengeObject> randomChallengeObjects = new List<ChallengeObject>();
	#endregion
	
	
	TabType tabType;
	bool isRandomTabLoaded = false;
	
	/// <summary>
	/// Assigned in Start; the Manager getter falls back to a scene search if it is read before
	/// Start has run.
	/// </summary>
	private static ChallengeManager instance = null;
	void Start()
	{
		instance = this;
		facebookLabel.color = selected_color;
	}
    public static ChallengeManager Manager
    {
        get{
            if(instance == null)
                instance = (ChallengeManager)FindObjectOfType(typeof(ChallengeManager));
            
            return instance;
        }
    }
	void Update () {
	
	}
	void OnEnable () {
	}
	
	/// <summary>
	/// Success callback for the invite fetch. It clears the old rows first so a refetch does not
	/// stack them, then builds one model per JSON element. A missing id_challenge, id_user,
	/// date_created, status, id_challengee or name key throws on the dictionary index. A null name
	/// becomes empty, and a missing opponent_score gives 0.
	/// </summary>
	void OnInviteChallengeReceived(string data){

		
		CleanUp();
		
		List<object> challengesRetrieved = Prime31.JsonExtensions.listFromJson(data);

		if(challengesRetrieved.Count > 0){
			lblNotification.SetActive(false);
			for(int i = 0; i < challengesRetrieved.Count; i++){
				//get each challenge info
				
				Dictionary<string, object> dict = Prime31.Json.decode(challengesRetrieved[i].ToString()) as Dictionary<string, object>;
				string name = dict["name"] != null ? dict["name"].ToString():string.Empty;
				
				
				int score = 0;
				if(dict.ContainsKey("opponent_score")){
					score = int.Parse(dict["opponent_score"].ToString());
				}

				ChallengeModel model = new ChallengeModel(dict["id_challenge"].ToString(), 
							          	   dict["id_user"].ToString(), 
						 	  			   name, 
						 	               dict["date_created"].ToString(), 
						 	  			   ChallengeStatusString(dict["status"].ToString()),
				 	 						this,
										   dict["id_challengee"].ToString(),
											score					   									);
				
				totalChallenges.Add(model);
			}
			
			if(totalChallenges.Count > 0) SetupChallengeScreen();
				else lblNotification.SetActive(true);
		}
		else lblNotification.SetActive(true);
		
		// The loading overlay is also cleared on the empty-list path, which never reaches
		// SetupChallengeScreen.
		Game.Manager.OnLoadingData(false, string.Empty);
	}
	
	/// <summary>
	/// The old rows are not cleared on failure, so the empty label appears only when no earlier
	/// challenges are still listed.
	/// </summary>
	void OnInviteChallengeFailure(string error){
		if(totalChallenges.Count == 0){
			lblNotification.SetActive(true);
		}
		Game.Manager.OnLoadingData(false, string.Empty);
		Debug.Log(error);
	}

	/// <summary>
	/// Same parsing as the invite handler, but it fills the random-player lists and label instead.
	/// </summary>
	void OnRandomInviteChallengeReceived(string data){
		
		CleanUpRandomInvite();
		
		List<object> challengesRetrieved = Prime31.JsonExtensions.listFromJson(data);
			
			if(challengesRetrieved.Count > 0){
				lblRandomNotification.SetActive(false);
				for(int i = 0; i < challengesRetrieved.Count; i++){
					//get each challenge info
				
					Dictionary<string, object> dict = Prime31.Json.decode(challengesRetrieved[i].ToString()) as Dictionary<string, object>;
					string name = dict["name"] != null ? dict["name"].ToString():string.Empty;
				
			
					
					int score = 0;
					if(dict.ContainsKey("opponent_score")){
						score = int.Parse(dict["opponent_score"].ToString());
					}
				
					ChallengeModel model = new ChallengeModel(dict["id_challenge"].ToString(), 
							          	   dict["id_user"].ToString(), 
						 	  			   name, 
						 	               dict["date_created"].ToString(), 
						 	  			   ChallengeStatusString(dict["status"].ToString()),
				 	 						this,
										   dict["id_challengee"].ToString(),
											score					   									);
				
	
					totalRandomPlayerChallenges.Add(model);
				}
			
				if(totalRandomPlayerChallenges.Count > 0) SetupRandomChallengeScreen();
					else lblRandomNotification.SetActive(true);
			}
			else lblRandomNotification.SetActive(true);
			
			Game.Manager.OnLoadingData(false, string.Empty);
	}
	
	
	void OnRandomInviteChallengeFailed(string error){
		if(totalRandomPlayerChallenges.Count == 0){
			lblRandomNotification.SetActive(true);
		}
		Game.Manager.OnLoadingData(false, string.Empty);
		Debug.Log(error);
	}
	void OnDisable () {
		
	}
	
	#region Events
	/// <summary>
	/// Stops the avatar downloads before destroying both tabs' rows, and clears the loaded flag so
	/// the random tab fetches again on the next visit.
	/// </summary>
	void BackToMainMenu(){
		StopCoroutine("FetchProfilePicture");
		isRandomTabLoaded = false;
		CleanUp();
		CleanUpRandomInvite();
		Transition.manager.TransitionPage("ChallengeManager", "ChallengeAFriend");
	}
	
	/// <summary>
	/// Resetting isRandomTabLoaded here means the next switch to the random tab fetches again; the
	/// friends tab refetches on every visit.
	/// </summary>
	void ShowFriendInvite(){
		
		CleanUpRandomInvite();
		
		tabType = TabType.FacebookFriends;
		randomLabel.color = unselected_color;
		facebookLabel.color = selected_color;
		
		tabFacebookFriends.SetActive(true);
		tabRandomPlayers.SetActive(false);
		
		isRandomTabLoaded = false;
		GetChallenges();
	}
	
	/// <summary>
	/// If the random tab is still marked loaded, the fetch below returns at once and the existing
	/// random rows stay.
	/// </summary>
	void ShowRandomInvites(){
		CleanUp();
		tabType = TabType.RandomPlayers;
		
		randomLabel.color = selected_color;
		facebookLabel.color = unselected_color;
		tabRandomPlayers.SetActive(true);
		tabFacebookFriends.SetActive(false);
		
		GetChallenges();
	}
	#endregion
	
	public void GetChallenges(){
		if(tabType == TabType.FacebookFriends)	GetFacebookChallenges();
			else GetRandomInviteChallenges();
	}
	
	void GetFacebookChallenges(){
		Game.Manager.OnLoadingData(true, "Fetching challenges...");
		WebServices.Instance.GetUserChallenges(ChallengeType.invite, OnInviteChallengeReceived, OnInviteChallengeFailure);
	}
	
	void GetRandomInviteChallenges(){
		// Loads random-player challenges at most once, until ShowFriendInvite or BackToMainMenu
		// clears the flag.
		if(isRandomTabLoaded) return;
		
		Game.Manager.OnLoadingData(true, "Fetching challenges...");
		WebServices.Instance.GetUserChallenges(ChallengeType.random, OnRandomInviteChallengeReceived, OnRandomInviteChallengeFailed);
	}
	
	/// <summary>
	/// Each row is given unit local scale after being parented under the table, because Unity keeps
	/// world scale when the parent changes. Its model is assigned before SetupChallengeBox is
	/// called on it.
	/// </summary>
	void SetupChallengeScreen(){
		for(int i = 0; i < totalChallenges.Count; i++){
			if(tableFacebookFriends != null){
				GameObject obj = (GameObject)Instantiate(challengeObjectPrefab);
				
				obj.transform.parent = tableFacebookFriends.transform;
				obj.transform.localScale = Vector3.one;
				ChallengeObject cObj = obj.GetComponent<ChallengeObject>();
				cObj.referenceModel = totalChallenges[i];
				cObj.SetupChallengeBox();
				challengeObjects.Add(cObj);
			}		
		}
		
		tableFacebookFriends.Reposition();
		// Avatars load only after every row exists and the table has been laid out; started by name,
		// so a clean-up's StopCoroutine ends them.
		StartCoroutine("FetchProfilePicture", TabType.FacebookFriends);
		Game.Manager.OnLoadingData(false, string.Empty);
	
	}
	
	
	void SetupRandomChallengeScreen(){
		for(int i = 0; i < totalRandomPlayerChallenges.Count; i++){
			if(tableRandomPlayers != null){
				GameObject obj = (GameObject)Instantiate(challengeObjectPrefab);
				
				obj.transform.parent = tableRandomPlayers.transform;
				obj.transform.localScale = Vector3.one;
				ChallengeObject cObj = obj.GetComponent<ChallengeObject>();
				cObj.referenceModel = totalRandomPlayerChallenges[i];
				cObj.SetupChallengeBox();
				randomChallengeObjects.Add(cObj);
			}		
		}
		tableRandomPlayers.Reposition();
		StartCoroutine("FetchProfilePicture", TabType.RandomPlayers);
		Game.Manager.OnLoadingData(false, string.Empty);
		// The flag is set only once rows have been built, so an empty or failed fetch leaves the
		// tab free to fetch again.
		isRandomTabLoaded = true;
	}
	
	
	/// <summary>
	/// StopCoroutine by name ends the avatar downloads for either tab, not just this one. The null
	/// check skips rows already destroyed elsewhere.
	/// </summary>
	void CleanUp(){
		StopCoroutine("FetchProfilePicture");
		foreach(ChallengeObject cObj in challengeObjects){
			if(cObj != null) Destroy(cObj.gameObject);
		}
		challengeObjects.Clear();
		totalChallenges.Clear();
	}
	
	void CleanUpRandomInvite(){
		StopCoroutine("FetchProfilePicture");
		foreach(ChallengeObject cObj in randomChallengeObjects){
			if(cObj != null) Destroy(cObj.gameObject);
		}
		randomChallengeObjects.Clear();
		totalRandomPlayerChallenges.Clear();
	}
	
	/// <summary>
	/// Maps the server's status string: "0" gives pending, "1" gives canPlay, and anything else
	/// gives alreadyPlayed.
	/// </summary>
	ChallengeStatus ChallengeStatusString(string status){
		if(status == "0")
			return ChallengeStatus.pending;
		else if(status == "1")
			return ChallengeStatus.canPlay;
		else 
			return ChallengeStatus.alreadyPlayed;
	}
	
	/// <summary>
	/// Downloads avatars one row at a time, waiting for each request before starting the next. A
	/// failed request is only logged, and that row keeps its current texture. Each avatar gets a
	/// new material built from its own shader, so the texture is set on a material that belongs to
	/// that row alone.
	/// </summary>
	IEnumerator FetchProfilePicture(TabType tabType){
		List<ChallengeObject> challenges = tabType == TabType.FacebookFriends ? challengeObjects : randomChallengeObjects;
		foreach(ChallengeObject cObj in challenges){
			WWW www = new WWW ("http://graph.facebook.com/" + cObj.referenceModel.userID + "/picture");
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) Debug.Log (www.error);
			else if (cObj.avatar){
	            Shader s = cObj.avatar.shader;
	            cObj.avatar.material = new Material(s);
	            cObj.avatar.mainTexture = www.texture;
	        }
		}
	}
	
	
}
