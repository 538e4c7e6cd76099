/*
 * Keeps one manager object alive across scene loads. It drives scene transitions, a fade tween, a
 * preloader bar, a shared message pop-up and a loading overlay. LoadScene stores the target scene
 * and duration, then SetTransition fades out and, by order, toggles the loading screen and calls
 * FadeCallback or ReloadFadeCallback. Those callbacks can set the bar-animation flag; Update then
 * fills the bar, and LoadingBarAnim starts NowLoading at full, which loads the scene
 * asynchronously. The pop-up overloads store confirm and cancel actions that DoCallback and
 * DoCancelCallback run once and clear, and Update counts two 30-second timers that re-arm the
 * leaderboard reload flags.
 */
using UnityEngine;
using System.Collections;
using System;

using com.adjust.sdk;

//Manager for game. This manager handles persistence objects such as splash screen and the loading screen.
public class Game : MonoBehaviour
{	
	/// <summary>
	/// Cached singleton: Awake sets it, and the Manager getter searches the scene only while it is
	/// null.
	/// </summary>
	private static Game instance = null;
	
	public string VERSION;

	public Adjust adjustPrefab;

	/// <summary>
	/// True from FadeOut or FadeIn until FadeCallback or ReloadFadeCallback clears it. While it is
	/// set, FadeObject and the one-argument FadeToObject do nothing.
	/// </summary>
	private bool isFading;
	
	/// <summary>
	/// While true, Update advances cntloading each frame; LoadingBarAnim clears it once the bar
	/// reaches 1.
	/// </summary>
	private bool isloadinganim;
	 
	//Seconds added after a game is played (standard)
	public int bonusSeconds;
	
	//Seconds added after a game is played (on a team)
	public int teamBonusSeconds;

	//The state of the game (solo of team)
	public Mode mode;
	
	//This is the menu class, specific to the solo mode
	public MenuState menu;
	
	//This is the team menu, specific to the team play mode
	public PlayTeamSubMenu teamMenu;
	
	//Sprite object for loading screen.
	public GameObject loadingScreen;

	//Sprite object for splash screen.
	public GameObject splashScreen;
	
	/// <summary>
	/// Static flag, true from the start of NowLoading until EndLoading. FadeCallback reads it to
	/// choose between starting the bar and ending the load.
	/// </summary>
	private static  bool isLoading   = false;
	
	public int      NextScene;     //The next scene index to load.
	/// <summary>
	/// Bar progress from 0 to 1. Each frame adds deltaTime / loadingduration, so a duration of 0.8
	/// fills the bar in about 0.8 seconds. A duration of 0 makes the first step infinite, which
	/// fills the bar at once.
	/// </summary>
	float    cntloading            = 0;
	float    loadingduration       = 0;

	public TweenColor fadeColor;
	
	public UISprite preloaderBar;
	
	public UILabel preloaderText;
	
	public GameObject Terms;
	public UITweener agreeToTermsPopUp;
	bool onTerms = false;
	
	public GameObject mainParent;
	
	public GameObject gameObjectOtherTerms;
	bool onOtherTerms = false;
	public UITweener otherTermsPopup;
	
	public GameObject messagePopUp;
	public UITweener messagePopUpTweener;
	bool onMessagePopUp = false;
	
	public UILabel messageText;
	public UILabel messageHeader;
	
	public GameObject loadingObject;
	public UILabel loadingMessage;
	
	public WebServicesTeams currentTeam;
	
	//Flag to be toggled if the play team page is refreshed fro the create team page
	public bool isCreateTeam;
	
	public int     myCurrentScore;
	public int     myHighScore;
	public int     globalHighScore;
	public string  currentRank;
	
	public ChallengeModel referenceChallenge;
	
	public bool isShowingLoadingScreen;
	
	[HideInInspector]
	public float 	leaderboardTimer;
	[HideInInspector]
	public float 	soloLeaderboardTimer;
	
	[HideInInspector]
	public bool  loadLeaderboard     = true;
	[HideInInspector]
	public bool  loadSoloLeaderboard = true;
	
	//Singleton for 'Game Class'. Only one instance should exists.
	public static Game Manager
	{
		get
		{
			// The scene search runs only before Awake has set the instance, or after that object
			// is destroyed, since Unity's null check is true for destroyed objects.
			if (instance == null)
				instance = (Game) FindObjectOfType(typeof(Game));
			return instance;
		}
	}
	
