/*
 * Runs one timed rowing round on the game screen. Awake picks the score labels and audio for the
 * current mode (solo, challenge or team) and loads best scores. Start plays the scene transition
 * and a 3-2-1 countdown before letting the tracker tween run. Update then scrolls the buildings
 * each frame until the tracker reaches its end position, while AddScore is fed each tap's value
 * and keeps the running total plus streak and tap-grade counts. At the end Update saves or posts
 * the score for the mode and opens the matching result panel. The remaining methods handle pause,
 * row sprites and result-screen buttons, and the ones that load a scene check isLoading so only
 * one load starts.
 */
using UnityEngine;
using System.Collections;
using com.adjust.sdk;

public class HUD : MonoBehaviour
{
	/// <summary>
	/// Latched true by Update once the tracker is past firststop or secondstop, or already was when
	/// first checked.
	/// </summary>
	bool isfirststop=false,issecondstop=false;
	/// <summary>
	/// Length of the current run of consecutive 16-point taps; AddScore resets it on any other
	/// value and again when it reaches 10.
	/// </summary>
	int perfectCounter = 0;
	/// <summary>
	/// Tracker y values cached in Start from the tween's from and to points; firststop and
	/// secondstop sit at 33% and 67% of the travel.
	/// </summary>
	float firststop=0.0f,secondstop=0.0f,startracker=0.0f,endtracker=0.0f,totaltracker=0.0f;
	/// <summary>
	/// Tap statistics sent with the challenge score when a challenge run ends.
	/// </summary>
	int countTotalTap = 0;
	int countPerfectSixTaps = 0;
	int countPerfectThreeTaps = 0;
	int countPerfectTenTaps = 0;
	/// <summary>
	/// Counts of 12-, 14- and 16-point taps as tallied in AddScore.
	/// </summary>
	int okTaps = 0;
	int goodTaps = 0;
	int perfectTaps = 0;

	/// <summary>
	/// normalSource plays the standard track; extendedSource is activated instead when bonus
	/// seconds lengthen the run.
	/// </summary>
	public AudioSource normalSource;
	public AudioSource extendedSource;


	public GameObject pausePanel;
	public UITweener pauseTweener;
	public GameObject pauseBackground;
	public GameObject pauseButton;
	public GameObject[] buildings;
	public GameObject[] defaultrow;
	public GameObject MainPanel,SoloPanel,TeamPanel;
	public GameObject CreateTeamGameObject;
	public GameObject VisitWebsite;
	public GameObject bestScoreSuperParent;
	public ChallengeScoreView challengeScoreView;

	public SpriteRenderer[] rowOn;
	public SpriteRenderer[] rowNormal;
	
	public InstantiateFloaters floatManager;
	public bool isStart;
	public bool isPaused;
	bool unhidePausePanel=false;

	public UISprite countdownsprite;
	public TweenPosition tweentracker;
	public UILabel scoreLabel;
	public UILabel yourTotalScore;
	public UILabel yourHighestScore;
	public UILabel bestScoreLabel;
	public int score = 0;
	public GameObject tweenComboPos;
	public UILabel addedScore;
	public TweenAlpha scoreTweenAlpha;
	public TweenPosition scoreTweenPos;
	public TweenPosition[] horizonPos;
	public TweenScale[] horizonScale;

	// Team Play Panel Result
	public UILabel  teamScore;
	public UILabel  teamTotalScore;
	public UILabel  teamRank;
	public UILabel  teamHighestScore;
	public UILabel  highScoreBoard;
	public UILabel  rankText;
	public UILabel  bestScore;
	public UILabel  yourTeamLabel;
	public UILabel  globalHighest;
	public UILabel  pampaganangLabel;

