/*
 * An asset that holds the named animation curves shared across views, buttons, map movement, board
 * pieces and rewards. It has no logic: each curve is edited in the inspector and read by field
 * name from code that animates with it.
 */
using UnityEngine;

public class CurvesDatabase : ScriptableObject
{
	#region LONG_LASTING_ANIMATION_CURVES
	public AnimationCurve longWobble;
	public AnimationCurve wobblyButtonPress;
	public AnimationCurve viewScaleIn;
	public AnimationCurve viewScaleOut;
	public AnimationCurve viewSlideIn;
	public AnimationCurve viewSlideOut;
	public AnimationCurve wobblyScaleIn;
	public AnimationCurve wobblyScaleOut;
    
    /// <summary>
    /// General-purpose easing curves, apart from the view and wobble curves above.
    /// </summary>
    public AnimationCurve easeInOut;
    public AnimationCurve easeInOutSoft;
    public AnimationCurve easeIn;
    public AnimationCurve easeOut;
    public AnimationCurve easeInBack;
    public AnimationCurve easeOutBack;
    public AnimationCurve linear;
    public AnimationCurve linearReverse;

    public AnimationCurve bonusBuzzMovesWobble;
	public AnimationCurve conveyerBeltMove;
	public AnimationCurve boosterAttentionCurve;
    public AnimationCurve dailyQuestCrossAppear;
    public AnimationCurve SingingCurveNoSound;
    public AnimationCurve conveyorBeltExit;
    public AnimationCurve conveyorBeltEnter;
    public AnimationCurve conveyorZModifier;
    public AnimationCurve itemDropCurce;
	public AnimationCurve itemDropScaleCurve;

	public AnimationCurve CurrencyOverlayCurve;

	public AnimationCurve UnlimitedLivesCurve;

	public AnimationCurve MapAvatarMovementCurve;
	public AnimationCurve levelRushMapScrollCurve;
    public AnimationCurve StarsOnLevelDot;
    public AnimationCurve RewardTravel;
    public AnimationCurve grassMovementCurve;

    /// <summary>
    /// The Header only labels this group in the inspector. These five curves drive the horizontal
    /// and vertical motion, scale, stretch and rotation of a piece leaving the board.
    /// </summary>
    [Header("Pieces Pop Out")]
    public AnimationCurve pieceOutOfBoardHorizontalCurve;
    public AnimationCurve pieceOutOfBoardVerticalCurve;
    public AnimationCurve pieceOutOfBoardScaleCurve;
    public AnimationCurve pieceOutOfBoardStrechCurve;
    public AnimationCurve pieceOutOfBoardRotationCurve;
    #endregion
}