	/// <summary>
	/// Shows or hides the shared loading overlay and sets its caption. Start subscribes this to
	/// WebServices.OnLoading, so service calls drive the same overlay. Calling it with false and
	/// the default message also clears the caption.
	/// </summary>
	public void OnLoadingData (bool isLoading, string msg = "")
	{			
		loadingObject.SetActive(isLoading);
		
		loadingMessage.text = msg;
	}

	Action popUpAction;
	Action cancelAction;

	public GameObject[] messageButtons;

	void OnApplicationPause (bool pausestatus)
	{
		if(pausestatus)
		{
		}
	}
		
	//Initializing the singleton instance.
	void Awake()
	{
		// Assigned before anything else, so Manager returns this object without a search.
		instance = this;
		
		// Keeps this object, with its UI, timers and coroutines, alive across LoadLevel calls.
		DontDestroyOnLoad(instance);
		
		string appToken = "YOUR_ADJUST_APP_TOKEN";
		
		// The prefab is set to start manually before it is instantiated as a child of this
		// persistent object; appDidLaunch then starts the SDK with the same environment and log
		// level.
		adjustPrefab.startManually = true;
        adjustPrefab.environment = AdjustUtil.AdjustEnvironment.Production;
        adjustPrefab.logLevel = AdjustUtil.LogLevel.Info;
        
		GameObject adjust = (GameObject) (Instantiate(adjustPrefab.gameObject));
        adjust.transform.parent = this.transform;
        
        Adjust.appDidLaunch(appToken, AdjustUtil.AdjustEnvironment.Production, AdjustUtil.LogLevel.Info, false);
	}

	/// <summary>
	/// Does nothing while offline, which leaves the terms pop-up open. Otherwise it starts the
	/// Facebook login, shows the loading overlay and closes the pop-up.
	/// </summary>
	void AgreeToTerms ()
	{	
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		FacebookSocial.Manager.FBLogin ();
		
		Manager.OnLoadingData(true, "Initializing Player");

		OffTerms ();
	}
	
	/// <summary>
	/// Swaps the main content for the secondary terms view; OffOtherTerms reverses the swap.
	/// </summary>
	void OtherTerms ()
	{	
		mainParent.gameObject.SetActive (false);
		gameObjectOtherTerms.SetActive (true);
	}
	
	public void OnTerms ()
	{
		Terms.SetActive (true);
		
		agreeToTermsPopUp.method = UITweener.Method.BounceIn;
		agreeToTermsPopUp.Play(true);	
	}
	
	//Close the Terms
	public void OffTerms () 
	{
		agreeToTermsPopUp.method = UITweener.Method.BounceOut;
		agreeToTermsPopUp.Play(false);
	}
	
	void OffOtherTerms ()
	{
		mainParent.gameObject.SetActive (true);

		gameObjectOtherTerms.SetActive (false);
	}
	
	/// <summary>
	/// Runs at the end of each tween of the terms pop-up. The first call marks it open; the next
	/// call, after OffTerms plays it back, deactivates Terms. This relies on open and close tweens
	/// alternating.
	/// </summary>
	public void TermsTweenCallback ()
	{
		if(!onTerms)
		{
			onTerms	= true;
		}

		else
		{
			onTerms = false;
			
			Terms.SetActive (false);
		}
	}
	
	/// <summary>
	/// Same alternating scheme for the message pop-up: the opening tween sets onMessagePopUp, and
	/// the closing tween hides the object.
	/// </summary>
	public void MessageTweenCallback ()
	{
		if(!onMessagePopUp)
		{
			onMessagePopUp = true;
		}

		else
		{
			onMessagePopUp = false;
			
			messagePopUp.SetActive (false);
		}
	}
	
	/// <summary>
	/// Ignores success, blanks the header, and leaves the visible buttons and the stored actions as
	/// they were.
	/// </summary>
	public void OnMessage (bool success, string msg)
	{		
		messageText.text = msg;
		messageHeader.text = string.Empty;
		messagePopUp.SetActive(true);
		messagePopUpTweener.method = UITweener.Method.BounceIn;
		messagePopUpTweener.Play(true);
	}
	
	/// <summary>
	/// Replaces the stored confirm action but leaves the cancel action and the visible button set
	/// unchanged.
	/// </summary>
	public void OnMessage (string header, string msg, Action callback)
	{		
		messageText.text = msg;
		messageHeader.text = header;
		messagePopUp.SetActive(true);
		messagePopUpTweener.method = UITweener.Method.BounceIn;
		messagePopUpTweener.Play(true);
		
		popUpAction = callback;
	}
	
