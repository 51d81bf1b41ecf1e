/*
 * Drives one goal widget in two modes built on LevelGoalBase. As a pre-level objective, its labels
 * start transparent and later pop in with a shimmer and sparkles. As an in-game goal, it shows a
 * progress count and bar. Both modes read the current LevelSession for the goal type, target and
 * progress, and pick the icon sprite from the goal type. InitAsObjective must run before
 * PlayObjectiveAnimation, since the animation fades labels up from the zero alpha it sets.
 * Progress pulses and the objective animation share the inherited animFiber, while the waffle-goal
 * icon glow runs on its own fiber that OnDisable stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fibers;
using static Database;
using VelviNia.Foundation;

public class GoalRemoveItem : LevelGoalBase
{
    [SerializeField]
    private GameObject shimmer;

    [SerializeField]
    private ParticleSystem sparkles;

    [SerializeField]
    private UILabel[] objectsToHideAndShow;

    [SerializeField]
    private float highlightInterval;

    [SerializeField]
    private UISprite itemIcon;

    [SerializeField]
    private UISprite itemObjectiveIcon;

    [SerializeField]
    private ProgressBar progressBar;

    [SerializeField]
    private UIFilledSprite progressFill;

    [SerializeField]
    private UILabel goalAmount;

    [SerializeField]
    private bool playHighlightAnimation = true;

    [SerializeField]
    private int flashAmount = 16;

    /// <summary>
    /// Runs the repeating icon glow; it is started only for the RemoveWaffles goal type and
    /// terminated in OnDisable.
    /// </summary>
    private Fiber honeyHighlightFiber = new Fiber();

    public override void InitAsObjective()
    {
        base.InitAsObjective();
        LevelSession session = ManagerRepository.Get<LevelSession>();

        itemObjectiveIcon.SpriteName = Database.GoalsDatabase.GetInGameSpriteNameForGoalType(session.Level.goalType);
        shimmer.SetActive(false);
        sparkles.Stop();

        // Zero alpha here is the starting point that PlayObjectiveAnimationCr later lerps back to
        // white.
        for (int i = 0; i < this.objectsToHideAndShow.Length; i++)
        {
            var c = this.objectsToHideAndShow[i].Color;
            c.a = 0.0f;
            this.objectsToHideAndShow[i].Color = c;
        }
    }

    public override void InitAsGameGoal(ScoreBar.ScoreBarOrientation orientation)
    {
        var session = ManagerRepository.Get<LevelSession>();
        base.InitAsGameGoal(orientation);
        // A score goal shows only the formatted target, while every other type shows progress over
        // target, such as "3/10".
        if (session.Level.goalType == GoalType.MaximizeScore)
        {
            this.goalAmount.text = L.FormatNumber(session.GoalAmount);
        }
        else
        {
            this.goalAmount.text = string.Format("{0}/{1}", session.GoalProgress, session.GoalAmount);
        }

        this.itemIcon.SpriteName = Database.GoalsDatabase.GetInGameSpriteNameForGoalType(session.Level.goalType);

        if (session.Level.goalType == GoalType.RemoveWaffles)
        {
            honeyHighlightFiber.Start(this.HoneyHighlightAnimation());
        }
    }

    private void OnDisable()
    {
        this.honeyHighlightFiber.Terminate();
    }

    public override void PlayObjectiveAnimation()
    {
        animFiber.Start(this.PlayObjectiveAnimationCr());
    }

    private IEnumerator PlayObjectiveAnimationCr()
    {
        this.shimmer.SetActive(true);

        // The short wait lets the shimmer appear before the sparkles and the label pop start.
        yield return FiberHelper.Wait(0.15f);

        this.sparkles.Play();
        objectiveAmount.gameObject.SetActive(true);
        List<IEnumerator> animations = new List<IEnumerator>();
        for (int i = 0; i < this.objectsToHideAndShow.Length; i++)
        {
            // Each label starts at twice its current local scale and shrinks back to that scale
            // over 0.3 seconds.
            animations.Add(FiberAnimation.ScaleTransform(this.objectsToHideAndShow[i].transform, this.objectsToHideAndShow[i].transform.localScale * 2.0f, this.objectsToHideAndShow[i].transform.localScale, Curves.viewScaleIn, 0.3f));
        }

        // Lerps from the colour already set, so each step covers part of the remaining gap towards
        // opaque white.
        animations.Add(FiberAnimation.Animate(1.0f, t =>
        {
            for (int i = 0; i < this.objectsToHideAndShow.Length; i++)
            {
                this.objectsToHideAndShow[i].Color = Color.Lerp(this.objectsToHideAndShow[i].Color, Color.white, t);
            }
        }));

        // Scale and fade run together, and the coroutine ends only after all of them finish.
        yield return FiberHelper.RunParallel(animations.ToArray());
    }

    public override void UpdateUI()
    {
        LevelSession session = ManagerRepository.Get<LevelSession>();
        if (session.Level.goalType == GoalType.MaximizeScore)
        {
            this.goalAmount.text = L.FormatNumber(session.GoalAmount);
        }
        else
        {
            this.goalAmount.text = string.Format("{0}/{1}", session.GoalProgress, session.GoalAmount);
        }

        // Progress is a fraction of the target; for example, 3 of 6 gives 0.5.
        progressBar.Progress = (float)session.GoalProgress / session.GoalAmount;
        // The label grows with progress but never below 25: at 3 of 6 it is max(25, 20 + 5) = 25,
        // and at 6 of 6 it is 30.
        this.goalAmount.textHeight = UnityEngine.Mathf.Max(25f, 20f + 10.0f * ((float)session.GoalProgress / session.GoalAmount));
        this.goalAmount.MarkAsChanged();
    }

    public override void AnimateProgress(object context = null)
    {
        // Calls arriving while a pulse or the objective animation is running on animFiber are
        // dropped rather than queued.
        if (this.animFiber.IsTerminated)
        {
            this.animFiber.Start(this.AnimateProgressCr());
        }
    }

    private IEnumerator AnimateProgressCr()
    {
        Color32 origColour = this.progressFill.Color;
        // Adds 32 to each RGB channel and leaves alpha as it is.
        Color32 targetColour = this.progressFill.Color + new Color32(32, 32, 32, 0);
        // The bar swells to 1.1 scale and brightens over 0.1 seconds, holds for 0.2 seconds, then
        // returns to its original colour and scale.
        yield return FiberAnimation.Animate(0.1f, null, t =>
        {
            this.progressFill.Color = Color.Lerp(this.progressFill.Color, targetColour, t);
            this.progressBar.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.1f, t);
        }, false);

        yield return FiberHelper.Wait(0.2f);

        yield return FiberAnimation.Animate(0.1f, null, t =>
        {
            this.progressFill.Color = Color.Lerp(this.progressFill.Color, origColour, t);
            this.progressBar.transform.localScale = Vector3.Lerp(Vector3.one * 1.1f, Vector3.one, t);
        }, false);
    }

    private IEnumerator HoneyHighlightAnimation()
    {
        // The flag is checked only at the start of each cycle, so clearing it ends the loop after
        // the current glow.
        while (this.playHighlightAnimation)
        {
            yield return FiberHelper.Wait(this.highlightInterval);
            Color32 origColour = this.itemIcon.Color;
            // A gentler brighten of 12 per channel, faded in over 0.4 seconds (0.1 times 4) and
            // back out over the same time.
            Color32 targetColour = this.itemIcon.Color + new Color32(12, 12, 12, 0);
            float multiplier = 4.0f;
            yield return FiberAnimation.Animate(0.1f * multiplier, null, t =>
            {
                this.itemIcon.Color = Color.Lerp(this.itemIcon.Color, targetColour, t);
            }, false);

            yield return FiberAnimation.Animate(0.1f * multiplier, null, t =>
            {
                this.itemIcon.Color = Color.Lerp(this.itemIcon.Color, origColour, t);
            }, false);
        }
    }
}
