/*
 * Holds the game's sound references as serialized fields on an asset, and picks victory music. Two
 * lists of MultiTrack, intro and victory, are saved with the asset, and a bundle of extra victory
 * songs can be attached at run time through AddVictorySongBundle. GetRandomVictoryMultiTrack
 * merges the bundle's songs with the victory list. It then draws from an in-memory pool of ids in
 * which each track appears as many times as its probability rounds up to, so state carries over
 * between calls. GetAllMultiTracks and GetTrackById look only at the two saved lists and never at
 * the bundle.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

public class SoundDatabase : ScriptableObject 
{
    [GUIHeader("CinematicIntro")]
    public SoundDefinition cinematicIntro;
    public SoundDefinition odieBarkFar;
    public SoundDefinition odieBarkNear;
    public SoundDefinition odieGasp;
    public SoundDefinition clockAlarm;
    public SoundDefinition clockSmash;
    public SoundDefinition valvavanSnoring;
    public SoundDefinition bookPageTurn;
    public SoundDefinition clockTick;
    public SoundDefinition startButtonSwitch;
    public SoundDefinition secondScene;
    public SoundDefinition basketValvavanHit;
    public SoundDefinition squeakTakesBasket;
    public SoundDefinition squeakLevelDots;

    [GUIHeader("Gameplay")]
    public SoundDefinition iceDragOver;
    public SoundDefinition iceHit;
    public SoundDefinition iceClear;
    public SoundDefinition foodPop;
    public SoundDefinition foodSelect;
    public SoundDefinition powerPieceRelease;
    public SoundDefinition powerFoodCreate;
    public SoundDefinition powerFoodStored;
    public SoundDefinition powerFoodActivated;
    public SoundDefinition levelComplete;
    public SoundDefinition chocolateRemove;
    public SoundDefinition endChain;
    public SoundDefinition landAfterDrop;
    public SoundDefinition spawnSnacktimeBonus;
    public SoundDefinition collectDropPiece;
    public SoundDefinition timeBombTick;
    public SoundDefinition rocketWick;
    public SoundDefinition DestroyerMonsterJump;
    [SerializeField]
    public SoundDefinition pieceJump;
    [SerializeField]
    public SoundDefinition jumperMonsterRecover;
    [SerializeField]
    public SoundDefinition jumperMonsterHit;
    [SerializeField]
    public SoundDefinition jumperMonsterDie;
    /// <summary>
    /// FormerlySerializedAs makes Unity load a value saved under the listed field name into this
    /// field, so assets saved with that name keep their reference.
    /// </summary>
    [SerializeField, FormerlySerializedAs("ketchupMove")]
    public SoundDefinition coffeeMove;
    [SerializeField, FormerlySerializedAs("ketchupLaugh")]
    public SoundDefinition coffeeLaugh;
    [SerializeField, FormerlySerializedAs("ketchupHit")]
    public SoundDefinition coffeeHit;
    public SoundDefinition freezerSpawnPiece;
    public SoundDefinition muffinActivated;
    public SoundDefinition ConveyorMove;

    [GUIHeader("Theater")]
    public SoundDefinition ValvavanWaffleHeart;
    public SoundDefinition ValvavanOnionClear;
    public SoundDefinition ValvavanFrozenPieceEat;
    public SoundDefinition ValvavanIceballCounter;
    public SoundDefinition CollectLasagna;
    public SoundDefinition SandwitchIngredientLand;
    public SoundDefinition NermalWaffle;
    public SoundDefinition JonLickIceCream;

    [GUIHeader("Boosters")]
    public SoundDefinition odieBite;
    public SoundDefinition multicolorMuffinAction;
    public SoundDefinition boosterActivated;
    public SoundDefinition ExtraMovesBooster;
    public SoundDefinition ExtraMovesCounter;
    public SoundDefinition ExtraMovesCounter1;
    public SoundDefinition ExtraMovesCounter2;
    public SoundDefinition ExtraMovesCounter3;
    public SoundDefinition ExtraMovesCounter4;
    public SoundDefinition ExtraMovesCounter5;
    public SoundDefinition pastryBagSplash;

    [GUIHeader("Feature Views")]
    public SoundDefinition UnlockFeature;
    public SoundDefinition LevelRushStart;
    public SoundDefinition OneLifeChallengeStart;
    public SoundDefinition TreasureHuntStart;
    public SoundDefinition StarTournamentStart;
    public SoundDefinition OneLifeChallengeLevelWin;
    public SoundDefinition OneLifeChallengeLevelFail;
    public SoundDefinition LevelRushReward;
    public SoundDefinition OneLifeChallengeReward;
    public SoundDefinition TreasureHuntReward;
    public SoundDefinition StarTournamentReward;
    public SoundDefinition LevelRushEnded;
    public SoundDefinition DailyQuestMissed;
    public SoundDefinition TournamentFinishedResult;

    [GUIHeader("UI")]
    public SoundDefinition buttonTap;
    public SoundDefinition buttonDismiss;
    public SoundDefinition buttonEngage;
    public SoundDefinition getStar;
    public SoundDefinition resultStar1;
    public SoundDefinition resultStar2;
    public SoundDefinition resultStar3;
    public SoundDefinition levelDotConfetti;
    public SoundDefinition levelFailedMusic;
    public SoundDefinition swooshObjectiveSlideBar;
    public SoundDefinition startLevelButton;
    public SoundDefinition boosterReceived;
    public SoundDefinition presentPopUp;
    public SoundDefinition collectPresent;
    public SoundDefinition shortOrchestra;
    public SoundDefinition popBubble;
    public SoundDefinition BombExplosion;
    public SoundDefinition resultScreenAfterStars;
    public SoundDefinition itemReceived;
    public SoundDefinition buyCoins;
    public SoundDefinition rippingSound;
    public SoundDefinition livesPop;
    public SoundDefinition ChestOpen;
    public SoundDefinition WindowExtraMoves;
    public SoundDefinition WindowStarterPack;
    public SoundDefinition WindowDailyQuestCompleted;
    public SoundDefinition SlideInPoints;
    public SoundDefinition SlideInWaffles;
    public SoundDefinition SlideInIce;
    public SoundDefinition SlideInOnion;
    public SoundDefinition SlideInLasagne;
    public SoundDefinition SlideInPieces;

    [GUIHeader("Map")]
    public SoundDefinition doodadSpawn;
    public SoundDefinition hitGround;

    [GUIHeader("Stream")]
    public SoundDefinition MainScreenMusic;
    public SoundDefinition MenuMusic;

    [GUIHeader("Gameplay")]
    public SoundDefinition GameplayMusicPoints;
    public SoundDefinition GameplayMusicWaffles;
    public SoundDefinition GameplayMusicIce;
    public SoundDefinition GameplayMusicOnion;
    public SoundDefinition GameplayMusicLasagna;
    public SoundDefinition GameplayMusicPieces;
    public SoundDefinition GameplayMusicDailyQuest;
    public SoundDefinition SnacktimeMusicPoints;
    public SoundDefinition SnacktimeMusicWaffles;
    public SoundDefinition SnacktimeMusicIce;
    public SoundDefinition SnacktimeMusicOnion;
    public SoundDefinition SnacktimeMusicLasagna;
    public SoundDefinition SnacktimeMusicPieces;

    [GUIHeader("Win")]
    public SoundDefinition Kick1Star;
    public SoundDefinition Kick2Stars;
    public SoundDefinition Kick3Stars;
    public SoundDefinition Kick3StarsNoFalls;
    public SoundDefinition HammerBell1Star;
    public SoundDefinition HammerBell2Stars;
    public SoundDefinition HammerBell3Stars;    

    [GUIHeader("Lose")]
    public SoundDefinition LevelFailThunderLoop;

    [GUIHeader("Shop")]
    public SoundDefinition ShopBackgroundMusic;
    
    /// <summary>
    /// Set only through AddVictorySongBundle, and a later call replaces it. As a private field
    /// without SerializeField it is not saved with the asset.
    /// </summary>
    private SoundBundleContainer victorySongsBundle;
    /// <summary>
    /// Both lists start empty rather than null on a new instance. They feed GetAllMultiTracks and
    /// GetTrackById, and victoryMultiTracks also feeds the random victory draw.
    /// </summary>
    public List<MultiTrack> introMultiTracks = new List<MultiTrack>();
    public List<MultiTrack> victoryMultiTracks = new List<MultiTrack>();
    /// <summary>
    /// The draw pool lives only in memory and persists across calls until it is empty or reset.
    /// </summary>
    private List<string> victoryTrackPool = new List<string>();

    /// <summary>
    /// Returns the same value on every read. As a getter-only property it is not serialized, so it
    /// cannot differ between assets.
    /// </summary>
    public float LarvaPitchInterval 
    { 
        get 
        {
            return 0.05f; 
        }
    }
    /// <summary>
    /// Also a fixed value that is not stored in the asset, so changing it means changing the code.
    /// </summary>
    public float LarvaPitchBase 
    { 
        get 
        {
            return 0.6f; 
        }
    }

    /// <summary>
    /// Passing null detaches the bundle, so later draws use only victoryMultiTracks.
    /// </summary>
    public void AddVictorySongBundle(SoundBundleContainer bundle)
    { 
        victorySongsBundle = bundle;
    }

    /// <summary>
    /// Builds a new list on each call, intro tracks first and then victory tracks. Callers may add
    /// or remove entries without touching the asset's lists, but the tracks are the same objects.
    /// Bundle songs are not included.
    /// </summary>
    public List<MultiTrack> GetAllMultiTracks()
    {
        List<MultiTrack> songs = new List<MultiTrack>();
        songs.AddRange(introMultiTracks);
        songs.AddRange(victoryMultiTracks);                

        return songs;
    }

    /// <summary>
    /// Draws without replacement from a weighted pool. With weights 2, 1 and 1, four calls return
    /// the first track twice and each other track once, in the order Shuffle leaves the pool, and
    /// the fifth call rebuilds the pool. At least one track must have a positive probability, or
    /// the pool stays empty and indexing it throws.
    /// </summary>
    public MultiTrack GetRandomVictoryMultiTrack()
    {
        // Bundle songs go in before the victory list, so when both hold the same id, the Find
        // during the draw resolves to the bundle's track.
        List<MultiTrack> songs = new List<MultiTrack>();

        if (victorySongsBundle != null)
        {
            songs.AddRange(victorySongsBundle.songList);
        }

        songs.AddRange(victoryMultiTracks); 

        // When the pool holds more ids than the tracks' weights add up to, it is thrown away and
        // rebuilt in this call. For example, weights 2, 1 and 1 give a full pool of four ids.
        int totalWeight = 0;
        foreach (MultiTrack track in songs)
        {
            // Negative probabilities count as zero and fractions round up, so 1.5 counts as 2.
            // This matches how many ids the rebuild loop below adds for that track.
            totalWeight += Mathf.CeilToInt(Mathf.Max(0, track.probability));
        }
        if (victoryTrackPool.Count > totalWeight)
        {
            victoryTrackPool.Clear();
        }
    
        if (victoryTrackPool.Count <= 0)
        {
            foreach (MultiTrack track in songs)
            {
                // The loop runs while i is below the raw probability. For 1.5 it adds the id at i
                // = 0 and 1, so twice, and for 0 or a negative value it adds none.
                for (int i = 0; i < track.probability; i++)
                {

                    victoryTrackPool.Add(track.Id);
                }
            }

            // Draws always take the front entry, so the order the pool has after this call decides
            // the sequence of picks until the next rebuild.
            victoryTrackPool.Shuffle();            
        }
            
        // The front id is matched against the current song set. If that id belongs to no current
        // track, Find returns null and reading picked.Id throws.
        MultiTrack picked = songs.Find(t => t.Id == victoryTrackPool[0]);
        // Remove deletes the first entry equal to the id, which is the one just read at index 0.
        // The pool therefore shrinks by one per call and is rebuilt once it is empty.
        victoryTrackPool.Remove(picked.Id);

        return picked;
    }

    /// <summary>
    /// Searches the intro tracks first, so an id present in both lists resolves to the intro track.
    /// Returns null when neither list has the id, and bundle songs are never found here.
    /// </summary>
    public MultiTrack GetTrackById(string id)
    {
        MultiTrack track = introMultiTracks.Find(t => t.Id == id);

        if (track == null)
        {
            track = victoryMultiTracks.Find(t => t.Id == id);
        }

        return track;
    }

}
