/*
 * Drives the tournament map screen. When the view loads it builds one dot per configured position.
 * Each time the view appears it picks the background from the player's rank, subscribes to cloud
 * and friend-sync events, and places the avatar on the highest unlocked dot. Once the view has
 * appeared, a startup coroutine on tournamentFiber clears the transition and shows the ended,
 * select, unsubmitted-score or completed views as the tournament state requires; it may then show
 * the tutorial, or start a level passed in at load. Clicking a dot also starts a level, and
 * ViewWillDisappear undoes the subscriptions and terminates both fibers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElraTro.Audio;
using Synetro;
using VelviNia.Foundation;
using UnityEngine;
using UnityEngine.Serialization;

public class TournamentView : UIView
{
	/// <summary>
	/// Parents for the dots in level order. The list index becomes both the dot id and the level
	/// index, and UpdatePlayerAvatar indexes this list by the highest unlocked level, so the list
	/// needs an entry for every level that can be unlocked.
	/// </summary>
	public List<Transform> levelDotsPositions = new List<Transform>();
	/// <summary>
	/// ChangeBackground indexes this array with 0 for None and Bronze, 1 for Silver and 2 for Gold,
	/// so it needs at least three entries.
	/// </summary>
	public GameObject[] backgrounds;
	public Transform dotPool;
	public TournamentDot dotPrefab;
	public MapAvatar avatar;
	public FlashAtCurrentLevel flashAtCurrentLevel;
	public UISprite transitionBlackness;
	/// <summary>
	/// Runs RunStartupSequence. Terminating this fiber, as TournamentEndedHandlerCr does before
	/// restarting it and ViewWillDisappear does on leaving, drops any step of the sequence that is
	/// still waiting.
	/// </summary>
	private Fibers.Fiber tournamentFiber = new Fibers.Fiber();
	/// <summary>
	/// Runs the rank-change fade; ViewWillDisappear terminates it so no fade continues after the
	/// view leaves.
	/// </summary>
	private Fibers.Fiber animationFiber = new Fibers.Fiber();
	public List<MapTutorialStep> tutorial;
	/// <summary>
	/// Set only when a Bronze player has just joined through the select view, and cleared as soon
	/// as the tutorial is shown.
	/// </summary>
	private bool showTutorial;
	public MapTutorialMessage tutorialMessage;
	private MapTutorialMessage tutorialMessageInstance;
	/// <summary>
	/// Level index taken from the first load parameter, with -1 meaning none. While it is -1,
	/// startup runs the select, submit and completed checks. When it is 0 or more, startup skips
	/// those checks and starts that level instead.
	/// </summary>
	private int levelToShowAtStartup = -1;
	private TournamentRank rank;
	private CloudClient cloudClient;
	/// <summary>
	/// Filled by Initialize in the same order as levelDotsPositions, so dot i sits under position
	/// i.
	/// </summary>
	private List<TournamentDot> levelDots = new List<TournamentDot>();

	/// <summary>
	/// Persisted so the completed view appears once per completion. Startup resets it to false
	/// whenever the user has not completed the tournament, which lets the view appear again after a
	/// later completion.
	/// </summary>
	private bool HasTournamentCompletedViewBeenShown
	{
		get
		{
			return SynetroPlayerPrefs.GetBool("TournamentManagetHasTournamentCompletedViewBeenShown", false);
		}
		set
		{
			SynetroPlayerPrefs.SetBool("TournamentManagetHasTournamentCompletedViewBeenShown", value);
		}
	}

	/// <summary>
	/// Closes every view except this one, then restarts the startup sequence from the beginning so
	/// it reaches the ended-tournament branch.
	/// </summary>
	private IEnumerator TournamentEndedHandlerCr()
	{
		UIViewManager.Instance.CloseAll(new UIView[]
		{
			this
		});
		this.tournamentFiber.Terminate();
		this.tournamentFiber.Start(this.RunStartupSequence());
		yield break;
	}

	/// <summary>
	/// A closing result of 0 clears PlayingTournamentLevel and sends the player back to the map.
	/// Any other result simply returns control to the startup sequence.
	/// </summary>
	private IEnumerator ShowSubmitScoreView()
	{
		UIViewManager.UIViewStateGeneric<TournamentSubmitScoreView> viewState = UIViewManager.Instance.ShowView<TournamentSubmitScoreView>(new object[0]);
		yield return viewState.WaitForClose();
		if ((int)viewState.ClosingResult == 0)
		{
			ManagerRepository.Get<TournamentManager>().PlayingTournamentLevel = false;
			TransitionAnimation.TransitionToView<MapView>(new object[0]);
		}
	}

	/// <summary>
	/// If the player does not leave for the map and the cloud result is ready, the tournament is
	/// ended here, and the dots and avatar are rebuilt to match the new state.
	/// </summary>
	private IEnumerator ShowTournamentEndedView()
	{
		UIViewManager.UIViewStateGeneric<TournamentEndedView> viewState = UIViewManager.Instance.ShowView<TournamentEndedView>(new object[0]);
		yield return viewState.WaitForClose();
		if ((int)viewState.ClosingResult == 0)
		{
			ManagerRepository.Get<TournamentManager>().PlayingTournamentLevel = false;
			TransitionAnimation.TransitionToView<MapView>(new object[0]);
			// Leaving for the map ends the startup sequence here, so no level starts.
			this.tournamentFiber.Terminate();
		}
		else if (ManagerRepository.Get<TournamentCloudManager>().IsTournamentResultReady)
		{
			// Rewards are granted only if this result has not been presented before, so showing
			// the same result a second time grants nothing.
			bool giveRewards = !ManagerRepository.Get<TournamentCloudManager>().TournamentResultPreviouslyPresented;
			yield return ManagerRepository.Get<TournamentManager>().EndTournament(giveRewards);
			// Clearing the index makes the rest of startup go through the select flow instead of
			// starting a level.
			this.levelToShowAtStartup = -1;
			this.SetUpLevelDots();
			this.UpdateAvatarsFromFacebook();
			this.UpdatePlayerAvatar(0);
		}
	}

	private IEnumerator RunStartupSequence()
	{
		yield return TransitionAnimation.AnimateOut(true);
		UIViewManager.UIViewState buttonsView = UIViewManager.Instance.ShowView<TournamentViewButtons>(new object[0]);
		if (ManagerRepository.Get<TournamentCloudManager>().TournamentJoined)
		{
			if (ManagerRepository.Get<TournamentCloudManager>().TournamentEnded)
			{
				yield return this.ShowTournamentEndedView();
			}
			else
			{
				// Refreshes cloud state on the shared pool without waiting, so startup continues
				// with the state it already has.
				FiberCtrl.Pool.Run(ManagerRepository.Get<TournamentCloudManager>().Update(), false);
			}
		}
		if (this.levelToShowAtStartup == -1)
		{
			if (!ManagerRepository.Get<TournamentCloudManager>().TournamentJoined)
			{
				bool continueFlow = true;
				// The callback reports false when the player left for the map; in that case the
				// sequence ends before the tutorial or any level start.
				yield return this.ShowTournamentSelectView(delegate(bool result)
				{
					continueFlow = result;
				});
				if (!continueFlow)
				{
					yield break;
				}
				if (this.rank == TournamentRank.Bronze)
				{
					this.showTutorial = true;
				}
			}
			else if (ManagerRepository.Get<TournamentManager>().PersistedUnsubmittedScore != null)
			{
				yield return this.ShowSubmitScoreView();
			}
			if (ManagerRepository.Get<TournamentManager>().UserCompletedTournament)
			{
				if (!this.HasTournamentCompletedViewBeenShown)
				{
					this.HasTournamentCompletedViewBeenShown = true;
					yield return UIViewManager.Instance.ShowView<TournamentCompletedView>(new object[0]).WaitForClose();
				}
			}
			else
			{
				this.HasTournamentCompletedViewBeenShown = false;
			}
		}
		if (this.showTutorial && this.tutorial.Count > 0)
		{
			// Shown once: a later startup on this view does not show it again.
			this.showTutorial = false;
			// Adds the countdown's parent as a mask object of the third tutorial step, when there is one.
			GameObject countdownParent = ((TournamentViewButtons)buttonsView.View).countdown.transform.parent.gameObject;
			if (this.tutorial.Count > 2)
			{
				this.tutorial[2].maskObjects.Add(countdownParent);
			}
			this.SetTutorialText();
			// The tutorial list is the only parameter. The view is not awaited, so a level start
			// below can follow straight away.
			UIViewManager.Instance.ShowView<TournamentTutorialMessage>(new object[]
			{
				this.tutorial
			});
		}
		if (this.levelToShowAtStartup > -1)
		{
			// With zero or fewer lives, NoMoreLivesView is shown instead of the level. DotClicked
			// applies the same check.
			if (ManagerRepository.Get<TournamentManager>().GetNumberOfLives() <= 0)
			{
				UIViewManager.Instance.ShowView<NoMoreLivesView>(new object[]
				{
					true
				});
			}
			else
			{
				// Builds the same flow parameters as DotClicked, using the index passed in at
				// load.
				TournamentLevelDatabase levelDatabase = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<TournamentLevelDatabase>((MapIdentifier)"Tournament");
				LevelProxy tournamentLevel = levelDatabase.GetTournamentLevel(this.levelToShowAtStartup);
				GameFlow.StartNewGameFlow(new GameFlow.LevelFlowParameters
				{
					levelProxy = tournamentLevel,
					levelIndex = this.levelToShowAtStartup,
					titleText = L.Get("Tournament Level"),
					numberOfStars = ManagerRepository.Get<TournamentManager>().GetStarsForDot(this.levelToShowAtStartup),
					previousPoints = ManagerRepository.Get<TournamentManager>().GetScoreForDot(this.levelToShowAtStartup),
					levelType = GameFlow.LevelType.Tournament
				}, null);
			}
		}
	}

	/// <summary>
	/// The optional first parameter is cast straight to int, so it must be a boxed int. Dots are
	/// built before unused assets are unloaded and a collection is forced.
	/// </summary>
	protected override void ViewLoad(object[] parameters)
	{
		if (parameters.Length > 0)
		{
			this.levelToShowAtStartup = (int)parameters[0];
		}
		this.Initialize();
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Rebuilds the dots only while the tournament is active.
	/// </summary>
	public void TournamentStateUpdatedHandler()
	{
		if (ManagerRepository.Get<TournamentCloudManager>().TournamentActive)
		{
			this.SetUpLevelDots();
		}
	}

	/// <summary>
	/// Only a player who has joined gets the restart into the ended-tournament flow.
	/// </summary>
	public void TournamentEndedHandler()
	{
		if (ManagerRepository.Get<TournamentCloudManager>().TournamentJoined)
		{
			FiberCtrl.Pool.Run(this.TournamentEndedHandlerCr(), false);
		}
	}

	/// <summary>
	/// Instantiates one dot at the local origin of each position, giving it DotId equal to that
	/// position's index. Each call appends to levelDots, and ViewLoad calls it once.
	/// </summary>
	private void Initialize()
	{
		this.cloudClient = ManagerRepository.Get<CloudClient>();
		// Every path in this view that returns to the map clears this flag again.
		ManagerRepository.Get<TournamentManager>().PlayingTournamentLevel = true;
		this.ChangeBackground();
		for (int i = 0; i < this.levelDotsPositions.Count; i++)
		{
			Transform dotPosition = this.levelDotsPositions[i];
			TournamentDot tournamentDot = UnityEngine.Object.Instantiate<TournamentDot>(this.dotPrefab);
			tournamentDot.transform.parent = dotPosition;
			tournamentDot.transform.localPosition = Vector3.zero;
			this.levelDots.Add(tournamentDot);
			tournamentDot.DotId = i;
		}
	}

	/// <summary>
	/// Reads the rank before choosing the background. The three subscriptions made here are removed
	/// in ViewWillDisappear. The avatar and dots are set up only while the tournament is active.
	/// </summary>
	protected override void ViewWillAppear()
	{
		this.rank = ManagerRepository.Get<TournamentManager>().GetCurrentRank();
		this.ChangeBackground();
		this.cloudClient.FriendsAndSettingsSynced += new Action(this.UpdateAvatarsFromFacebook);
		ManagerRepository.Get<TournamentCloudManager>().TournamentStateUpdatedEvent += new Action(this.TournamentStateUpdatedHandler);
		ManagerRepository.Get<TournamentCloudManager>().TournamentEndedEvent += new Action(this.TournamentEndedHandler);
		if (ManagerRepository.Get<TournamentCloudManager>().TournamentActive)
		{
			this.avatar.Initialize(new MapAvatarDataProvider(this.cloudClient, ManagerRepository.Get<VipManager>()), this.cloudClient.CachedMe, null);
			this.SetUpLevelDots();
			this.UpdateAvatarsFromFacebook();
			this.UpdatePlayerAvatar(0);
		}
	}

	protected override void ViewDidAppear()
	{
		this.tournamentFiber.Start(this.RunStartupSequence());
		ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Database.Sounds.MenuMusic);
	}

	protected override void ViewWillDisappear()
	{
		this.cloudClient.FriendsAndSettingsSynced -= new Action(this.UpdateAvatarsFromFacebook);
		ManagerRepository.Get<TournamentCloudManager>().TournamentStateUpdatedEvent -= new Action(this.TournamentStateUpdatedHandler);
		ManagerRepository.Get<TournamentCloudManager>().TournamentEndedEvent -= new Action(this.TournamentEndedHandler);
		this.tournamentFiber.Terminate();
		this.animationFiber.Terminate();
	}

	/// <summary>
	/// Moves the avatar and the flash under dotPool and copies the highest unlocked dot's local
	/// position onto both, with the flash one unit lower in z. For example, a position of (120, 40,
	/// 5) puts the avatar at (120, 40, 0) and the flash at (120, 40, -1). With -1, meaning nothing
	/// is unlocked, both keep their current positions.
	/// </summary>
	private void UpdatePlayerAvatar(int overrideId = 0)
	{
		this.avatar.transform.parent = this.dotPool;
		this.avatar.SetVIP(ManagerRepository.Get<VipManager>().UserIsVip());
		this.flashAtCurrentLevel.transform.parent = this.dotPool;
		Vector3 avatarPosition = Vector3.zero;
		int highestUnlockedLevel = ManagerRepository.Get<TournamentManager>().GetHighestUnlockedLevel();
		if (highestUnlockedLevel > -1)
		{
			avatarPosition = this.levelDotsPositions[highestUnlockedLevel].localPosition;
			avatarPosition.z = 0f;
			this.avatar.transform.localPosition = avatarPosition;
			this.flashAtCurrentLevel.transform.localPosition = avatarPosition - new Vector3(0f, 0f, 1f);
		}
	}

	/// <summary>
	/// Refreshes the portrait only when the Facebook session is valid. It also runs on every
	/// FriendsAndSettingsSynced event while the view is shown.
	/// </summary>
	private void UpdateAvatarsFromFacebook()
	{
		if (!ManagerRepository.Get<FacebookClient>().IsSessionValid)
		{
			return;
		}
		this.avatar.UpdatePortrait();
	}

	/// <summary>
	/// The rank changes at once, but the background only swaps once the screen has been darkened by
	/// the fade.
	/// </summary>
	public void ChangeTournamentRank(TournamentRank newRank, float duration)
	{
		this.rank = newRank;
		this.animationFiber.Start(this.ChangeTournamentRankCr(duration));
	}

	private IEnumerator ChangeTournamentRankCr(float duration)
	{
		// Each step lerps from the current alpha toward 1 by t, darkening over half the duration.
		// The background is then swapped while the screen is dark, and the same lerp toward 0
		// clears it over the full duration.
		yield return FiberAnimation.Animate(duration / 2f, delegate(float t)
		{
			this.transitionBlackness.Alpha = Mathf.Lerp(this.transitionBlackness.Alpha, 1f, t);
		});
		this.ChangeBackground();
		yield return FiberAnimation.Animate(duration, delegate(float t)
		{
			this.transitionBlackness.Alpha = Mathf.Lerp(this.transitionBlackness.Alpha, 0f, t);
		});
	}

	/// <summary>
	/// Deactivates every background and then activates one by rank. Any rank outside the switch
	/// keeps index 0.
	/// </summary>
	private void ChangeBackground()
	{
		foreach (GameObject background in this.backgrounds)
		{
			background.SetActive(false);
		}
		int backgroundIndex = 0;
		switch (this.rank)
		{
		case TournamentRank.None:
		case TournamentRank.Bronze:
			backgroundIndex = 0;
			break;
		case TournamentRank.Silver:
			backgroundIndex = 1;
			break;
		case TournamentRank.Gold:
			backgroundIndex = 2;
			break;
		}
		this.backgrounds[backgroundIndex].SetActive(true);
	}

	/// <summary>
	/// Passes this view to the select view. A closing result of 0 leaves for the map and reports
	/// false to the callback; any other result rebuilds the dots and avatar and reports true.
	/// </summary>
	private IEnumerator ShowTournamentSelectView(Action<bool> continueFlow)
	{
		UIViewManager.UIViewStateGeneric<TournamentSelectView> viewState = UIViewManager.Instance.ShowView<TournamentSelectView>(new object[]
		{
			this
		});
		yield return viewState.WaitForClose();
		bool continueStartup = true;
		if ((int)viewState.ClosingResult == 0)
		{
			continueStartup = false;
			ManagerRepository.Get<TournamentManager>().PlayingTournamentLevel = false;
			TransitionAnimation.TransitionToView<MapView>(new object[0]);
		}
		else
		{
			this.SetUpLevelDots();
			this.UpdateAvatarsFromFacebook();
			this.UpdatePlayerAvatar(0);
		}
		if (continueFlow != null)
		{
			continueFlow(continueStartup);
		}
	}

	/// <summary>
	/// Wires each dot's button to call DotClicked on this game object by method name, so renaming
	/// DotClicked silently breaks dot clicks.
	/// </summary>
	private void SetUpLevelDots()
	{
		for (int i = 0; i < this.levelDots.Count; i++)
		{
			this.levelDots[i].Initialize(i);
			this.levelDots[i].GetButton().receiver = base.gameObject;
			this.levelDots[i].GetButton().methodName = "DotClicked";
		}
	}

	/// <summary>
	/// Clicks are ignored while the tournament is inactive or the dot is locked. Lives are checked
	/// before the dot, so a locked dot clicked with no lives still shows NoMoreLivesView.
	/// </summary>
	private void DotClicked(UIEvent e)
	{
		if (!ManagerRepository.Get<TournamentCloudManager>().TournamentActive)
		{
			return;
		}
		Database.Sounds.buttonTap.Play();
		if (ManagerRepository.Get<TournamentManager>().GetNumberOfLives() <= 0)
		{
			UIViewManager.Instance.ShowView<NoMoreLivesView>(new object[]
			{
				true
			});
			return;
		}
		TournamentDot dot = e.sender.GetComponent<TournamentDot>();
		if (!dot.IsUnlocked)
		{
			return;
		}
		int dotId = dot.DotId;
		TournamentLevelDatabase levelDatabase = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<TournamentLevelDatabase>((MapIdentifier)"Tournament");
		LevelProxy tournamentLevel = levelDatabase.GetTournamentLevel(dotId);
		GameFlow.StartNewGameFlow(new GameFlow.LevelFlowParameters
		{
			levelProxy = tournamentLevel,
			levelIndex = dotId,
			titleText = L.Get("Tournament Level"),
			numberOfStars = ManagerRepository.Get<TournamentManager>().GetStarsForDot(dotId),
			previousPoints = ManagerRepository.Get<TournamentManager>().GetScoreForDot(dotId),
			levelType = GameFlow.LevelType.Tournament
		}, null);
	}

	private void UpdateLevelIcons()
	{
		foreach (TournamentDot dot in this.levelDots)
		{
			dot.UpdateUI();
		}
	}

	/// <summary>
	/// Sets localized messages on up to the first four steps; any step index beyond the list's
	/// count is skipped.
	/// </summary>
	private void SetTutorialText()
	{
		if (this.tutorial.Count > 0)
		{
			this.tutorial[0].message = L.Get("Prrr! Welcome to the tournament. Play like a champion! ");
		}
		if (this.tutorial.Count > 1)
		{
			this.tutorial[1].message = L.Get("There are six levels in this tournament...");
		}
		if (this.tutorial.Count > 2)
		{
			this.tutorial[2].message = L.Get("You have until the time runs out to score as many points as you can!");
		}
		if (this.tutorial.Count > 3)
		{
			this.tutorial[3].message = L.Get("Good luck hunting one of the amazing prizes! Prrr!");
		}
	}
}