	/// <summary>
	/// Hides every button set and shows only the one at the enum's integer value. messageButtons
	/// must therefore be ordered like TypeofMessage and hold an entry for each value used.
	/// </summary>
	public void OnMessage (string header, string msg, TypeofMessage msgType, Action callback)
	{	
		foreach (GameObject go in messageButtons)
		{
			go.SetActive(false);
		}
		
		messageButtons[(int) msgType].SetActive(true);
		
		messageText.text = msg;
		messageHeader.text = header;
		messagePopUp.SetActive(true);
		messagePopUpTweener.method = UITweener.Method.BounceIn;
		messagePopUpTweener.Play(true);
		
		popUpAction = callback;
	}
	
	/// <summary>
	/// Same as the previous form, but also stores the action that DoCancelCallback runs.
	/// </summary>
	public void OnMessage (string header, string msg, TypeofMessage msgType, Action callback, Action cancelCallback)
	{	
		foreach (GameObject go in messageButtons)
		{
			go.SetActive(false);
		}
		
		messageButtons[(int) msgType].SetActive(true);
		
		messageText.text = msg;
		messageHeader.text = header;
		messagePopUp.SetActive(true);
		messagePopUpTweener.method = UITweener.Method.BounceIn;
		messagePopUpTweener.Play(true);
		
		popUpAction = callback;
		cancelAction = cancelCallback;
	}	

	/// <summary>
	/// Runs the cancel action at most once, then closes the pop-up.
	/// </summary>
	private void DoCancelCallback ()
	{
		if(cancelAction != null)
		{
			cancelAction();
			
			cancelAction = null;
		}
		
		// A cancelled pop-up's confirm action must not run on a later pop-up.
		popUpAction = null;
		
		OffMessage();
	}

	/// <summary>
	/// Runs the stored confirm action at most once, clearing it afterwards, and closes the pop-up
	/// whether or not an action was set.
	/// </summary>
	private void DoCallback ()
	{
		if(popUpAction != null)
		{
			popUpAction();
			
			popUpAction = null;
			
			OffMessage();
		}
		
		else
		{
			OffMessage();
		}
		
		// A confirmed pop-up drops its cancel action without running it.
		cancelAction = null;
	}
	
	//Close the messagePopUp
	public void OffMessage () 
	{
		// Plays the tween in reverse; MessageTweenCallback deactivates the pop-up when the tween
		// ends.
		messagePopUpTweener.method = UITweener.Method.BounceOut;
		messagePopUpTweener.Play(false);
	}
	
	void Start ()
	{
		// Clears every stored preference on each start, so nothing saved in PlayerPrefs survives a
		// restart.
		PlayerPrefs.DeleteAll();
		
		if(isInit)
		{
			//Hide splash scree. After this, the game menu will show.
			splashScreen.SetActive(false); 
		}
		
		Application.LoadLevel(1);
		
		// OnDisable removes this same handler, so the static event does not keep calling a
		// disabled manager.
		WebServices.OnLoading += OnLoadingData;
	}
	
	void OnDisable ()
	{
		WebServices.OnLoading -= OnLoadingData;
	}
	
	//Update manages the timer for loading and fading the loading texture.
	void Update()
	{			
		//Timer for loading bar.
		if(isloadinganim)
		{
			// LoadingBarAnim gets the raw value, which can pass 1 on the last frame.
			cntloading += Time.deltaTime / loadingduration;
			
			LoadingBarAnim(cntloading);
			
			// Converts progress to a percent with two decimals. Example: cntloading 0.4567 gives
			// 4567 after scaling, and 45.67 after dividing. Values over 100 are clamped below.
			float anim_value = Mathf.Round((cntloading * 100) * 100) / 100;
			
			if(anim_value >= 100)
			{
				anim_value = 100;
			}
			
			if(preloaderText)
			{
				preloaderText.text = "" + anim_value + "%";
			}
		}
		
		// The timer runs only while loadLeaderboard is false. Every 30 seconds of that, it sets
		// the flag back to true and restarts from 0.
		if(leaderboardTimer >= 30f)
		{		
			loadLeaderboard = true;	
			
			leaderboardTimer = 0;	
		}
		
		if(!loadLeaderboard)
		{		
			leaderboardTimer += Time.deltaTime;	
		}
		
		// Same 30-second cycle for the solo leaderboard flag.
		if(soloLeaderboardTimer >= 30f)
		{		
			loadSoloLeaderboard = true;	
			
			soloLeaderboardTimer = 0;	
		}
		
		if(!loadSoloLeaderboard)
		{		
			soloLeaderboardTimer += Time.deltaTime;	
		}
	}
	
