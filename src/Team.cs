/*
 * Manages the My Teams page. It builds one TeamObject row per entry in WebServices.Instance.teams
 * under a UIGrid, shows a profile for a chosen team, and tweens between the list and the profile.
 * Each toggle swaps the back button's FunctionName and the header text, and isTweening blocks new
 * toggles until TweenCallback re-enables the button. The reset paths destroy the rows, request
 * teams again and wait in coroutines that poll WebServices.Instance.loadingTeam each frame; they
 * then set the empty-list notice and, in some paths, rebuild the rows. Update copies the chosen
 * notice into teamNotify each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Team : MonoBehaviour
{
	public static Team manager = null;
	
	public TeamProfile team_profile;
	public TeamProfile pendingTeam_profile;
	public UILabel header;
	public UIGrid uiGrid;
	/// <summary>
	/// Rows created by this page; the reset paths destroy their objects and clear this list before
	/// rebuilding.
	/// </summary>
	public List<TeamObject> team_objects = new List<TeamObject>();
	public TweenPosition contents;
	public ButtonEvent back_button;
	public GameObject myTeam;
	public GameObject teamObjectPrefab;
	public Menu menu;
		
	public GameObject profile;
	public GameObject pending;
	
	public GameObject notification;
	
	public UIPanel team_panel;
	
	public UILabel teamNotify;
	
	public int teamJoined;
	
	string NotifyJoinedTeam = "Teams you have joined will only appear here after all members have accepted the invite.";
	string DontHaveTeams = "You are not part of any team yet";
	/// <summary>
	/// Text that Update shows. The reset coroutines set it to DontHaveTeams or NotifyJoinedTeam,
	/// depending on teamJoined.
	/// </summary>
	string currentNotice = "You are not part of any team yet";

	public bool isTweening;

	void Awake ()
	{
		manager = this;
			
		menu = (Menu) FindObjectOfType(typeof(Menu));
	}
	
	/// <summary>
	/// Adds a row for every team without clearing existing rows, so the callers clear team_objects
	/// first; calling it twice without that duplicates the rows.
	/// </summary>
	public void PopulateTeamObjects ()
	{	
		if(WebServices.Instance.teams.Count > 0)
		{
			notification.SetActive(false);
		}
		
		else
		{
			notification.SetActive(true);
		}
		
		for(int i = 0; i < WebServices.Instance.teams.Count; i ++)
		{
			GameObject teamObject = (GameObject) Instantiate(teamObjectPrefab);
			
			TeamObject team_got = teamObject.GetComponent<TeamObject>();
			
			team_objects.Add(team_got);	
			
			team_got.InitializeTeamObject(
				WebServices.Instance.teams[i].name, 
				WebServices.Instance.teams[i].status, 
				WebServices.Instance.teams[i]);
			
			teamObject.transform.parent = uiGrid.transform;
			
			teamObject.transform.localScale = Vector3.one;
			
			// Keeps the panel's y and z and sets x back to 0.
			Vector3 pos = team_panel.transform.localPosition;
			team_panel.transform.localPosition = new Vector3(0, pos.y, pos.z);
			
			uiGrid.Reposition();
		}
		
		uiGrid.Reposition();
	}
	
	/// <summary>
	/// Adds a single row. The notice is set from the count of WebServices.Instance.teams, not from
	/// the added team.
	/// </summary>
	public void AddTeamObjects (WebServicesTeams team)
	{
		if(WebServices.Instance.teams.Count > 0)
		{
			notification.SetActive(false);
		}
		
		else
		{
			notification.SetActive(true);
		}
		
		GameObject teamObject = (GameObject) Instantiate(teamObjectPrefab);
		
		TeamObject team_got = teamObject.GetComponent<TeamObject>();
		
		team_objects.Add(team_got);	
		
		team_got.InitializeTeamObject(
			team.name, 
			team.status,
			team);
		
		teamObject.transform.parent = uiGrid.transform;
		
		teamObject.transform.localScale = Vector3.one;
		
		Vector3 pos = team_panel.transform.localPosition;
		team_panel.transform.localPosition = new Vector3(0, pos.y, pos.z);
		
		uiGrid.Reposition();
		
		uiGrid.Reposition();
	}
	
	/// <summary>
	/// Pending teams fill the separate pending profile. Only the matching panel is shown, then
	/// ToggleProfile slides to it.
	/// </summary>
	public void SetTeamProfileValues (WebServicesTeams team)
	{
		if(team.status != TeamStatus.pending)
		{
			team_profile.InitializeTeamProfile	(
				team.name, 
				team.top_score.ToString(), 
				team.rank,
				team);
		}
		
		else
		{
			pendingTeam_profile.InitializeTeamProfile	(
				team.name, 
				team.top_score.ToString(), 
				team.rank,
				team);
		}
		
		pending.SetActive(team.status == TeamStatus.pending);
		profile.SetActive(team.status != TeamStatus.pending);

		ToggleProfile 		();
	}
	
	//Toggle View of profile and team members
	public void ToggleProfile ()
	{
		// Ignored while a tween runs; TweenCallback clears isTweening and re-enables the back
		// button's collider.
		if(isTweening)
		{
			return;
		}
		
		isTweening = true;
		
		back_button.GetComponent<BoxCollider>().enabled = false;
		
		// Example: on the list, the back button calls BackToMainMenu, so the toggle sets it to
		// ToggleProfile and the header to TEAM; the next toggle restores both.
		if(back_button.FunctionName == "BackToMainMenu")
		{
			back_button.FunctionName = "ToggleProfile";
			header.text = "TEAM";
		}
		
		else
		{
			back_button.FunctionName = "BackToMainMenu";
			header.text = "MY TEAMS";
		}
		
		contents.Toggle ();
	}
	
	//CALLBACK
	private void TweenCallback ()
	{
		isTweening = false;
		
		back_button.GetComponent<BoxCollider>().enabled = true;
	}
	
	/// <summary>
	/// Sets isTweening, which TweenCallback, OnMyTeams and RefreshFromCreatePage clear.
	/// </summary>
	public void BackToMainMenu ()
	{
		if(isTweening)
		{
			return;
		}
		
		isTweening = true;
		
		Debug.Log ("backToMain");
		
		if(menu.isReplaceUser)
		{
			ToggleProfile ();
		}
		
		Transition.manager.TransitionPage("PlayTeamPage", "TeamPage");
	}
	
	/// <summary>
	/// Clears the rows and requests teams again only when no request is running. In either case it
	/// restarts _ForceReset, which keeps the loading overlay up while a request runs and rebuilds
	/// rows only if none exist.
	/// </summary>
	public void ForceReset ()
	{
		if(!WebServices.Instance.loadingTeam)
		{
			for(int i = 0; i < team_objects.Count; i ++)
			{	
				Destroy(team_objects[i].gameObject);
			}
		
			team_objects.Clear();
		
			WebServices.Instance.GetUserTeams(FacebookSocial.Manager.currentUser.fbid);
		}
		
		// Stopping by name before starting keeps a single _ForceReset running. This works because
		// the coroutine is started by name.
		StopCoroutine("_ForceReset");
			
		StartCoroutine("_ForceReset");
	}
	
	public IEnumerator _ForceReset ()
	{
		notification.SetActive(false);
			
		while(WebServices.Instance.loadingTeam)
		{
			Game.Manager.OnLoadingData(true, "Refreshing list of teams");
			
			yield return new WaitForEndOfFrame();
		}
		
		
		//Set the default text in case there are no teams
		
		if(WebServices.Instance.teams.Count > 0)
		{
			notification.SetActive(false);
		}
		
		else
		{
			notification.SetActive(true);
			
			if(teamJoined <= 0)
			{
				currentNotice = DontHaveTeams;
			}
			
			else
			{
				currentNotice = NotifyJoinedTeam;
			}
		}
			
		// Rebuilds only when there are no rows, so rows kept because a request was already running
		// are not duplicated.
		if(WebServices.Instance.teams.Count > 0 && team_objects.Count == 0)
		{
			PopulateTeamObjects();
		}
		
		Game.Manager.OnLoadingData(false, string.Empty);
		
		StopCoroutine("_ForceReset");
	}
	
	/// <summary>
	/// Always clears the rows and requests teams again, but _OnForceReset only sets the notice and
	/// does not rebuild rows.
	/// </summary>
	public void OnForceReset ()
	{
		StopCoroutine("_OnForceReset");
		
		for(int i = 0; i < team_objects.Count; i ++)
		{	
			Destroy(team_objects[i].gameObject);
		}
	
		team_objects.Clear();

		WebServices.Instance.GetUserTeams(FacebookSocial.Manager.currentUser.fbid);
		
		StartCoroutine("_OnForceReset");
	}
	
	public IEnumerator _OnForceReset ()
	{
		notification.SetActive(false);
			
		while(WebServices.Instance.loadingTeam)
		{
			yield return new WaitForEndOfFrame();
		}
		
		
		//Set the default text in case there are no teams
		
		if(WebServices.Instance.teams.Count > 0)
		{
			notification.SetActive(false);
		}
		
		else
		{
			notification.SetActive(true);
			
			if(teamJoined <= 0)
			{
				currentNotice = DontHaveTeams;
			}
			
			else
			{
				currentNotice = NotifyJoinedTeam;
			}
		}
		
		StopCoroutine("_OnForceReset");
	}
	
	/// <summary>
	/// Resets the tween guard and the back button before ForceReset, so the page opens on the list.
	/// </summary>
	public void OnMyTeams ()
	{
		isTweening = false;
		back_button.FunctionName = "BackToMainMenu";
			
		ForceReset ();
		
		Transition.manager.TransitionPage("PlayTeamPage", "TeamPage");
	}
	
	
	public void RefreshFromCreatePage ()
	{
		isTweening = false;
		back_button.FunctionName = "BackToMainMenu";
			
		StopCoroutine("IRefreshFromCreatePage");
		
		StartCoroutine("IRefreshFromCreatePage");	
	}
	
	/// <summary>
	/// Destroys the rows at once, but waits for any running teams request before rebuilding from
	/// the list.
	/// </summary>
	public IEnumerator IRefreshFromCreatePage ()
	{		
		for(int i = 0; i < team_objects.Count; i ++)
		{	
			Destroy(team_objects[i].gameObject);
		}
	
		team_objects.Clear();
			
		//Wait until WebServices has finished loading
		while(WebServices.Instance.loadingTeam)
		{
			yield return new WaitForEndOfFrame();
		}
		
		PopulateTeamObjects();
		
		StopCoroutine("IRefreshFromCreatePage");
	}
	
	/// <summary>
	/// Writes the notice every frame, so a change to currentNotice appears on the next frame.
	/// </summary>
	void Update ()
	{
		if(teamNotify != null)
		{
			teamNotify.text = currentNotice;
		}
	}
}
