// The scene files' part: the objects of scenes 0 (boot), 1 (menu) and 2 (run), their fields, tween ends
// and button targets. The scripts do the rest.
using System;
using System.Collections.Generic;
using System.Reflection;
using AnimationOrTween;
using com.adjust.sdk;
using Prime31;
using SynchronizerData;
using UnityEngine;

/// <summary>
/// Builds the three scenes by hand, as a scene file would. Each builder creates GameObjects, adds
/// the game's components, wires their public fields and points each button at a receiver object and
/// a method name. Fill then gives placeholder children to the object fields that are still empty.
/// Popups is static and shared across scenes, so the menu and run builders first prune entries
/// whose objects are gone.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Each name becomes one page through Page in BuildMenu, in this order. The name is both the
	/// key of its local page dictionary and the entry's object_name. Only "MainMenu" starts on
	/// screen. Removing a name that BuildMenu indexes makes that lookup throw KeyNotFoundException.
	/// </summary>
	public static readonly string[] PageNames = { "MainMenu", "FacebookConnect", "PlayTeamPage", "CreateTeamPage", "TeamPage",
		"FriendsList", "Leaderboards", "Tutorial", "Instructions", "Inbox", "Map", "ChallengeAFriend", "ChallengeRandom",
		"FriendListChallenge", "ChallengeManager", "BackToChallengeMenu", "ViewScore" };

	// Objects that `show` lists as pop-ups when they are active.
	public static readonly List<GameObject> Popups = new List<GameObject>();

	/// <summary>
	/// Hidden pages sit here. Commands.Show skips the labels under a page root whose localPosition
	/// is not (0,0,0), so this offset is what keeps a slid-away page's text out of `show`.
	/// </summary>
	static readonly Vector3 Offscreen = new Vector3(2000f, 0f, 0f);
	/// <summary>
	/// BuildBoot reads this when it creates WebServices, so Register has to run before scene 0 is
	/// built.
	/// </summary>
	static string server;

	// facebookData null keeps the plug-in's default (facebook/facebook-user.json beside the program).
	public static void Register(string serverUrl, string facebookData)
	{
		server = serverUrl;
		if (facebookData != null) FacebookBinding.dataFile = facebookData;
		// Clearing the list lets a second Register start from an empty pop-up list.
		Popups.Clear();
		// Pairs each scene index with its builder, passed as a method group. No builder runs here.
		Host.RegisterScene(0, BuildBoot);
		Host.RegisterScene(1, BuildMenu);
		Host.RegisterScene(2, BuildRun);
	}

	#region Helpers
	/// <summary>
	/// A new object at the scene root unless a parent is given. SetActive(false) runs after
	/// parenting, so every child added later is also inactive in the hierarchy.
	/// </summary>
	public static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		if (!active) go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Every call makes a new object named name. Two Adds with the same name under one parent give
	/// two siblings with equal paths.
	/// </summary>
	public static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
	{
		return Go(name, parent, active).AddComponent<T>();
	}

	static UILabel Label(string name, GameObject parent, string text)
	{
		// The label gets its own child object; the text is set once at build time.
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	// A ButtonEventTimer (pressed with OnPress true) that sends function with param to target.
	public static GameObject Button(string name, GameObject parent, GameObject target, string function, int param = 0)
	{
		// No collider is added here. Commands.Pressable treats an object without a Collider as
		// pressable as long as it is active.
		GameObject go = Go(name, parent);
		go.AddComponent<ButtonEventTimer>().targets = new ButtonEventTimer.TargetObject[]
		{
			new ButtonEventTimer.TargetObject { target = target, functionName = function, param = param }
		};
		return go;
	}

	// "Name:Function" pairs, all sent to one target.
	static void Buttons(GameObject parent, GameObject target, params string[] pairs)
	{
		foreach (string pair in pairs)
		{
			// Each pair needs a colon; without one, p[1] throws IndexOutOfRangeException.
			// "Agree:AgreeToTerms" gives a button named "Agree" that sends "AgreeToTerms" to
			// target with param 0.
			string[] p = pair.Split(':');
			Button(p[0], parent, target, p[1]);
		}
	}

	/// <summary>
	/// The receiver and finish call are stored as given, null by default. Only duration is set
	/// here; from and to keep the component's defaults unless the caller sets them.
	/// </summary>
	static T Tween<T>(GameObject go, float duration, GameObject receiver = null, string call = null) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.eventReceiver = receiver;
		tween.callWhenFinished = call;
		// The tween starts disabled, so it does not play at scene start; the scripts that own it
		// start it.
		tween.enabled = false;
		return tween;
	}

	// The bounce of a pop-up; short, so that it has ended when a command's frames are over.
	static TweenScale PopTween(GameObject go, GameObject receiver, string call)
	{
		// 0.05 seconds is half of Commands.Settle (0.1), so the bounce is over before the
		// command's simulated time ends.
		TweenScale tween = Tween<TweenScale>(go, 0.05f, receiver, call);
		tween.from = Vector3.zero;
		return tween;
	}

	static GameObject Popup(GameObject go)
	{
		// Returns its argument, so a builder can register and assign in one expression.
		Popups.Add(go);
		return go;
	}

	static UIInput TextInput(string name, GameObject parent, GameObject receiver, string function)
	{
		// The input's label is a child named "Label". Commands' `type` sets input.text and calls
		// Submit, which reaches receiver through functionName.
		UIInput input = Add<UIInput>(name, parent);
		input.label = Add<UILabel>("Label", input.gameObject);
		input.eventReceiver = receiver;
		input.functionName = function;
		return input;
	}

	/// <summary>
	/// The component types into which Fill also recurses after creating them, so their own empty
	/// fields get children too.
	/// </summary>
	static readonly Type[] Leaves = { typeof(ScoreDisplay), typeof(ChallengeScoreObject), typeof(RandomChallengeProfileBox), typeof(InstantiateFloaters), typeof(TBPan) };

	static bool Fillable(Type t)
	{
		// && binds tighter than ||, so a GameObject field always qualifies. A Component field
		// qualifies only if its type is in UnityEngine, starts with "UI" or "Tween", or is in
		// Leaves. A field of type Menu is skipped; a UILabel field is filled. Arrays and lists
		// never qualify, which is why builders set them by hand.
		return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)
			&& (t.Namespace == "UnityEngine" || t.Name.StartsWith("UI") || t.Name.StartsWith("Tween") || Array.IndexOf(Leaves, t) >= 0);
	}

	// Each still-empty public object field gets a new child named after the field, as a scene holds.
	public static T Fill<T>(T c) where T : Component
	{
		// Walks from the concrete type up to MonoBehaviour, exclusive. With DeclaredOnly, each
		// level's fields are read once, and Unity's base classes are never touched.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				// The cast to UnityEngine.Object makes != use Unity's null check, so a destroyed
				// object also counts as empty. Fields set earlier by a builder are kept, which is
				// why each builder calls Fill last.
				if (!Fillable(f.FieldType) || f.IsDefined(typeof(HideInInspector), false) || (UnityEngine.Object)f.GetValue(c) != null) continue;
				// A field typed UITweener gets a TweenScale added in its place; any other type is
				// added as declared.
				Type type = f.FieldType == typeof(UITweener) ? typeof(TweenScale) : f.FieldType;
				GameObject go = Go(f.Name, c.gameObject);
				// A GameObject field gets the new child itself, and a Transform field gets the
				// child's transform without adding anything. Every other field gets a new
				// component of its type on the child.
				object value = type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)go.AddComponent(type);
				// For example, a ScoreDisplay created here also gets children for its own empty
				// label fields.
				if (Array.IndexOf(Leaves, type) >= 0) Fill((Component)value);
				f.SetValue(c, value);
			}
		return c;
	}

	// A menu page: its TweenPosition slides it between (0,0,0) (shown) and offscreen; Toggle swaps.
	static GameObject Page(Transition transition, string name)
	{
		// Every page is a root object, which is what lets Commands.Show test transform.root for a
		// TransitionNode.
		GameObject go = Go(name);
		TweenPosition tween = Tween<TweenPosition>(go, 0.3f);
		// MainMenu starts at (0,0,0) and slides out to Offscreen. Every other page starts at
		// Offscreen and slides in from there to the tween's default end.
		if (name == "MainMenu")
			tween.to = Offscreen;
		else
		{
			// The chained assignment puts the page at Offscreen and makes that the tween's start.
			tween.from = go.transform.localPosition = Offscreen;
		}
		// The entry ties the page's name to its TransitionNode, the component the transition list
		// holds for it.
		TransitionObjects entry = new TransitionObjects();
		entry.object_name = name;
		entry.object_transition = go.AddComponent<TransitionNode>();
		transition.transition_objects.Add(entry);
		return go;
	}
	#endregion

	#region Scene 0: Game, WebServices, FacebookSocial, the loading, terms and message pop-ups
	/// <summary>
	/// The objects of scene 0 all sit under "Game", the root that also carries the Game component,
	/// which receives every button and tween callback here.
	/// </summary>
	static void BuildBoot()
	{
		GameObject root = Go("Game");
		Game game = root.AddComponent<Game>();
		game.VERSION = "1.0";
		// The Adjust component sits on an object from Host.NewPrefab, not on a child of Game.
		game.adjustPrefab = Host.NewPrefab("Adjust").AddComponent<Adjust>();

		// Splash starts active; the loading screen starts hidden. Both are listed for `show`.
		game.splashScreen = Popup(Go("Splash", root));
		game.loadingScreen = Popup(Go("LoadingScreen", root, false));
		game.preloaderBar = Add<UISprite>("Bar", game.loadingScreen);
		game.preloaderText = Add<UILabel>("Percent", game.loadingScreen);
		// No finish message: SetTransition calls the fade callbacks on its own timing.
		game.fadeColor = Tween<TweenColor>(Add<UISprite>("Fade", root).gameObject, 0.5f);
		game.fadeColor.from = Color.black;
		game.fadeColor.to = Color.clear;

		game.Terms = Popup(Go("Terms", root, false));
		GameObject terms = Go("Popup", game.Terms);
		// The terms pop-up's bounce reports TermsTweenCallback to root, where Game sits.
		game.agreeToTermsPopUp = PopTween(terms, root, "TermsTweenCallback");
		game.mainParent = Go("Main", terms);
		Buttons(game.mainParent, root, "Agree:AgreeToTerms", "Decline:OffTerms", "ReadTerms:OtherTerms");
		// OtherTerms is nested inside the terms pop-up and starts hidden. Its tween below has no
		// finish call.
		game.gameObjectOtherTerms = Popup(Go("OtherTerms", terms, false));
		game.otherTermsPopup = Tween<TweenScale>(game.gameObjectOtherTerms, 0.05f);
		Button("Back", game.gameObjectOtherTerms, root, "OffOtherTerms");

		GameObject message = game.messagePopUp = Popup(Go("Message", root, false));
		game.messagePopUpTweener = PopTween(message, root, "MessageTweenCallback");
		game.messageHeader = Add<UILabel>("Header", message);
		game.messageText = Add<UILabel>("Text", message);
		// The Ok/Cancel pair is one inactive group, sending DoCallback and DoCancelCallback to
		// Game.
		GameObject okCancel = Go("OkCancel", message, false);
		Buttons(okCancel, root, "Ok:DoCallback", "Cancel:DoCancelCallback");
		// Index 0 is the Ok/Cancel group, 1 a single Ok and 2 a Close; both single buttons send
		// DoCallback. Only index 1 starts active.
		game.messageButtons = new GameObject[] { okCancel, Button("Ok", message, root, "DoCallback"), Button("Close", message, root, "DoCallback") };
		game.messageButtons[2].SetActive(false);

		game.loadingObject = Popup(Go("Loading", root, false));
		game.loadingMessage = Add<UILabel>("Text", game.loadingObject);

		// The server address comes from the last Register call.
		Add<WebServices>("WebServices", root).serverURL = server;
		// A blank 50x50 texture serves as the default profile picture.
		Add<FacebookSocial>("FacebookSocial", root).defaultProfilePic = new Texture2D(50, 50);
		// Runs last, so only Game fields left unset above get placeholder children.
		Fill(game);
	}
	#endregion

	#region Scene 1: the menu
	static void BuildMenu()
	{
		// Destroyed pop-ups from the last scene compare equal to null under Unity's check and drop
		// out; surviving ones stay listed.
		Popups.RemoveAll(p => p == null);
		GameObject mgr = Go("Menu");
		Transition transition = mgr.AddComponent<Transition>();
		// Matches the one page that Page leaves at the origin.
		transition.active_node = "MainMenu";
		Menu menu = mgr.AddComponent<Menu>();
		menu.noticeColor = new Color(0f, 0.8f, 0f);
		Dictionary<string, GameObject> page = new Dictionary<string, GameObject>();
		foreach (string name in PageNames) page[name] = Page(transition, name);

		GameObject main = menu.mainMenu = page["MainMenu"];
		// Every main-menu button goes to mgr, the object that carries both Transition and Menu.
		Buttons(main, mgr, "Solo:EnterSolo", "PlayTeam:PlayTeam", "Challenge:ChallengeFriends", "Leaderboards:OnLeaderBoards",
			"Tutorial:OnTutorialPage", "Inbox:OnInbox", "Map:OnMap", "Scanner:OnScanner");
		menu.inbox_counter_parent = Go("InboxCounter", main, false);
		menu.inbox_counter = Add<UILabel>("Count", menu.inbox_counter_parent);

		menu.facebookConnect = page["FacebookConnect"];
		Label("Text", menu.facebookConnect, "Connect to Facebook to play with your team.");
		Buttons(menu.facebookConnect, mgr, "Connect:FacebookConnect", "Back:OnHome");

		menu.teamPage = page["PlayTeamPage"];
		Buttons(menu.teamPage, mgr, "CreateTeam:CreateTeam", "MyTeams:MyTeams", "HowToWin:OpenInstructionsPage", "Back:OnHome");

		// The create-team and new-team fields share one page object.
		GameObject create = menu.createTeamPage = menu.newTeamPage = page["CreateTeamPage"];
		menu.inputField = TextInput("TeamName", create, mgr, "OnSubmit");
		menu.teamNameInput = menu.inputField.label;
		menu.teamNameNotice = Add<UILabel>("Notice", create);
		menu.selectFriendsLabel = Go("SelectFriends", create);
		menu.friendsPics = new List<UITexture>();
		for (int i = 0; i < 3; i++) menu.friendsPics.Add(Add<UITexture>("Pic" + i, create));
		// The Ok button's sprite and BoxCollider go into Menu fields. Whether that collider is
		// enabled decides if a `call ... OnPress` reaches the button.
		GameObject ok = Button("Ok", create, mgr, "CreateTeamNow");
		menu.okBtn = ok.AddComponent<UISprite>();
		menu.okCollider = ok.AddComponent<BoxCollider>();
		Buttons(create, mgr, "InviteFriends:InviteFriends", "Back:OnTeamPage");

		GameObject friendsList = menu.friendsList = page["FriendsList"];
		menu.searchInput = TextInput("Search", friendsList, mgr, "OnSearch");
		menu.searchLabel = menu.searchInput.label;
		// theExecutioner is the clear-search button, sending ClearSearchText to Menu.
		menu.theExecutioner = Button("ClearSearch", friendsList, mgr, "ClearSearchText");
		menu.loadingObject = Go("Loading", friendsList, false);
		menu.friendsPanel = Add<UIPanel>("Panel", friendsList);
		menu.friendsGrid = Add<UIGrid>("Grid", menu.friendsPanel.gameObject);
		// A null owner makes these the plain friend list's slots, with forChallenge false.
		menu.friends = Slots(menu.friendsGrid, null);
		Buttons(friendsList, mgr, "Next:NextPage", "Previous:PreviousPage", "Done:CloseFriendList");

		Team team = BuildTeamPage(page["TeamPage"]);
		menu.myTeamPage = page["TeamPage"];
		menu.teamProfile = team.profile;
		BuildLeaderboards(page["Leaderboards"], mgr);

		GameObject tutorialPage = menu.tutorialPage = page["Tutorial"];
		// Not on the page itself: Tutorial.Awake keeps its object's root across scenes.
		Tutorial tutorial = Add<Tutorial>("Guide", tutorialPage);
		// The page's own transform is the tutorial's tween object, while the Tutorial component
		// sits on the "Guide" child.
		tutorial.tweener_obj = tutorialPage.transform;
		GameObject finger = Add<UISprite>("Finger", tutorialPage).gameObject;
		tutorial.finger = Tween<TweenPosition>(finger, 0.7f);
		tutorial.finger_press = Tween<TweenScale>(finger, 0.2f);
		// Three hidden steps, each with a 0.5-second colour tween. The finger positions run x =
		// -150, 0 and 150 at y = -100.
		for (int i = 0; i < 3; i++)
		{
			tutorial.sprite.Add(Tween<TweenColor>(Add<UISprite>("Step" + i, tutorialPage, false).gameObject, 0.5f));
			tutorial.finger_pos.Add(new Vector3(-150f + 150f * i, -100f, 0f));
		}
		// Opening this page calls InitializeTutorial on the Guide object through its
		// TransitionNode.
		TransitionNode tutorialNode = tutorialPage.GetComponent<TransitionNode>();
		tutorialNode.callback_object = tutorial.gameObject;
		tutorialNode.callback = "InitializeTutorial";
		Button("Back", tutorialPage, mgr, "OffTutorialPage");

		GameObject instructions = menu.howToWinPage = page["Instructions"];
		HowToWin how = instructions.AddComponent<HowToWin>();
		how.menu = menu;
		how.default_color = Color.gray;
		how.current_color = Color.white;
		how.ui_paged_panel = Add<UIPagedPanel>("Pages", instructions);
		// The count of 3 matches the three page objects and three icons made below.
		how.ui_paged_panel.pageCount = 3;
		how.ui_paged_panel.eventReceiver = instructions;
		how.ui_paged_panel.functionName = "UpdatePage";
		how.pages_icon = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			// insruction is the HowToWin field name as it stands.
			how.insruction.Add(Go("Page" + i, how.ui_paged_panel.gameObject));
			how.pages_icon[i] = Add<UISprite>("Icon" + i, instructions);
		}
		// These buttons go to the page's HowToWin; the next pair goes to the paged panel.
		Buttons(instructions, instructions, "LearnMore:LearnMore", "Close:CloseInstructionsPage", "Website:OpenUrl");
		Buttons(instructions, how.ui_paged_panel.gameObject, "Next:NextPage", "Previous:PreviousPage");
		Fill(how);

		BuildInbox(page["Inbox"]);

		GameObject map = page["Map"];
		MapManager mapManager = menu.mapManager = map.AddComponent<MapManager>();
		// The map camera is on a child, and the MapController below shares the same camera.
		mapManager.mapCamera = Add<Camera>("MapCamera", map);
		mapManager.pan = map.AddComponent<TBPan>();
		GameObject mapPanel = Go("Panel", map);
		MapController controller = mapPanel.AddComponent<MapController>();
		controller.mapCamera = mapManager.mapCamera;
		controller.panel = mapPanel.AddComponent<UIPanel>();
		controller.dragPanel = mapPanel.AddComponent<UIDraggablePanel>();
		controller.parentObject = Go("Scaler", mapPanel).transform;
		// The map image sits under the Scaler transform, and its own transform is the controller's
		// myTransform.
		GameObject image = Add<UITexture>("Image", controller.parentObject.gameObject).gameObject;
		controller.myTransform = image.transform;
		controller.dragObject = image.AddComponent<UIDragPanelContents>();
		Button("Home", map, mgr, "OnHome");

		GameObject challenge = page["ChallengeAFriend"];
		ChallengeFriendPageManager challengePage = challenge.AddComponent<ChallengeFriendPageManager>();
		challengePage.challengeContent = Go("Content", challenge);
		Buttons(challengePage.challengeContent, mgr, "Random:OnChallengeRandom", "Friends:OnChallengeFacebookFriends", "MyChallenges:OnViewMyChallenges");
		// The connect notice starts hidden, and its Connect button goes to the challenge page's
		// own manager.
		challengePage.connectNotfier = Go("ConnectNotice", challenge, false);
		Label("Text", challengePage.connectNotfier, "Connect to Facebook to challenge your friends.");
		Button("Connect", challengePage.connectNotfier, challenge, "OnFacebookConnect");
		Button("Back", challenge, mgr, "BackFromChallengeToMainMenu");

		GameObject random = page["ChallengeRandom"];
		RandomChallengeManager randomManager = menu.randomChallengeManager = random.AddComponent<RandomChallengeManager>();
		// RandomChallengeProfileBox is in Leaves, but Fill is called directly here to fill each
		// box's fields.
		randomManager.userBox = Fill(Add<RandomChallengeProfileBox>("You", random));
		randomManager.opponentBox = Fill(Add<RandomChallengeProfileBox>("Opponent", random));
		Buttons(random, random, "Challenge:ChallengePlayer", "Back:BackToMainMenu");

		GameObject pick = page["FriendListChallenge"];
		FriendListChallenge picker = menu.friendListChallenge = pick.AddComponent<FriendListChallenge>();
		picker.searchInput = TextInput("Search", pick, pick, "OnSearch");
		picker.searchLabel = picker.searchInput.label;
		picker.theExecutioner = Button("ClearSearch", pick, pick, "ClearSearchText");
		picker.loadingObject = Go("Loading", pick, false);
		picker.friendsPanel = Add<UIPanel>("Panel", pick);
		picker.friendsGrid = Add<UIGrid>("Grid", picker.friendsPanel.gameObject);
		// Passing the picker as owner makes these slots challenge slots that report to it.
		picker.friends = Slots(picker.friendsGrid, picker);
		Buttons(pick, pick, "Next:NextPage", "Previous:PreviousPage", "Back:CloseFriendList");
		Fill(picker);

		menu.challengeManager = BuildChallengeManager(page["ChallengeManager"], mgr);

		Label("Text", page["BackToChallengeMenu"], "Your challenge has been sent!");
		Button("Back", page["BackToChallengeMenu"], mgr, "BackToChallengeMenu");

		GameObject view = page["ViewScore"];
		ScoreView(view);
		Button("Back", view, view, "BackToChallenges");

		// The scanner is a root object, not a page, and is not in Popups. `show` reports it
		// through QRScanner.IsOpen instead.
		GameObject scanner = Go("Scanner");
		menu.scannerManager = scanner.AddComponent<ScannerManager>();
		Button("Close", scanner, mgr, "OnScannerHome");

		Notification reminders = Go("Notification").AddComponent<Notification>();
		// Two reminder entries, each holding a body text and a date string.
		reminders.notifications = new NotificationDate[]
		{
			new NotificationDate { alertBody = "Your crew is waiting: come back and paddle!", date = "2015-06-06 09:00:00" },
			new NotificationDate { alertBody = "Last days to play as a team!", date = "2015-06-13 09:00:00" },
		};
		// Runs last, so the fields wired by hand above keep their values.
		Fill(menu);
	}

	// Twenty friend slots; a tick of a slot's checkbox reaches FriendObject.OnSelected.
	static List<FriendObject> Slots(UIGrid grid, FriendListChallenge owner)
	{
		// Twenty inactive slots under the grid. Each slot's checkbox reports to its own object,
		// where the FriendObject sits.
		List<FriendObject> slots = new List<FriendObject>();
		for (int i = 0; i < 20; i++)
		{
			GameObject go = Go("Friend" + i, grid.gameObject, false);
			FriendObject slot = go.AddComponent<FriendObject>();
			slot.forChallenge = owner != null;
			slot.friendListManager = owner;
			slot.checkBox = go.AddComponent<UICheckbox>();
			slot.checkBox.eventReceiver = go;
			slot.checkBox.functionName = "OnSelected";
			slot.fname = Add<UILabel>("Name", go);
			slot.profilePic = Add<UITexture>("Pic", go);
			slots.Add(slot);
		}
		return slots;
	}

	static Team BuildTeamPage(GameObject page)
	{
		Team team = page.AddComponent<Team>();
		team.header = Add<UILabel>("Header", page);
		GameObject contents = Go("Contents", page);
		// The contents slide to x = -1000 over 0.3 seconds and report TweenCallback to the page,
		// where Team sits.
		team.contents = Tween<TweenPosition>(contents, 0.3f, page, "TweenCallback");
		team.contents.to = new Vector3(-1000f, 0f, 0f);
		team.myTeam = Go("MyTeams", contents);
		team.team_panel = Add<UIPanel>("Panel", team.myTeam);
		team.uiGrid = Add<UIGrid>("Grid", team.team_panel.gameObject);
		team.notification = Go("Notice", team.myTeam);
		team.teamNotify = Add<UILabel>("Text", team.notification);
		// Both the profile and the pending views start hidden.
		team.profile = Go("Profile", contents, false);
		team.team_profile = Profile(team.profile, false);
		team.pending = Go("Pending", contents, false);
		team.pendingTeam_profile = Profile(team.pending, true);
		GameObject back = Go("Back", page);
		// This back button uses ButtonEvent instead of ButtonEventTimer and gets its own
		// BoxCollider.
		team.back_button = back.AddComponent<ButtonEvent>();
		team.back_button.target = page;
		team.back_button.FunctionName = "BackToMainMenu";
		back.AddComponent<BoxCollider>();

		// The row prefab comes from Host.NewPrefab, not from this page.
		GameObject row = team.teamObjectPrefab = Host.NewPrefab("TeamRow");
		TeamObject teamRow = row.AddComponent<TeamObject>();
		teamRow.teamName = Add<UILabel>("Name", row);
		teamRow.teamStatus = Add<UILabel>("Status", row);
		// Fill returns its argument, so the filled Team goes straight back to BuildMenu.
		return Fill(team);
	}

	// A pending team's member slots are buttons that start a replacement (param = slot).
	static TeamProfile Profile(GameObject go, bool pending)
	{
		TeamProfile profile = go.AddComponent<TeamProfile>();
		profile.teamName = Add<UILabel>("Name", go);
		profile.topScore = Add<UILabel>("TopScore", go);
		profile.rank = Add<UILabel>("Rank", go);
		// Four member slots, each with a name label and a picture.
		profile.memberNames = new UILabel[4];
		profile.memberPics = new UITexture[4];
		for (int i = 0; i < 4; i++)
		{
			// For a pending team, Member2 sends ReplaceMember with param 2 to the profile's own
			// object.
			GameObject member = pending ? Button("Member" + i, go, go, "ReplaceMember", i) : Go("Member" + i, go);
			profile.memberNames[i] = Add<UILabel>("Name", member);
			profile.memberPics[i] = Add<UITexture>("Pic", member);
		}
		if (pending) Button("Confirm", go, go, "ConfirmReplace");
		return profile;
	}

	static GameObject BoardRow(string name)
	{
		GameObject row = Host.NewPrefab(name);
		// LeaderboardRow is not in Leaves, so Fill is called on it directly.
		Fill(row.AddComponent<LeaderboardRow>());
		return row;
	}

	static void BuildLeaderboards(GameObject page, GameObject mgr)
	{
		Leaderboards boards = page.AddComponent<Leaderboards>();
		boards.selected_color = Color.white;
		boards.unselected_color = Color.gray;
		boards.team_lead_label = Add<UILabel>("TeamTitle", page);
		boards.solo_lead_label = Add<UILabel>("SoloTitle", page);
		boards.team_lead_sprite = Button("TeamTab", page, page, "OnTeamLeaderboard");
		boards.solo_lead_sprite = Button("SoloTab", page, page, "OnSoloLeaderboard");
		Button("Back", page, mgr, "OffLeaderBoards");

		// Both boards and the warning start hidden. Showing one is left to Leaderboards and the
		// tab buttons, which send to the page.
		GameObject teamBoard = boards.team_leaderboard = Go("TeamBoard", page, false);
		TeamLeaderboard team = boards.team_lead = teamBoard.AddComponent<TeamLeaderboard>();
		team.rowPrefab = BoardRow("TeamBoardRow");
		team.grid = Add<UIGrid>("Grid", teamBoard);
		team.YourTeamRank = Go("YourRank", teamBoard);
		team.yourRank = Add<UILabel>("Rank", team.YourTeamRank);
		team.createTeamNotify = Go("CreateTeamNotice", teamBoard, false);
		Label("Text", team.createTeamNotify, "Create a team and play to get a rank!");
		// The CreateTeam button sends to the Leaderboards page, not to mgr.
		Button("CreateTeam", team.createTeamNotify, page, "CreateTeam");

		GameObject soloBoard = boards.solo_leaderboard = Go("SoloBoard", page, false);
		SoloLeaderboard solo = boards.solo_lead = soloBoard.AddComponent<SoloLeaderboard>();
		solo.rowPrefab = BoardRow("SoloBoardRow");
		solo.grid = Add<UIGrid>("Grid", soloBoard);
		solo.yourRank = Add<UILabel>("Rank", soloBoard);

		boards.display_warning = Go("Warning", page, false);
		Label("Text", boards.display_warning, "Connect to Facebook to see the leaderboards.");
		Button("Connect", boards.display_warning, mgr, "OnFacebookConnect");
	}

	static void BuildInbox(GameObject page)
	{
		// Every control on this page sends to the page's own Inbox.
		Inbox inbox = page.AddComponent<Inbox>();
		inbox.inbox_label = Add<UILabel>("Title", page);
		inbox.inbox_panel = Add<UIPanel>("Panel", page);
		inbox.table = Add<UITable>("Table", inbox.inbox_panel.gameObject);
		inbox.notification = Go("Empty", page, false);
		Label("Text", inbox.notification, "You have no messages.");
		Button("Back", page, page, "BackToMainMenu");

		// The row: a click plays the message box open and sends OpenInbox (then CloseInbox) to the row.
		GameObject row = inbox.prefab = Host.NewPrefab("InboxRow");
		InboxObject inboxRow = row.AddComponent<InboxObject>();
		inboxRow.inbox_status = Add<UISprite>("Status", row);
		inboxRow.sender = Add<UILabel>("Sender", row);
		GameObject box = Go("Messages", row);
		// From (1,0,1), the message box opens from zero height.
		Tween<TweenScale>(box, 0.05f).from = new Vector3(1f, 0f, 1f);
		// The click toggles the box's tween both ways, and OpenInbox is sent to the row when it
		// finishes.
		UIButtonTweenTimer click = inboxRow.button_tween = row.AddComponent<UIButtonTweenTimer>();
		click.tweenTarget = box;
		click.playDirection = Direction.Toggle;
		click.eventReceiver = row;
		click.callWhenFinished = "OpenInbox";
		inboxRow.delete_button = Button("Delete", row, row, "DeleteMessage");
		// One hidden MessageObject per kind, each with message_content set to its kind. Only
		// invite gets Accept and Decline, and only play gets Play, all sent to the row's
		// InboxObject.
		foreach (string kind in new string[] { "invite", "accept", "decline", "play", "notification" })
		{
			MessageObject shown = Add<MessageObject>(kind, box);
			shown.inbox_object = inboxRow;
			shown.message_content = kind;
			shown.message_object = Go("Box", shown.gameObject, false);
			shown.content_message = Add<UILabel>("Text", shown.message_object);
			if (kind == "invite") Buttons(shown.message_object, row, "Accept:AcceptInvite", "Decline:DeclineInvite");
			if (kind == "play") Button("Play", shown.message_object, row, "PlayGame");
		}
	}

	static ChallengeManager BuildChallengeManager(GameObject page, GameObject mgr)
	{
		ChallengeManager challenges = page.AddComponent<ChallengeManager>();
		challenges.selected_color = Color.white;
		challenges.unselected_color = Color.gray;
		challenges.facebookLabel = Add<UILabel>("FriendsTitle", page);
		challenges.randomLabel = Add<UILabel>("RandomTitle", page);
		challenges.tabFacebookFriends = Go("FriendsTab", page);
		challenges.panelFacebookFriends = Add<UIPanel>("Panel", challenges.tabFacebookFriends);
		challenges.tableFacebookFriends = Add<UITable>("Table", challenges.panelFacebookFriends.gameObject);
		challenges.lblNotification = Go("Empty", challenges.tabFacebookFriends, false);
		Label("Text", challenges.lblNotification, "No friend challenges yet.");
		// The friends tab starts shown and the random tab hidden.
		challenges.tabRandomPlayers = Go("RandomTab", page, false);
		challenges.panelRandomPlayers = Add<UIPanel>("Panel", challenges.tabRandomPlayers);
		challenges.tableRandomPlayers = Add<UITable>("Table", challenges.panelRandomPlayers.gameObject);
		challenges.lblRandomNotification = Go("Empty", challenges.tabRandomPlayers, false);
		Label("Text", challenges.lblRandomNotification, "No random challenges yet.");
		// Tab and back buttons go to the page's ChallengeManager; the two new-challenge buttons go
		// to mgr.
		Buttons(page, page, "Friends:ShowFriendInvite", "Random:ShowRandomInvites", "Back:BackToMainMenu");
		Buttons(page, mgr, "ChallengeFriends:OnChallengeFriendsFromManager", "ChallengeRandom:OnRandomChallengeFromManager");

		GameObject row = challenges.challengeObjectPrefab = Host.NewPrefab("ChallengeRow");
		ChallengeObject challenge = row.AddComponent<ChallengeObject>();
		challenge.challengerLabel = Add<UILabel>("Name", row);
		challenge.avatar = Add<UITexture>("Avatar", row);
		challenge.viewPlayable = Go("Playable", row);
		// The invitation view starts hidden, and both score buttons send ViewScore to the row.
		challenge.viewInvitation = Go("Invitation", row, false);
		challenge.playButton = Button("Play", challenge.viewPlayable, row, "PlayChallenge");
		challenge.pendingButton = Go("Pending", challenge.viewPlayable);
		Buttons(challenge.pendingButton, row, "Accept:AcceptChallenge", "Decline:DeclineChallenge");
		challenge.leftViewScoreButton = Button("ViewScore", challenge.viewPlayable, row, "ViewScore");
		challenge.rightViewScoreButton = Button("Scores", challenge.viewPlayable, row, "ViewScore");
		return challenges;
	}

	// Three pooled round rows on each side.
	static ChallengeScoreView ScoreView(GameObject go)
	{
		ChallengeScoreView view = go.AddComponent<ChallengeScoreView>();
		view.challengerLabel = Add<UILabel>("Challenger", go);
		view.totalScoreUser = Fill(Add<ChallengeScoreObject>("YourTotal", go));
		view.totalScoreOpponent = Fill(Add<ChallengeScoreObject>("OpponentTotal", go));
		view.userScorePanel = Add<UIPanel>("YourRounds", go);
		view.userScoreTable = Add<UIGrid>("Table", view.userScorePanel.gameObject);
		view.challengerScorePanel = Add<UIPanel>("OpponentRounds", go);
		view.challengerScoreTable = Add<UIGrid>("Table", view.challengerScorePanel.gameObject);
		// The round rows on the two sides share the names Round0 to Round2.
		// Commands.Find("Round0") matches both by path suffix, and "Round0#2" picks the second.
		for (int i = 0; i < 3; i++)
		{
			view.myScores.Add(Fill(Add<ChallengeScoreObject>("Round" + i, view.userScoreTable.gameObject, false)));
			view.opponentScores.Add(Fill(Add<ChallengeScoreObject>("Round" + i, view.challengerScoreTable.gameObject, false)));
		}
		// The extra-row prefab gets its fields filled like the pooled rows.
		view.scoreObjectPrefab = Fill(Host.NewPrefab("ScoreRow").AddComponent<ChallengeScoreObject>());
		return view;
	}
	#endregion

	#region Scene 2: the run
	/// <summary>
	/// The run's objects: the beat counter, and under "HUD" the track, tweens, panels and pop-ups
	/// that HUD drives.
	/// </summary>
	static void BuildRun()
	{
		Popups.RemoveAll(p => p == null);
		// Before HUD, whose Awake hands PatternCounter its track.
		GameObject beat = Go("Beat");
		PatternCounter counter = beat.AddComponent<PatternCounter>();
		counter.audioSource = beat.AddComponent<AudioSource>();
		// Three beat values, plus one extended sequence of three beats.
		counter.beatValues = new BeatValue[] { BeatValue.QuarterBeat, BeatValue.EighthBeat, BeatValue.EighthBeat };
		BeatSequence extended = new BeatSequence();
		extended.beats = new BeatValue[] { BeatValue.QuarterBeat, BeatValue.QuarterBeat, BeatValue.HalfBeat };
		counter.beatSequence = new BeatSequence[] { extended };
		beat.AddComponent<BeatSynchronizer>();

		GameObject root = Go("HUD");
		HUD hud = root.AddComponent<HUD>();
		// Both music sources start inactive; the horn is active.
		hud.normalSource = Add<AudioSource>("NormalTrack", root, false);
		hud.extendedSource = Add<AudioSource>("ExtendedTrack", root, false);
		hud.hornSound = Add<AudioSource>("Horn", root);
		hud.floatManager = Add<InstantiateFloaters>("Floaters", root);
		hud.countdownsprite = Add<UISprite>("Countdown", root, false);
		// The run's clock: HUD enables it after the countdown; pausing (timeScale 0) stops it.
		hud.tweentracker = Tween<TweenPosition>(Go("Tracker", root), 30f);
		hud.tweentracker.to = new Vector3(0f, 300f, 0f);
		hud.tweentracker.ignoreTimeScale = false;

		// Four buildings and four rowers; each rower has an idle object plus tap and rowing
		// sprites.
		hud.buildings = new GameObject[4];
		GameObject buildings = Go("Buildings", root);
		for (int i = 0; i < 4; i++) hud.buildings[i] = Go("Building" + i, buildings);
		hud.defaultrow = new GameObject[4];
		hud.rowOn = new SpriteRenderer[4];
		hud.rowNormal = new SpriteRenderer[4];
		GameObject rowers = Go("Rowers", root);
		for (int i = 0; i < 4; i++)
		{
			GameObject rower = Go("Rower" + i, rowers);
			hud.defaultrow[i] = Go("Idle", rower);
			hud.rowOn[i] = Add<SpriteRenderer>("Tap", rower);
			hud.rowNormal[i] = Add<SpriteRenderer>("Rowing", rower);
		}
		// Two horizons, each with 30-second position and scale tweens that follow timeScale like
		// the tracker.
		hud.horizonPos = new TweenPosition[2];
		hud.horizonScale = new TweenScale[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject horizon = Go("Horizon" + i, root);
			hud.horizonPos[i] = Tween<TweenPosition>(horizon, 30f);
			hud.horizonPos[i].to = new Vector3(0f, -50f, 0f);
			hud.horizonPos[i].ignoreTimeScale = false;
			hud.horizonScale[i] = Tween<TweenScale>(horizon, 30f);
			hud.horizonScale[i].to = new Vector3(1.5f, 1.5f, 1f);
			hud.horizonScale[i].ignoreTimeScale = false;
		}

		GameObject main = hud.MainPanel = Go("MainPanel", root);
		hud.scoreLabel = Add<UILabel>("Score", main);
		hud.addedScore = Add<UILabel>("Added", main);
		// The added-score label fades to alpha 0 and rises to y = 50 over 0.5 seconds.
		hud.scoreTweenAlpha = Tween<TweenAlpha>(hud.addedScore.gameObject, 0.5f);
		hud.scoreTweenAlpha.to = 0f;
		hud.scoreTweenPos = Tween<TweenPosition>(hud.addedScore.gameObject, 0.5f);
		hud.scoreTweenPos.to = new Vector3(0f, 50f, 0f);
		hud.tweenComboPos = Go("ComboPos", main);
		hud.pauseButton = Button("Pause", main, root, "Pause");
		hud.bestScoreSuperParent = Go("Best", main, false);
		hud.bestScoreLabel = Add<UILabel>("Label", hud.bestScoreSuperParent);
		hud.highScoreBoard = Add<UILabel>("HighScoreBoard", main);
		// Four score displays start hidden. HUD's high, best and current score labels are the Solo
		// display's labels.
		hud.solo_player = Display("Solo", main);
		hud.solo_player_fb = Display("SoloOnline", main);
		hud.team_player = Display("Team", main);
		hud.challangeDisplay = Display("Challenge", main);
		hud.high_score = hud.solo_player.high_score;
		hud.best_score = hud.solo_player.best_score;
		hud.current_score = hud.solo_player.current_score;

		// The pause panel's bounce reports PauseTweenCallback to the HUD root.
		GameObject pause = hud.pausePanel = Popup(Go("PausePanel", root, false));
		hud.pauseTweener = PopTween(pause, root, "PauseTweenCallback");
		hud.pauseBackground = Go("Background", pause);
		// Pause toggles: its second call resumes.
		Buttons(pause, root, "Resume:Pause", "Menu:SetMenuButton");

		GameObject solo = hud.SoloPanel = Popup(Go("SoloPanel", root, false));
		hud.yourTotalScore = Add<UILabel>("TotalScore", solo);
		hud.yourHighestScore = Add<UILabel>("HighestScore", solo);
		hud.pampaganangLabel = Add<UILabel>("Message", solo);
		// The play-again sprite and collider go into HUD fields on the solo panel; the team panel
		// gets its own pair below.
		GameObject again = Button("PlayAgain", solo, root, "ImproveScore");
		hud.playAgainChallegeSprite = again.AddComponent<UISprite>();
		hud.playAgainChallenge = again.AddComponent<BoxCollider>();
		hud.CreateTeamGameObject = Button("CreateTeam", solo, root, "CreateTeam");
		hud.VisitWebsite = Button("VisitWebsite", solo, root, "VisitWebsiteURL");
		Buttons(solo, root, "Menu:SetMenuButton", "Share:Share");

		GameObject team = hud.TeamPanel = Popup(Go("TeamPanel", root, false));
		hud.yourTeamLabel = Add<UILabel>("TeamName", team);
		hud.teamTotalScore = Add<UILabel>("TotalScore", team);
		hud.globalHighest = Add<UILabel>("TopScore", team);
		hud.rankText = Add<UILabel>("Rank", team);
		hud.teamScore = Add<UILabel>("RunScore", team);
		hud.teamRank = Add<UILabel>("TeamRank", team);
		hud.teamHighestScore = Add<UILabel>("Highest", team);
		hud.bestScore = Add<UILabel>("BestScore", team);
		GameObject teamAgain = Button("PlayAgain", team, root, "ImproveScore");
		hud.playAgainSprite = teamAgain.AddComponent<UISprite>();
		hud.playAgainCol = teamAgain.AddComponent<BoxCollider>();
		Buttons(team, root, "Menu:SetMenuButton", "Share:Share");

		// The same ScoreView builder as the menu's ViewScore page, on an inactive object under
		// HUD.
		hud.challengeScoreView = ScoreView(Go("ScoreView", root, false));
		// Runs last; the ScoreDisplays built by Display are already set, so Fill leaves them
		// alone.
		Fill(hud);
	}

	static ScoreDisplay Display(string name, GameObject parent)
	{
		// ScoreDisplay is in Leaves, but its fields are set here, so a later Fill of the HUD does
		// not replace them.
		ScoreDisplay display = Add<ScoreDisplay>(name, parent, false);
		display.high_score = Add<UILabel>("High", display.gameObject);
		display.current_score = Add<UILabel>("Current", display.gameObject);
		display.bestScoreParent = Go("BestBlock", display.gameObject);
		display.best_score = Add<UILabel>("Best", display.bestScoreParent);
		return display;
	}
	#endregion
}