	//Load another scene. duration = seconds for preloader interval. Order = 0(Scene Start),1(Preloader),2(Reload Scene)
	public void LoadScene(int iScene, float duration, int order)
	{
		// Ignored while a transition is showing; FadeCallback clears isShowingLoadingScreen after
		// a fade-out completes.
		if(isShowingLoadingScreen) return;
		
		// Scene 2 forces both leaderboards to reload and restarts their timers.
		if(iScene == 2)
		{			
			loadSoloLeaderboard = true;	
			loadLeaderboard		= true;	
			
			soloLeaderboardTimer= 0;	
			leaderboardTimer	= 0;
			
		}
		
		NextScene = iScene;                               
		loadingduration = duration;
				
		// SetTransition yields before doing any work, so isShowingLoadingScreen is already true
		// when its first step runs.
		StartCoroutine(Manager.SetTransition(order));
		
		isShowingLoadingScreen = true;
	}
	
	/// <summary>
	/// fadeForward records the direction of the last fade, so FadeCallback can tell that a fade-out
	/// has just finished.
	/// </summary>
	public void FadeOut ()
	{
		if(fadeColor)
		{
			fadeForward = false;
			fadeColor.Play(false);
			isFading = true;
		}
	}

	public void FadeIn ()
	{
		if(fadeColor)
		{
			fadeForward = true;
			fadeColor.Play(true);
			isFading = true;
		}
	}
	
	GameObject FadeTarget;
	
	/// <summary>
	/// Starts a fade-out and records the object that FadeCallback will deactivate. Ignored while
	/// fading, or when the same object is already queued.
	/// </summary>
	public void FadeObject (GameObject oVal)
	{
		if( !isFading && FadeTarget != oVal)
		{
			FadeOut();
			
			FadeTarget = oVal;
		}
	}
	
	GameObject FadeToTarget;
	
	/// <summary>
	/// Records an object for FadeCallback to activate, under the same guards.
	/// </summary>
	public void FadeToObject (GameObject oVal)
	{
		if( !isFading && FadeToTarget != oVal)
		{
			FadeOut();
			
			FadeToTarget = oVal;
		}
	}
	
	GameObject FadeOutTarget;

	/// <summary>
	/// Has no guard, and schedules FadeCallback itself one second later. At that point outVal is
	/// deactivated and inVal is activated.
	/// </summary>
	public void FadeToObject (GameObject outVal, GameObject inVal)
	{
		FadeOut();
		
		Debug.Log ("FadeToObject");
		
		FadeOutTarget = outVal;
		
		FadeToTarget = inVal;
		
		Invoke("FadeCallback", 1f);
	}
	
	bool fadeForward = true;
	bool isInit = true;

	/// <summary>
	/// Acts only while a fade is pending, and clears isFading first. After a fade-out it ends the
	/// loading-screen guard and fades back in. It starts the bar if the target scene is not loaded
	/// and no load is running, or ends the load if the target scene is loaded. Queued targets are
	/// then hidden or shown, and OnFadeTo is broadcast to the shown object and its children.
	/// </summary>
	public void FadeCallback () 
	{
		if(isFading)
		{
			isFading = false;
			
			if(!fadeForward)
			{
				isShowingLoadingScreen = false;
				
				FadeIn ();
				
				if(Application.loadedLevel != NextScene && !isLoading)
				{
					isloadinganim = true;
				}
				
				if(Application.loadedLevel == NextScene && isLoading)
				{
					EndLoading ();
				}
			}
			
			if(FadeTarget)
			{	
				Debug.Log ("Fading target.");
				FadeTarget.gameObject.SetActive(false);
				
				FadeTarget = null;
			}
			
			if(FadeToTarget)
			{	
				Debug.Log ("Fading into target.");			
				
				if(FadeOutTarget)
				{
					FadeOutTarget.SetActive(false);
				}
				
				FadeToTarget.gameObject.SetActive(true);
				
				FadeToTarget.BroadcastMessage ("OnFadeTo", SendMessageOptions.DontRequireReceiver);
				
				FadeToTarget = null;
			}
		}
	}
	
