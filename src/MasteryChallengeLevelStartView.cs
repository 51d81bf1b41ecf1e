/*
 * Level start view for the challenge that adds nothing to LevelStartViewBase.
 */
using UnityEngine;

public class MasteryChallengeLevelStartView : LevelStartViewBase {
}
