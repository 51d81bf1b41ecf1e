/*
 * Sets up the gameplay stage for a level session. Initialize stores the component as the static
 * Instance, copies the scene prefab that matches the level's goal type under the scene pivot, and
 * configures the Valvavan actor. While the first-time user experience runs, it also spawns a
 * basket, which the two first-level coroutines animate together with the actors and sounds.
 * Initialize must run before CollectPivot, CurrentScene or the end animation are used, because
 * they all rely on the chosen scene.
 */
using UnityEngine;
using ElraTro.Audio;
using VelviNia.Foundation;

public class GameplayTheater : MonoBehaviour
{
    [SerializeField]
    private GameObject piecesSpawnPosition;

    [SerializeField]
    private ValvavanActor valvavan;

    [SerializeField]
    private Transform scenesPivot;

    [SerializeField]
    private GameplayTheaterScene[] scenes;

    [SerializeField]
    private SkeletonAnimation basket;
    [SerializeField]
    private Transform basketPivot;

    [SerializeField]
    private Transform collectPivot;

    private GameplayTheaterScene currentScene;

    private SkeletonAnimation basketInstance;

    static public GameplayTheater Instance { get; private set; }
    public GameObject PiecesSpawnPosition { get { return piecesSpawnPosition; } }
    public LevelSession Session { get; private set; }
    public Level Level { get { return Session.Level; } }
    public Transform CollectPivot
    {
        get
        {
            // Waffle-removal levels collect into a pivot owned by their scene, so the current
            // scene is cast to SpecialTilesTheaterScene here; every other goal type uses the
            // serialized collect pivot.
            if (currentScene.GoalType == GoalType.RemoveWaffles)
                return ((SpecialTilesTheaterScene)currentScene).CollectWafflePivot;
            return collectPivot;
        }
    }

    public ValvavanActor Valvavan { get { return valvavan; } }
    public GameplayTheaterScene CurrentScene { get { return currentScene; } }

    public void Initialize(LevelSession gameSession)
    {
        Instance = this;
        Session = gameSession;

        // Assign the theater scene we should use.
        var goalType = GoalType.Points;
        // If reading the level's goal type throws, the Points default is kept so a scene can still
        // be chosen.
        try
        {
            goalType = Session.Level.goalType;
        }
        catch (System.Exception)
        {
        }
        for (int i = 0; i < scenes.Length; i++)
        {
            var scene = scenes[i];
            // Only the first scene with a matching goal type is copied; parenting with
            // worldPositionStays false and then zeroing the local position puts the copy exactly
            // on scenesPivot.
            if (scene.GoalType == goalType)
            {
                currentScene = Instantiate(scene);
                currentScene.transform.SetParent(scenesPivot, false);
                currentScene.transform.localPosition = Vector3.zero;
                break;
            }
        }

        // Initialize
        currentScene.Initialize();
        valvavan.SetValvavanSpine(goalType);

        // The basket exists only during the first-time user experience, and both first-level
        // animations play on it.
        if (ManagerRepository.Get<FirstTimeUserExperienceManager>().IsRunning)
        {
            basketInstance = Instantiate(basket);
            basketInstance.transform.SetParent(basketPivot);
            basketInstance.transform.localPosition = Vector3.zero;
        }
    }

    // 'Events'
    // ------------------------------
    public void OnObjectiveSlideInShown(GoalType goalType)
    {
        valvavan.PlayBannerIntro(goalType);
    }

    public void OnObjectiveSlideInHidden(GoalType goalType)
    {
        valvavan.PlayBannerOut(goalType);
    }

    // ------------------------------
    public System.Collections.IEnumerator FirstLevelStartAnimation()
    {
        if (!ManagerRepository.Get<FirstTimeUserExperienceManager>().IsRunning)
            yield break;

        SpineExtensions.PlayAnimation(basketInstance, 0, "basket_open", false, false);
        Valvavan.PlayOpenBasket();
        // The hit sound plays 1.1 seconds after the basket open animation and Valvavan's reaction
        // start.
        yield return FiberHelper.Wait(1.1f);
        Database.Sounds.basketValvavanHit.Play();
    }

    public System.Collections.IEnumerator FirstLevelEndAnimation()
    {
        // Uses the basket made in Initialize, so call this only while the first-time experience
        // runs; it lasts about 2.7 seconds (0.2 before the sound, 2.5 after) plus one frame.
        SpineExtensions.PlayAnimation(basketInstance, 0, "squeak", false, false);
        valvavan.PlayReactBasket();
        currentScene.SceneActor.PlayReactBasket();

        yield return FiberHelper.Wait(0.2f);
        Database.Sounds.squeakTakesBasket.Play();
        yield return FiberHelper.Wait(2.5f);

        yield return null;
    }
}