	/// <summary>
	/// Fades back in without clearing isShowingLoadingScreen, and starts the bar only when the
	/// loaded scene already is NextScene.
	/// </summary>
	public void ReloadFadeCallback () 
	{
		if(isFading)
		{
			isFading = false;
			
			if(!fadeForward)
			{
				FadeIn ();
				
				if(Application.loadedLevel == NextScene && !isLoading)
				{
					isloadinganim = true;
				}
			}
		}
	}
	/// <summary>
	/// Loading Preloader
	/// </summary>
	public void PreloadScreen()
	{			
		// Toggles the loading screen rather than setting it, so its state depends on how many
		// times this has been called.
		if(loadingScreen.activeSelf)
		{
			loadingScreen.SetActive(false);
		}
			
		else
		{
			loadingScreen.SetActive(true);
		}
	}

	void LoadingBarAnim(float amt)
	{			
		// The fill can pass 1 on the last frame; the check below then ends the animation.
		preloaderBar.fillAmount = amt;

		// Loading Animation
		if(amt >= 1)
		{
			// Cleared first, so Update stops calling this method and NowLoading starts only once.
			isloadinganim = false;
			
			// Team mode fetches QR bonus seconds first, and user bonus seconds only when the team
			// bonus is 0; a failed request still loads the scene, with the seconds already held.
			if(Mode.Team == Manager.mode)
			{
				WebServices.Instance.GetQRCodeBonusSeconds (delegate(bool successQR){
					if(successQR)
					{
						if(Manager.teamBonusSeconds > 0)
						{
							StartCoroutine(this.NowLoading());
						}
						
						else
						{
							WebServices.Instance.GetUserBonusSeconds (delegate (bool successUser) {
								StartCoroutine(this.NowLoading());
							});
						}
					}
					
					else
					{
						StartCoroutine(this.NowLoading());
					}
				});
			}
			
			else
			{
				StartCoroutine(this.NowLoading());
			}
		}
	}
	
	//Setting transition. Fade out and call preloader function on first scene.
	//Order(0 = NonPreloadScene, 1 = PreloadScene, 2 = ReloadScene)
	public IEnumerator SetTransition (int order)
	{	
		// Delays the fade-out by at least one frame after LoadScene.
		yield return new WaitForSeconds(.01f);
		
		FadeOut();
				
		if (order == 1) 
		{	
			 // Waits 1.1 seconds for the fade-out, then shows the preloader and runs FadeCallback
			 // directly.
			 yield return new WaitForSeconds(1.1f);
															
			 PreloadScreen();
			 
			 FadeCallback();
			 
			 // The splash screen is hidden once, on the first preloaded transition.
			 if(isInit)
			 {
			 	isInit = false;
				 
				 splashScreen.SetActive(false);
			 }
			 // Reset after FadeCallback has turned the bar on but before Update runs again, so the
			 // bar starts empty.
			 cntloading = 0;
			 
			 preloaderBar.fillAmount = 0;
			 
			 if(preloaderText)
			 {
				 preloaderText.text = 0 + "%";
			 }
		}
				
		else if (order == 2)
		{
			yield return new WaitForSeconds(1.1f);
			
			ReloadFadeCallback();
			
			PreloadScreen();
		}
		
		else
		{
			// Order 0 waits only 0.05 seconds before FadeCallback, then toggles the loading
			// screen.
			yield return new WaitForSeconds(.05f);
			
			FadeCallback();
			
			PreloadScreen();
		}
	}
	
	public void EndLoading ()
	{
		if(isLoading)	
		{
			isLoading = false;
		}
	}

	/// <summary>
	/// Sets isLoading, waits 0.2 seconds, then loads NextScene asynchronously and polls once per
	/// frame until it is done. If isCreateTeam is set, it then calls PlayTeam on the Menu found in
	/// the new scene. isLoading stays set until EndLoading.
	/// </summary>
	IEnumerator NowLoading()
	{	
		isLoading = true;

		yield return new WaitForSeconds(.2f);
		
		AsyncOperation Async = Application.LoadLevelAsync(NextScene);

		while (!Async.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(isCreateTeam)
		{
			Menu menuInstance = (Menu) FindObjectOfType(typeof(Menu));
			
			menuInstance.PlayTeam();
		}
	}
}
