/*
 * Runs the title screen. On load it hides the title and the bottom buttons, starts the main-screen
 * music, and begins a manually stepped fiber that reveals the title and then the buttons; a
 * separate fiber hides the connect and info buttons once the player is logged in and registered.
 * Update keeps stepping the manual fiber and opens a quit dialog on Escape. Starting the game
 * either launches level 0 directly or fades to the map. The connect and info handlers share one
 * fiber, which is terminated together with the login fiber when the view disappears.
 */
using Fibers;
using UnityEngine;
using VelviNia.FacebookExtras;
using VelviNia.Foundation;
using ElraTro.Audio;
using VelviNia.PuzzleGame.MainLevels;

public class IntroView : UIView
{
    public float showTitleAfter = 20f;
    public float showButtonAfter = .5f;

    public AnimationCurve titleScaleCurve;
    public AnimationCurve buttonCurve;

    public GameObject startButton;
    public ViewAnimatorSlideIn bottomButtonsPivot;
    public GameObject connectButton;
    public GameObject infoButton;

    public Transform titlePivot;

    public UIButton devBegin;

    private Fiber connectionFiber = new Fiber();

    Fiber hideLoginButtonFiber = new Fiber();
    private FacebookLoginManager facebookLoginManager;

    Fiber fiber = new Fiber(FiberBucket.Manual);

    protected override void ViewLoad(object[] parameters)
    {
        bottomButtonsPivot.gameObject.SetActive(false);
        connectButton.SetActive(false);
        infoButton.SetActive(false);

        hideLoginButtonFiber.Step();

        titlePivot.gameObject.SetActive(false);

        facebookLoginManager = ManagerRepository.Get<FacebookLoginManager>();
        hideLoginButtonFiber.Start(HideLoginButtonCr());

        ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(null);
        ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Database.Sounds.MainScreenMusic);

        base.ViewLoad(parameters);

        // This manual-bucket fiber advances only when stepped; stepping it once here runs Animate
        // up to its first wait right away, and Update steps it every frame after that.
        fiber.Start(Animate());
        fiber.Step();

        // Lets the screen follow the device orientation, with both landscape sides allowed.
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.orientation = ScreenOrientation.AutoRotation;
        devBegin.gameObject.SetActive(false);
    }

    protected override void ViewWillDisappear()
    {
        hideLoginButtonFiber.Terminate();
        connectionFiber.Terminate();
    }

    void Update()
    {
        // Each qualifying Escape press starts its own quit-dialog coroutine on the shared pool.
        if (UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
            FiberCtrl.Pool.Run(AskToQuit());

        fiber.Step();
    }

    System.Collections.IEnumerator AskToQuit()
    {
        var vs = UIViewManager.Instance.ShowView<MessageBoxView>(L.Get("Quit Game"), L.Get("Do you want to quit playing ElraTro?"), L.Get("Quit"), L.Get("Cancel"));
        yield return vs.WaitForClose();
        // Only the Yes result quits; Cancel or any other way of closing just returns to the intro.
        if (vs.ClosingResult == MessageBoxView.Result.Yes)
            Application.Quit();
    }

    System.Collections.IEnumerator AnimateTitle(float wait)
    {
        // A title that is already visible is not animated again.
        if (titlePivot.gameObject.activeInHierarchy)
            yield break;
        yield return FiberHelper.Wait(wait, FiberHelper.WaitFlag.StopOnMouseDown);

        titlePivot.gameObject.SetActive(true);
        yield return FiberAnimation.ScaleTransform(titlePivot, Vector3.zero, Vector3.one, titleScaleCurve);
    }

    System.Collections.IEnumerator AnimateButton(float wait)
    {
        // Connect and info show only while the player is not logged in and registered;
        // HideLoginButtonCr hides them later if that changes.
        connectButton.SetActive(!facebookLoginManager.IsLoggedInAndUserRegistered);
        infoButton.SetActive(!facebookLoginManager.IsLoggedInAndUserRegistered);
        yield return FiberHelper.Wait(wait, FiberHelper.WaitFlag.StopOnMouseDown);

        bottomButtonsPivot.gameObject.SetActive(true);
        yield return bottomButtonsPivot.AnimateIn();
    }

    System.Collections.IEnumerator Animate()
    {
        bottomButtonsPivot.gameObject.SetActive(false);
        titlePivot.gameObject.SetActive(false);
        // Title and buttons run one after the other: with the defaults, the title waits 20 seconds
        // and scales up from zero, then the buttons wait 0.5 seconds and slide in.
        yield return FiberHelper.RunSerial(
            AnimateTitle(showTitleAfter),
            AnimateButton(showButtonAfter)
        );
    }

    void StartGameDev(UIEvent e)
    {
    }

    void StartGame(UIEvent e)
    {
        FiberCtrl.Pool.Run(StartGameCr());
    }

    System.Collections.IEnumerator StartGameCr(bool forceFacebookLoginOnWebPlayer = true)
    {
        // The interstitial runs on its own pool fiber and is not waited for, so the game start
        // continues at once.
        FiberCtrl.Pool.Run(ManagerRepository.Get<AdManager>().ShowStartSessionInterstitial());

        ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(null);
        Database.Sounds.shortOrchestra.Play();

        // A farthest unlocked index of 0 means only the first level is open, so that level starts
        // directly with an empty booster list and no level-start view; a DisplayName of 1, for
        // example, gives the title Level 1.
        if (MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex() == 0)
        {
            var boosters = new System.Collections.Generic.List<StartBoosterType>();
            LevelProxy levelProxy = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main").GetLevel(0);

            GameFlow.StartNewGameFlow(new GameFlow.NormalGameFlowData()
            {
                levelProxy = levelProxy,
                titleText = string.Format(L.Get("Level {0}"), levelProxy.DisplayName),
                numberOfStars = levelProxy.Stars,
                previousPoints = levelProxy.Points,
                levelType = GameFlow.LevelType.Normal,
                boosters = boosters,
                skipLevelStartupView = true,
            }, null);
        }
        else
        {            
            UIViewManager.Instance.FadeAndSwitchView<MapView>();
        }
        yield break;
    }

    void ConnectButtonClicked(UIEvent e)
    {
        connectionFiber.Start(ConnectToFacebook());
    }

    System.Collections.IEnumerator ConnectToFacebook()
    {
        // Skips the login flow when the player is already logged in and registered.
        if (facebookLoginManager.IsLoggedInAndUserRegistered)
            yield break;

        yield return facebookLoginManager.EnsureLoggedInAndUserRegistered();
    }

    void ShowFacebookInfoView(UIEvent e)
    {
        // Shares connectionFiber with the connect button, so ViewWillDisappear terminates both
        // flows together.
        connectionFiber.Start(ShowFacebookInfoViewCr());
    }
    System.Collections.IEnumerator ShowFacebookInfoViewCr()
    {
        var vs = UIViewManager.Instance.ShowView<PlayWithFriendsView>();
        yield return vs.WaitForClose();
    }

    System.Collections.IEnumerator HideLoginButtonCr()
    {
        // Polls once per frame until login and registration are done, then hides both buttons and
        // ends; ViewWillDisappear terminates it otherwise.
        while (true)
        {
            if (facebookLoginManager.IsLoggedInAndUserRegistered)
            {
                connectButton.SetActive(false);
                infoButton.SetActive(false);
                yield break;
            }
            yield return null;
        }
    }
}
