/*
 * A map decoration that stays hidden behind a question-mark slab until the player reaches the
 * level that unlocks its booster or feature, then reveals its objects and character. Unlock state
 * is stored in player prefs per type and value, so it survives restarts. CheckUnlockStatus decides
 * when to set it, and ToggleUnlockedStatus applies it either instantly or through
 * PlayUnlockAnimation. Start sets the locked look, then checks again on game events, after the
 * first-play animation and on click. infoFiber runs the bubble and unlock coroutines, and
 * dropFiber runs the slab drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.Validation;
using UnityEngine;

public class MapPowerUpDoodad : MonoBehaviour
{
    public enum UnlockType
    {
        Booster,
        Feature
    }

    /// <summary>
    /// Horizontal half-width used to keep the info bubble inside the map.
    /// </summary>
    private const float MAX_MAP_X_VALUE = 160f;

    [SerializeField]
    private string idleAnimation = "idle";
    [SerializeField]
    private bool playRandomAnimation = true;
    [SerializeField]
    private MapPowerUpDoodad.UnlockType unlockType;
    [SerializeField]
    private StartBoosterType powerUpType;
    [SerializeField]
    private FeatureType featureType;
    [SerializeField]
    private Transform questionMarkSlab;
    [SerializeField]
    private Transform infoBubble;
    [SerializeField]
    private UILabel titleLable;
    [SerializeField]
    private UILabel bodyLabel;
    [SerializeField]
    private UILabel levelRequirementLabel;
    [SerializeField, OptionalSerializedField]
    private SkeletonAnimation character;
    [SerializeField]
    private GameObject characterPivot;
    [SerializeField]
    private List<SkeletonAnimation> animations;
    [SerializeField]
    private List<GameObject> objectsToReveal;
    [SerializeField]
    private GameObject objectPivot;
    [SerializeField]
    private ParticleEffect poof;

    private bool canInteractWithDoodads;
    private bool playIdleAnimation = true;

    private int LevelToReach
    {
        get
        {
            return this.unlockType == UnlockType.Booster
                ? Database.ProgressDatabase.GetUnlockLevelForBooster(this.powerUpType)
                : GameFeaturesManager.GetUnlockLevelForGameFeature(this.featureType);
        }
    }

    private bool LevelReached
    {
        // Compares against the farthest unlocked level, not the farthest completed one.
        get { return MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= this.LevelToReach; }
    }

    private bool IsUnlocked
    {
        get
        {
            // Keys join a prefix with the enum's name, so booster type X is stored under
            // "MapUnlockedBoosterX". A missing key reads as locked.
            return this.unlockType == UnlockType.Booster
                ? SynetroPlayerPrefs.GetBool("MapUnlockedBooster" + this.powerUpType, false)
                : SynetroPlayerPrefs.GetBool("MapUnlockedFeature" + this.featureType, false);
        }
        set
        {
            if (this.unlockType == UnlockType.Booster)
            {
                SynetroPlayerPrefs.SetBool("MapUnlockedBooster" + this.powerUpType, value);
            }
            else
            {
                SynetroPlayerPrefs.SetBool("MapUnlockedFeature" + this.featureType, value);
            }
        }
    }

	private void Start ()
    {
        //First we clamp the resting position for the info-bubble within the map.
        Vector3 infoBubblePosition = this.infoBubble.position;
        // Keeps x within -160 to 160; x = 175 becomes 160.
        infoBubblePosition.x = Mathf.Clamp(infoBubblePosition.x, -MAX_MAP_X_VALUE, MAX_MAP_X_VALUE);
        this.infoBubble.position = infoBubblePosition;

        // When the configured idle animation is not in the skeleton, the character's current
        // animation name is used instead.
        if (this.character != null && this.character.skeleton.Data.FindAnimation(this.idleAnimation) == null)
        {
            this.idleAnimation = this.character.AnimationName;
        }

        // Handlers are subscribed only in play mode, while OnDestroy removes them unconditionally.
        if (Application.isPlaying)
        {
            ManagerRepository.Get<GameEventManager>().OnGameEvent += this.HandleGameEvent;
            FirstPlayAnimation.OnCompleted += this.OnFirstPlayAnimationCompleted;
        }

        this.SetBubbleText();
        this.SetDefaultState();

        // The startup check runs only once more than two levels are completed;
        // OnFirstPlayAnimationCompleted covers the earlier case.
        if (MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber() > 2)
        {
            this.CheckUnlockStatus(false);
        }

        // Hiding the doodads on the map, or a running first-time experience, hides the slab that
        // SetDefaultState just showed.
        if (!MapView.ShowDoodads)
        {
            this.questionMarkSlab.gameObject.SetActive(false);
        }
        if (ManagerRepository.Get<FirstTimeUserExperienceManager>().IsRunning)
        {
            this.questionMarkSlab.gameObject.SetActive(false);
        }
	}

    private void OnFirstPlayAnimationCompleted()
    {
        // This uses >= 2 while Start uses > 2, so with exactly two completed levels the check
        // happens only here.
        if (MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber() >= 2)
        {
            this.questionMarkSlab.gameObject.SetActive(true);
            this.CheckUnlockStatus(false);
        }
    }

    public void DropDoodadAnimation(int atLevel)
    {
        // Only the doodad whose unlock level equals atLevel drops.
        if (atLevel != LevelToReach)
            return;
        
        dropFiber.Start(DropAnimationCr());
    }

    static public bool IsDroppingDoodad = false;

    IEnumerator DropAnimationCr()
    {
        // The flag is static, shared by every doodad. It is cleared both at the end and in the
        // OnExit callback.
        IsDroppingDoodad = true;
        
        questionMarkSlab.gameObject.SetActive(true);

        Vector3 pos = questionMarkSlab.localPosition;
        Vector3 scale = questionMarkSlab.localScale;

        // The callback restores the slab's saved local position and scale and clears the flag.
        yield return new Fiber.OnExit(()=>
        {
            questionMarkSlab.localPosition = pos;
            questionMarkSlab.localScale = scale;

            IsDroppingDoodad = false;
        });


       // The slab falls from 1000 units above its resting spot down to it over 0.3.
       yield return FiberAnimation.MoveLocalTransform(questionMarkSlab, questionMarkSlab.localPosition + Vector3.up * 1000, questionMarkSlab.localPosition, Database.Curves.itemDropCurce, 0.3f);

        // Squash target: 1.4 times wider and 0.7 times taller; a scale of (1,1,1) becomes
        // (1.4,0.7,1).
        Vector3 dropScale = new Vector3(scale.x * 1.4f, scale.y * 0.7f, scale.z);

        Database.Sounds.hitGround.Play();

        // The wobble curve drives t, and the lerps are unclamped, so curve values outside 0 to 1
        // push beyond the squash scale and the 10-unit dip.
        yield return FiberAnimation.Animate(0f, Database.Pieces.dropEndWobble,
            (t) =>
            {
                 questionMarkSlab.localScale = FiberAnimation.LerpNoClamp(scale, dropScale, t);
                 questionMarkSlab.localPosition = FiberAnimation.LerpNoClamp(pos, pos + Vector3.down * 10, t);
            });
       
        IsDroppingDoodad = false;
    }

    private void OnDestroy()
    {
		ManagerRepository.Get<GameEventManager>().OnGameEvent -= this.HandleGameEvent;
        FirstPlayAnimation.OnCompleted -= this.OnFirstPlayAnimationCompleted;
        this.infoFiber.Terminate();
	}

    private Fiber infoFiber = new Fiber();
    private Fiber dropFiber = new Fiber();

    void OnDisable()
    {
        dropFiber.Terminate();
    }

    private void HandleGameEvent(GameEvent e)
    {
        // Boosters check again when a level topology activates, features when a feature unlocks.
        if (e.type == GameEventType.LevelTopologyActivated && this.unlockType == UnlockType.Booster)
        {
            this.CheckUnlockStatus();
        }
        else if (e.type == GameEventType.FeatureUnlocked && this.unlockType == UnlockType.Feature)
        {
            this.CheckUnlockStatus();
        }
	}

    private void OnClicked(UIEvent e)
    {
        // Click priority: an unlocked doodad plays an animation; a reached but still locked one
        // tries to unlock; otherwise the bubble shows, unless it is already running.
        if (this.canInteractWithDoodads)
        {
            this.PlayRandomAnimation();
        }
        else if (this.LevelReached)
        {
            this.CheckUnlockStatus();
        }
        else if (this.infoFiber.IsTerminated)
        {
            this.infoFiber.Start(this.ShowBubble());
        }
    }

    private void CheckUnlockStatus(bool fromUnlockEventOrClicked = true)
    {
        bool playUnlockAnimation = false;

        if (!this.IsUnlocked)
        {
            int newestLevel = MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber();
            // Events and clicks unlock only on exact equality and then play the animation, while
            // passive checks unlock only once strictly past. With LevelToReach 10, an event at
            // farthest level 10 unlocks with animation; at startup, 10 stays locked and 11 unlocks
            // silently.
            bool shouldUnlockDoodad = fromUnlockEventOrClicked ? newestLevel == this.LevelToReach : newestLevel > this.LevelToReach;
            if (shouldUnlockDoodad)
            {
                this.IsUnlocked = true;
                if (fromUnlockEventOrClicked)
                {
                    playUnlockAnimation = true;
                }
            }
        }

        // Runs even when the doodad was already unlocked, so the revealed state is applied without
        // animation.
        this.ToggleUnlockedStatus(playUnlockAnimation);
    }

    private void ToggleUnlockedStatus(bool playUnlockAnimation)
    {
        if (!this.IsUnlocked)
            return;

        if (playUnlockAnimation)
        {
            infoFiber.Start(this.PlayUnlockAnimation());
        }
        else
        {
            // IsUnlocked is true here, so this hides the slab, reveals the objects and allows
            // interaction.
            this.questionMarkSlab.gameObject.SetActive(!this.IsUnlocked);
            this.objectsToReveal.ForEach(o => o.SetActive(this.IsUnlocked));
            this.canInteractWithDoodads = this.IsUnlocked;
            this.infoBubble.gameObject.SetActive(false);
            this.PlayRandomAnimation();
        }
    }

    private void SetBubbleText()
    {
        string title = this.unlockType == UnlockType.Booster ? L.Get("Unlock Booster") : L.Get("Unlock Feature");
        this.titleLable.text = title;
        this.bodyLabel.text = L.Get("Complete Level");
        // Shows the level to complete, one below the unlock level; an unlock level of 12 displays
        // 11.
        this.levelRequirementLabel.text = this.unlockType == UnlockType.Booster
            ? (Database.ProgressDatabase.GetUnlockLevelForBooster(this.powerUpType) - 1).ToString()
            : (GameFeaturesManager.GetUnlockLevelForGameFeature(this.featureType) - 1).ToString();
    }

    private void SetDefaultState()
    {
        this.questionMarkSlab.gameObject.SetActive(true);
        this.objectsToReveal.ForEach(o => o.SetActive(false));
        this.canInteractWithDoodads = false;
        this.infoBubble.gameObject.SetActive(false);
    }

    private IEnumerator PlayUnlockAnimation()
    {
        // Input stays off through the blink, reveal, scale-in and final wait, and comes back at
        // the end.
        UICamera.DisableInput();
        // One blink, whose fade from gray to white lasts half of blinkDuration, which is 0.25. The
        // 0.2 reduction only affects later blinks.
        int nrOfBlinks = 1;
        float blinkDuration = 0.5f;
        UIResourceQuad texture = questionMarkSlab.GetComponent<UIResourceQuad>();
        for (int i = 0; i < nrOfBlinks; i++)
        {
            yield return FiberAnimation.Animate(0.5f * blinkDuration, null, t =>
            {
                texture.Color = Color.Lerp(Color.gray, Color.white, t);
            });
            blinkDuration -= 0.2f;
        }

        this.questionMarkSlab.gameObject.SetActive(false);
        this.objectsToReveal.ForEach(o => o.SetActive(true));
        if (objectPivot)
        {
            objectPivot.SetActive(true);
        }
        this.canInteractWithDoodads = true;
        this.infoBubble.gameObject.SetActive(false);

        // The poof appears at the slab, takes this object's layer and is parented here while
        // keeping its world position.
        ParticleEffect smoke = Instantiate(poof, questionMarkSlab.position, questionMarkSlab.rotation);
        smoke.gameObject.SetLayerRecursively(gameObject.layer);
        smoke.transform.SetParent(transform, true);

        if (!ManagerRepository.Get<UserSettingsManager>().DisableSoundEffects)
        {
            Database.Sounds.doodadSpawn.Play();
        }

        if (this.character)
        {
            this.character.gameObject.SetActive(true);
            if (this.playIdleAnimation)
            {
                this.character.PlayAnimation(0, this.idleAnimation);
            }
        }

        if (this.objectPivot)
        {
            // The object pivot grows from zero to full scale over 0.5.
            this.objectPivot.transform.localScale = Vector3.zero;
            yield return FiberAnimation.ScaleTransform(objectPivot.transform, Vector3.zero, Vector3.one,
                Database.Curves.viewSlideIn, 0.5f);
        }

        yield return FiberHelper.Wait(1);

        UICamera.EnableInput();
    }

    private void PlayRandomAnimation()
    {
        if (!this.playRandomAnimation)
            return;
        if (!this.character) return;

        // Every animation except idle is a candidate. One is played once, then idle is queued to
        // loop.
        List<string> animations = new List<string>();
        foreach (Spine.Animation animation in character.skeleton.Data.Animations)
        {
            if (animation.Name != this.idleAnimation)
            {
                animations.Add(animation.Name);
            }
        }
        if (this.character)
        {
            if (animations.Count > 0)
            {
                this.character.PlayAnimation(0, animations[UnityEngine.Random.Range(0, animations.Count)], false);
            }
            if (this.playIdleAnimation)
            {
                // Queued with delay 0 on track 0, so the character returns to looping idle after
                // the random animation.
                this.character.state.AddAnimation(0, this.idleAnimation, true, 0.0f);
            }
        }
    }

    private IEnumerator ShowBubble()
    {
        // The OnExit callback hides the bubble.
        yield return new Fiber.OnExit(() => { this.infoBubble.gameObject.SetActive (false); });

        this.infoBubble.gameObject.SetActive(true);

        // The bubble scales in with duration 0, is held through Wait(2), then shrinks over 0.2.
        yield return FiberAnimation.ScaleTransform(infoBubble, Vector3.zero, Vector3.one, Database.Curves.viewScaleIn, 0.0f);

        yield return FiberHelper.Wait(2);

        yield return FiberAnimation.ScaleTransform(infoBubble, Vector3.one, Vector3.zero,
            Database.Curves.viewSlideOut, 0.2f);
    }
}