	public ScoreDisplay solo_player;
	public ScoreDisplay solo_player_fb;
	public ScoreDisplay team_player;
	public ScoreDisplay challangeDisplay;
	/// <summary>
	/// These point at the labels of whichever ScoreDisplay Awake selects for the mode. AddScore
	/// writes current_score, so Awake must run before any tap is scored.
	/// </summary>
	public UILabel high_score; 
	public UILabel best_score; 
	public UILabel current_score; 
	public UISprite playAgainSprite;
	public UISprite playAgainChallegeSprite;
	public BoxCollider playAgainCol;
	public BoxCollider playAgainChallenge;
    /// <summary>
    /// Set after the first SaveUserBonus reply, so later claims from this HUD instance get the
    /// already-claimed message.
    /// </summary>
    bool bonusAcquiredOnce = false;
	/// <summary>
	/// Guards the scene-loading handlers so repeated presses start only one load.
	/// </summary>
	bool isLoading;
	public AudioSource hornSound;

	static System.Action dt;
	static System.Action du; 

	/// <summary>
	/// Cache behind the Manager property.
	/// </summary>
	static HUD instance = null;
	public void Awake()
	{	
		// Solo mode does not call ApplyBonusIfAny, so stored bonus seconds are not used and the
		// normal track always plays.
		if (Game.Manager.mode == Mode.Solo)
		{
			PatternCounter.Manager.audioSource = normalSource;
			this.normalSource.gameObject.SetActive(true);
			
			// Server scores are used only with a valid Facebook session, network access and a
			// non-empty user id; otherwise the best score comes from PlayerPrefs.
			if(FacebookSocial.isSessionValid && Application.internetReachability != NetworkReachability.NotReachable && FacebookSocial.Manager.currentUser.fbid != string.Empty)
			{
					high_score = solo_player_fb.high_score;
					best_score = solo_player_fb.best_score; 
					current_score = solo_player_fb.current_score; 
					this.solo_player_fb.gameObject.SetActive(true);
					
					high_score.text = 0.ToString();
					best_score.text = 0.ToString();
					
					// The labels show 0 until this asynchronous reply arrives. Both scores are
					// clamped to 0..4992 before display, so a server value of 5200 shows as 4992.
					WebServices.Instance.GetScore( (highestScore, myScore, yourRank ) => {
						
						if (!string.IsNullOrEmpty(myScore))
						{
							Game.Manager.myHighScore = int.Parse(myScore);
							Game.Manager.myHighScore = Mathf.Clamp(Game.Manager.myHighScore, 0,4992);
							best_score.text = Game.Manager.myHighScore.ToString()+string.Empty;
						}
						else
						{
							myScore = 0.ToString();
							best_score.text = myScore;
						}
						
						Game.Manager.globalHighScore = int.Parse(highestScore);
						Game.Manager.globalHighScore = Mathf.Clamp(Game.Manager.globalHighScore, 0,4992);
						Game.Manager.currentRank = yourRank;
						
						this.high_score.text = Game.Manager.globalHighScore.ToString()+string.Empty;
					});
			}
			else
			{
					high_score = solo_player.high_score;
					best_score = solo_player.best_score; 
					current_score = solo_player.current_score; 
					
					// Offline best score. A stored 0 or a missing key hides the best-score row
					// rather than showing 0.
					int pref = PlayerPrefs.GetInt("HighestScore", 0);
					if(pref > 0)
					{
						pref = Mathf.Clamp(pref,0,4992);
						highScoreBoard.text = string.Empty + pref.ToString();
						best_score.text = string.Empty + pref.ToString();
					}
					else
					{
						this.solo_player.bestScoreParent.SetActive(false);
					}
					this.solo_player.gameObject.SetActive(true);
			}
			
		}
		// Challenge Play
		else if (Game.Manager.mode == Mode.Challenge)
		{
			Adjust.trackEvent("CHALLENGE_EVENT_TOKEN");

			// Challenge and team runs can be lengthened by stored bonus seconds before the tracker
			// starts.
			this.ApplyBonusIfAny();

			high_score = challangeDisplay.high_score;
			best_score = challangeDisplay.best_score; 
			current_score = challangeDisplay.current_score; 

			this.challangeDisplay.gameObject.SetActive(true);

			this.high_score.text = 0.ToString();
			this.best_score.text = 0.ToString();

			// The best-score slot is reused to show the opponent's score under the CHALLENGER
			// heading.
			best_score.text = Game.Manager.referenceChallenge.opponentScore.ToString();
			this.bestScoreLabel.text = "CHALLENGER";
			this.bestScoreSuperParent.SetActive(true);
		}
		// Team Play
		else
		{
			this.ApplyBonusIfAny();
			
			high_score = team_player.high_score;
			best_score = team_player.best_score; 
			current_score = team_player.current_score; 

			// Get Team Ranking and Score
			StartCoroutine(WebServices.Instance._GetTeamScore(Game.Manager.currentTeam.id_team, 
	                                                          (bool success, string top_team_score, string topScore,string rank )=>
			{
				// On failure the labels keep whatever text they already had.
				if(success)
					{
					this.best_score.text = topScore;
						this.high_score.text = top_team_score;
						this.rankText.text = rank;
				}
			}));
			this.team_player.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Chooses the audio source and applies any stored bonus seconds once: the team bonus wins in
	/// team mode, otherwise the user bonus, otherwise nothing. A consumed bonus is cleared on the
	/// server and zeroed on Game.Manager so the next run does not get it again. The seconds are
	/// added to the tracker duration, so a 30 s tween with a 5 s bonus becomes 35 s, and are also
	/// handed to floatManager, which buildingPerspective reads.
	/// </summary>
	void ApplyBonusIfAny()
	{
		AudioSource sourceToApply = null;

		int temporaryBonusHolder = 0;
	
		// The team bonus is checked first. In team mode without one, a personal bonus still
		// applies through the next branch.
		if(Game.Manager.mode == Mode.Team && Game.Manager.teamBonusSeconds > 0)
		{
			sourceToApply = this.extendedSource;
			temporaryBonusHolder = Game.Manager.teamBonusSeconds;

			this.extendedSource.gameObject.SetActive(true);

			WebServices.Instance.RemoveTeamBonus(null);

			// Bonus runs switch the beat pattern to the first entry of beatSequence; the normal
			// branch leaves beatValues as it was.
			PatternCounter.Manager.beatValues = PatternCounter.Manager.beatSequence[0].beats;
			Game.Manager.teamBonusSeconds = 0;
		}
		else if(Game.Manager.bonusSeconds > 0)
		{
			sourceToApply = this.extendedSource;
			temporaryBonusHolder = Game.Manager.bonusSeconds;

			this.extendedSource.gameObject.SetActive(true);

			/////// REMOVE BONUS AFTER INSTANTIATING.
			WebServices.Instance.RemoveUserBonus(null);
			PatternCounter.Manager.beatValues = PatternCounter.Manager.beatSequence[0].beats;
			Game.Manager.bonusSeconds = 0;
		}
		else 
		{
			sourceToApply = this.normalSource;
			this.normalSource.gameObject.SetActive(true);

		}
		PatternCounter.Manager.audioSource = sourceToApply;
		this.tweentracker.duration += temporaryBonusHolder;
		this.floatManager.bonusSec = temporaryBonusHolder;
	}
	
	/// <summary>
	/// Caches the tracker positions, then keeps the tracker tween disabled through the scene
	/// transition and the countdown so the run's time starts only at GO. With from.y 0 and to.y
	/// 300, totaltracker is 300, firststop 99 and secondstop 201. The horizon tweens start, and the
	/// rows switch from the idle art to the normal sprites, only after the countdown.
	/// </summary>
	IEnumerator Start() 
	{
		this.SoloPanel.SetActive(false);
		startracker = tweentracker.from.y;
		endtracker = tweentracker.to.y;
		totaltracker = tweentracker.to.y - tweentracker.from.y;
		firststop = tweentracker.from.y + totaltracker*0.33f;
		secondstop = tweentracker.from.y + totaltracker*0.67f;
		pauseButton.SetActive(false);
		SetRowing ("default");
		///////// DISABLE TRACKER TWEENER.
		tweentracker.enabled = false;
		yield return this.StartCoroutine(Game.Manager.SetTransition(0));
		yield return this.StartCoroutine(this.StartCountDown(true));
		tweentracker.enabled = true;

		foreach (TweenPosition tp in this.horizonPos)
		{
			tp.Play(forward:true);
		}
		foreach (TweenScale ts in this.horizonScale)
		{
			ts.Play(forward:true);
		}
		SetRowing ("start");
		pauseButton.SetActive (true);
	}

	/// <summary>
	/// Undoes Pause by restoring the time scale and horizon tweens and restarting the track through
	/// BeatSynchronizer. It leaves isPaused alone, because Pause has already flipped it back before
	/// calling here.
	/// </summary>
	private void Resume()
	{
		isStart = true;
		this.unhidePausePanel = true;
		this.pausePanel.SetActive(false);
		Time.timeScale = 1;
		foreach (TweenPosition tp in this.horizonPos)
		{
			tp.enabled = true;
		}
		foreach (TweenScale ts in this.horizonScale)
		{
			ts.enabled = true;
		}
		BeatSynchronizer.Manager.PlayTrack();
	}

	/// <summary>
	/// Toggles pause. Pausing stops the horizon tweens and music, clears isStart so Update stops
	/// its per-frame work, and sets Time.timeScale to 0.
	/// </summary>
	private void Pause()
	{
		isPaused = !isPaused;
		if(isPaused)
		{
			pausePanel.SetActive(true);
			this.pauseTweener.method = UITweener.Method.BounceIn;
			this.pauseTweener.Play(forward:true);
			foreach (TweenPosition tp in this.horizonPos)
			{
				tp.enabled = false;
			}
			foreach (TweenScale ts in this.horizonScale)
			{
				ts.enabled = false;
			}
			BeatSynchronizer.Manager.audio.Pause();
			isStart = false;
			Time.timeScale = 0;
		}
		else
		{
			this.Resume();
		}
	}

	/// <summary>
	/// Flips unhidePausePanel each time it runs.
	/// </summary>
	private void PauseTweenCallback()
	{
		if(!this.unhidePausePanel)
			this.unhidePausePanel = true;
		else
			this.unhidePausePanel = false;
	}
	/// <summary>
	/// Does work only while isStart is true. Each frame it latches the one-third and two-thirds
	/// flags, then either scrolls the buildings or, once the tracker reaches endtracker, ends the
	/// run. Clearing isStart at that point makes the end-of-run block run only once.
	/// </summary>
	void Update()
	{
		if(isStart)
		{
			if(tweentracker.gameObject.transform.localPosition.y <= firststop && !isfirststop)
			{
			}
			else
			{
				isfirststop=true;
			}
			if(tweentracker.gameObject.transform.localPosition.y <= secondstop && !issecondstop)
			{
			}
			else
			{
				issecondstop=true;
			}

			// The tracker is taken to move upward (to.y above from.y), so reaching or passing
			// endtracker ends the run.
			if(tweentracker.gameObject.transform.localPosition.y >= endtracker)
			{
				// stop tracker and the rowings and continues 
				isStart = false;
				SetRowing("default");

				// Placeholders that stay until a server reply or local value replaces them.
				this.rankText.text = "Loading";
				this.yourHighestScore.text = "Loading";

				pauseButton.SetActive(false);
				if(Game.Manager.mode == Mode.Solo)
				{
					CreateTeamGameObject.SetActive(true);
					VisitWebsite.SetActive(false);
					// The score is clamped again before it is compared or posted.
					this.score = Mathf.Clamp( this.score, 0, 4992);
					
					// Without a Facebook session the best score lives only in PlayerPrefs. The
					// larger of the stored best and this run is shown, and this run is saved when
					// it ties or beats it: stored 300 with score 250 shows 300, while stored 300
					// with score 310 saves 310.
					if(!FacebookSocial.isSessionValid || string.IsNullOrEmpty(FacebookSocial.Manager.currentUser.fbid))
					{
						int pref = PlayerPrefs.GetInt("HighestScore", 0);
						pref = Mathf.Clamp(pref,0,4992);

						if(pref > this.score)
						{
							this.yourHighestScore.text = pref+string.Empty;
						}
						else
						{
							this.yourHighestScore.text = this.score+string.Empty;
							PlayerPrefs.SetInt("HighestScore", this.score);
						}


					}
					else //post score if they are logged in already
					{
						// Posts the solo score. On success both the displayed best and the
						// PlayerPrefs copy come from the server's value.
						WebServices.Instance.PostScore(this.score, "solo", "0",  (success, topScore, canPlay) =>
						{
							
						if(success)
						{
							//GET MY HIGHEST SCORE
							WebServices.Instance.GetScore( (highestScore, myhighest, rank ) => {
								this.yourHighestScore.text = myhighest;
								PlayerPrefs.SetInt("HighestScore", int.Parse(myhighest));
								
							});
						}
						else
						{
							// A failure message other than "Score Empty" falls back to the local
							// best and shows the server text in a dialog whose close action
							// returns to scene 1.
							if(topScore != "Score Empty")//Not empty
							{
								int pref = PlayerPrefs.GetInt("HighestScore", 0);
								if(pref > this.score)
								{
									this.yourHighestScore.text = pref+string.Empty;
								}
								else
								{
									this.yourHighestScore.text = this.score+string.Empty;
									PlayerPrefs.SetInt("HighestScore", this.score);
								}




								Game.Manager.OnMessage("", topScore, TypeofMessage.Close, () =>
								                       {
									// isLoading prevents a second load if a load has already been
									// started by this callback or another button.
									if(isLoading)
										return;
									
									Game.Manager.LoadScene(1, 0.8f, 0);
									isLoading = true;
								});
							}
							else // Send an empty score
							{
								// A "Score Empty" failure still fetches the server best.
								WebServices.Instance.GetScore( (highestScore, myhighest, rank ) => {
									this.yourHighestScore.text = myhighest;
									// A player without a server best has an empty one: 0.
									PlayerPrefs.SetInt("HighestScore", int.Parse(string.IsNullOrEmpty(myhighest) ? "0" : myhighest));
									
								});
							}
						}
							
						});
					}

					this.SoloPanel.SetActive(true);
				}
				else if(Game.Manager.mode == Mode.Team)
				{
					// The [FF0000]...[-] pair is NGUI colour markup that shows the team name in
					// red.
					this.yourTeamLabel.text = "[FF0000]"+Game.Manager.currentTeam.name+"[-] TOTAL SCORE FOR THE DAY IS";
					this.score = Mathf.Clamp( this.score, 0, 4992);
					
					// Posts the team score. canPlay in the reply decides whether Play Again stays
					// enabled, and a grey sprite marks the disabled case.
					WebServices.Instance.PostScore(this.score, "team", Game.Manager.currentTeam.id_team, (success, topScore, canPlay) =>
					{
						if(success)
						{
							//disable button in case already played.
							this.playAgainCol.enabled = canPlay;
							if(!canPlay)
							{
								playAgainSprite.color = Color.gray;
							}
                            // The team's status follows canPlay: play when more runs are
                            // allowed, otherwise played.
                            Game.Manager.currentTeam.status = canPlay?TeamStatus.play: TeamStatus.played;
							this.teamTotalScore.text = topScore;
							// Get Team Ranking and Score
							StartCoroutine(WebServices.Instance._GetTeamScore(Game.Manager.currentTeam.id_team, 
							                                                  (bool succeed, string top_team_score, string topScores,string rank )=>
							{
								if(succeed)
								{
									this.globalHighest.text = topScores;
									this.rankText.text = rank;
									
									// Stores the refreshed team best and rank on the current team
									// object. int.Parse throws if topScores is not numeric.
									Game.Manager.currentTeam.top_score = int.Parse(topScores);
									Game.Manager.currentTeam.rank = rank;
								}
							}));
						}
						else
						{
							// On a "Score Empty" failure the team standings are still fetched, and
							// topScores fills both the team total and the global label.
							if(topScore == "Score Empty")
							{
								StartCoroutine(WebServices.Instance._GetTeamScore(Game.Manager.currentTeam.id_team, 
								                                                  (bool succeed, string top_team_score, string topScores,string rank )=>
								{
									if(succeed)
									{
										this.teamTotalScore.text = topScores;
										this.globalHighest.text = topScores;
										this.rankText.text = rank;

										Game.Manager.currentTeam.top_score = int.Parse(topScores);
										Game.Manager.currentTeam.rank = rank;
									}
								}));
							}
						}
					});

					this.TeamPanel.SetActive(true);
				}else
				{
					// Challenge runs, meaning any mode other than solo and team, keep the local
					// best the same way as offline solo.
					int pref = PlayerPrefs.GetInt("HighestScore", 0);
					pref = Mathf.Clamp(pref,0,4992);
					
					if(pref > this.score)
					{
						this.yourHighestScore.text = pref+string.Empty;
					}
					else
					{
						this.yourHighestScore.text = this.score+string.Empty;
						PlayerPrefs.SetInt("HighestScore", this.score);
					}

					// For challenges the result panel shows the website link instead of team
					// creation.
					CreateTeamGameObject.SetActive(false);
					VisitWebsite.SetActive(true);


					this.score = Mathf.Clamp( this.score, 0, 4992);

					// The loading overlay stays until SaveChallengeScore replies, whether it
					// succeeds or not.
					Game.Manager.OnLoadingData(true);
					this.pampaganangLabel.text = string.Empty;

					// Sends the score along with every tap statistic counted by AddScore. The play
					// flag in the reply decides whether the challenge can be replayed and which
					// message is shown.
					WebServices.Instance.SaveChallengeScore(Game.Manager.referenceChallenge.challengeID, score, countTotalTap, countPerfectTenTaps, countPerfectSixTaps, countPerfectThreeTaps, okTaps, goodTaps, perfectTaps, (challengeSuccess, message, play) => 
					{
						if(challengeSuccess)
						{
							this.playAgainChallenge.enabled = play;
							if(!play)
							{
								playAgainChallegeSprite.color = Color.gray;
								this.pampaganangLabel.text = "Challenge completed. Enter to play as a TEAM by 14th June 2015 and stand to win exciting prizes!";
							}
							else
							{
								this.pampaganangLabel.text = "Play again to better your score or share your score with friends!";
							}
						}
						Game.Manager.OnLoadingData(false);
					});


					// Challenge results reuse the solo panel.
					this.SoloPanel.SetActive(true);

				}
			}
			else
			{
				// Only buildings[1] gets the default type, so it is the only one translated; the
				// others just have their scale written back.
				buildingPerspective(this.buildings[0], "left");
				buildingPerspective(this.buildings[1]);
				buildingPerspective(this.buildings[2], "right");
				buildingPerspective(this.buildings[3], "right");
			}
		}
	}
	
	/// <summary>
	/// Adds one tap's points. Values 16, 14 and 12 each show a floating +N and bump their grade
	/// count; any other value still changes the score and the tap total but shows nothing.
	/// Consecutive 16s earn bonuses on the 3rd, 6th and 10th tap: three 16s give 16, 16 and 66, the
	/// sixth adds 116, and the tenth adds 316 and restarts the streak. The total is clamped to
	/// 0..4992 and copied to every score label.
	/// </summary>
	public void AddScore(int scoreVal, Vector3 pos){
		int bonus = 0;
		
		if(scoreVal == 16) 
			perfectCounter++;
		else
			perfectCounter = 0;
		
		// Streak counts 4, 5, 7, 8 and 9 earn no bonus. The >= 10 branch fires at exactly 10
		// because the counter resets there.
		if(perfectCounter == 3) 
		{
			this.countPerfectThreeTaps += 1;
			bonus = 50;
		}
		else if(perfectCounter == 6) {
			this.countPerfectSixTaps += 1;
			bonus = 100;
		}
		else if(perfectCounter >= 10) {
			this.countPerfectTenTaps += 1;
			bonus = 300;
			perfectCounter = 0;
		}
		
		this.score += scoreVal + bonus;
		this.score = Mathf.Clamp( this.score, 0, 4992);
		this.scoreLabel.text = this.score+string.Empty;
		this.yourTotalScore.text = scoreLabel.text;
		this.teamScore.text = scoreLabel.text;
		this.current_score.text = this.score+string.Empty;
		// Cleared first so a non-scoring tap leaves no stale +N text.
		this.addedScore.text = string.Empty;
		
		if(scoreVal == 16)
		{
			this.addedScore.text = "+"+ (scoreVal + bonus);
			// Reset before Play so the popup replays from the start even if the previous one is
			// still animating.
			scoreTweenAlpha.Reset();
			scoreTweenPos.Reset();
			scoreTweenAlpha.Play(true);
			scoreTweenPos.Play(true);
			this.perfectTaps++;
		}
		if(scoreVal == 14)
		{
			this.addedScore.text = "+14";
			scoreTweenAlpha.Reset();
			scoreTweenPos.Reset();
			scoreTweenAlpha.Play(true);
			scoreTweenPos.Play(true);
			this.goodTaps++;
		}
		if(scoreVal == 12)
		{
			this.addedScore.text = "+12";
			scoreTweenAlpha.Reset();
			scoreTweenPos.Reset();
			scoreTweenAlpha.Play(true);
			scoreTweenPos.Play(true);
			this.okTaps++;
		}
		
		this.countTotalTap += 1;
	}
	
	/// <summary>
	/// Lazily finds the scene's HUD and caches it in the static field. After a scene reload the
	/// destroyed cached object compares equal to null under Unity's overloaded ==, so a fresh
	/// lookup happens.
	/// </summary>
	public static HUD Manager
	{
		get
		{
			if(instance == null )
				instance = FindObjectOfType(typeof(HUD)) as HUD;
			
			return instance;
		}
	}
	/// <summary>
	/// Shows 3, 2 and 1 at one-second steps, then GO with the optional horn. Half a second later it
	/// sets isStart so Update begins, about 3.5 s of scaled time in all.
	/// </summary>
	IEnumerator StartCountDown(bool playHorn)
	{
		this.countdownsprite.gameObject.SetActive(true);

		this.changeuispritename("3");
		yield return new WaitForSeconds(1);
		this.changeuispritename("2");
		yield return new WaitForSeconds(1);
		this.changeuispritename("1");
		yield return new WaitForSeconds(1);
		this.changeuispritename("go");
		if(playHorn)
			this.PlayHornSound();
		yield return new WaitForSeconds(0.5F);
		isStart = true;
		this.countdownsprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// MakePixelPerfect resizes the sprite to the new image's native size, since the digit and GO
	/// images need not match.
	/// </summary>
	private void changeuispritename(string spritename)
	{
		this.countdownsprite.spriteName = spritename;
		this.countdownsprite.MakePixelPerfect();
	}
	/// <summary>
	/// "default" hides both tap sprites and shows the idle row objects; any other string shows the
	/// normal row sprites instead. rowNormal and defaultrow must be at least as long as rowOn.
	/// </summary>
	private void SetRowing(string type)
	{
		for(int i=0; i<rowOn.Length; i++)
		{
			if(type == "default")
			{
				rowNormal[i].enabled = false;
				rowOn[i].enabled = false;
				defaultrow[i].SetActive(true);
			}
			else
			{
				rowNormal[i].enabled = true;
				rowOn[i].enabled = false;
				defaultrow[i].SetActive(false);
			}
		}
	}
	/// <summary>
	/// Swaps one row to its highlighted sprite, and SetTapOff swaps it back. num must be a valid
	/// index into both sprite arrays.
	/// </summary>
	public void SetTapOn(int num)
	{
		rowNormal[num].enabled = false;
		rowOn[num].enabled = true;
	}
	public void SetTapOff(int num)
	{
		rowNormal[num].enabled = true;
		rowOn[num].enabled = false;
	}
	/// <summary>
	/// Only the default type moves the object, upward by Time.deltaTime/8 per frame, which is 1/8
	/// unit per second. In challenge and team runs with bonus seconds the speed is multiplied by
	/// bonusSec*0.15, so 5 bonus seconds give 0.75 times the speed. The local scale is read first
	/// and written back after the move.
	/// </summary>
	void buildingPerspective(GameObject buildingObj, string type = "none")
	{
		Vector3 scale = buildingObj.transform.localScale;
		
		if(type == "left")
		{
		}
		else if(type == "right")
		{
		}
		else
		{
			Vector3 translateVector = Vector3.zero;
			if(Game.Manager.mode == Mode.Challenge || Game.Manager.mode == Mode.Team)
			{
				if(floatManager.bonusSec > 0)
				{
					translateVector = Vector3.up * (Time.deltaTime/8) * floatManager.bonusSec * 0.15f;
				}
				else
				{
					translateVector = Vector3.up * (Time.deltaTime/8);
				}
			}
			else
			{
				translateVector = Vector3.up * (Time.deltaTime/8);
			}
			buildingObj.transform.Translate(translateVector);
		}
		buildingObj.transform.localScale = scale;
	}
	
	/// <summary>
	/// Returns to scene 1. Time.timeScale is restored first, because a press made while paused
	/// would otherwise leave time frozen at 0.
	/// </summary>
	void SetMenuButton()
	{
		if(this.isLoading) 
			return;
		
		if(Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}
		
		Game.Manager.LoadScene(1, 0.8f, 0);
		this.isLoading = true;
	}
	
	/// <summary>
	/// Loads scene 2 for another run, guarded by isLoading.
	/// </summary>
	void ImproveScore()
	{
		if(this.isLoading) 
			return;
		
		Game.Manager.LoadScene(2, 0.8f, 2);
		this.isLoading = true;
	}
    
    /// <summary>
    /// Needs a network connection. With a Facebook session it posts a status whose caption holds
    /// this run's score and mode; without one it calls Game.Manager.OnTerms.
    /// </summary>
    void Share()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Game.Manager.OnMessage("Connection Error", "Internet Connection is needed.", TypeofMessage.Close, null);
			return;
		}
		
        string link = "http://www.regatta-game.example/";
        string picture = "https://www.regatta-game.example/images/icon128.png";
        string name = "PLAY Dragon Tap!";
        string caption = " I scored " + score + " in "+ Game.Manager.mode.ToString()+" Game Play";
        string desc = "Paddle your way to glory with your friends! Experience the dragon boating action at the Harbour Paddle Festival on your mobile device. Form teams with your friends and stand a chance to win exciting prizes!";
        
        if(FacebookSocial.isSessionValid && FacebookSocial.Manager.currentUser.fbid != string.Empty)
        {
            FacebookSocial.Manager.PostStatus(link,
                                              picture,
                                              name,
                                              caption,
                                              desc,
                                              link
                                              );
        }
        else
        {
			Game.Manager.OnTerms();
        }
        
    }
    /// <summary>
    /// Asks the server to save a website-visit bonus. The first successful reply on this HUD sets
    /// Game.Manager.bonusSeconds to 5, which ApplyBonusIfAny spends on the next challenge or team
    /// run; any other reply shows the already-claimed message. Either dialog opens the website and
    /// hides the loading overlay when dismissed.
    /// </summary>
    void VisitWebsiteURL()
    {
		Game.Manager.OnLoadingData(true,"Please wait...");
		WebServices.Instance.SaveUserBonus((success)=>
		{
			Adjust.trackEvent("BONUS_EVENT_TOKEN");
			string messageText = Game.Manager.mode == Mode.Challenge? "challenge" : "game";
			if(success && !bonusAcquiredOnce)
			{
				Game.Manager.bonusSeconds = 5;
				Game.Manager.OnMessage(string.Empty, "5 extra bonus seconds has been added to your account! Enjoy your extended playtime!", TypeofMessage.Ok, ()=>
				{
					Game.Manager.OnLoadingData(false);
					Application.OpenURL("http://regatta-game.example");
				});
			}
			else
			{
				Game.Manager.OnMessage(string.Empty, "You've already claimed the bonus time for this "+ messageText +".", TypeofMessage.Ok, () =>
				                       {
					Application.OpenURL("http://regatta-game.example");
					Game.Manager.OnLoadingData(false);

				});
			}
            // Set after every reply, successful or not, so this screen grants at most one bonus.
            bonusAcquiredOnce = true;
		});
    }

	void PlayHornSound()
	{
		this.hornSound.Play();
	}

	/// <summary>
	/// Requires a network connection, then flags team creation on Game.Manager before returning to
	/// scene 1.
	/// </summary>
	void CreateTeam()
	{
		if(this.isLoading)
			return;
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Game.Manager.OnMessage("Connection Error", "Internet Connection is needed for Team Play mode", TypeofMessage.Close, null);
			return;
		}
		
		Game.Manager.isCreateTeam = true;
		Game.Manager.LoadScene(1, 0.8f,0 );
		this.isLoading = true;
	}
}
