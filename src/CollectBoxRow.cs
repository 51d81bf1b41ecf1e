/*
 * Builds one CollectBox per colour that the LevelSession still needs collected, and keeps each
 * box's counter matched to the session. Initialize subscribes to GameEventManager once and
 * destroys the previous boxes. It then rebuilds two parallel lists, colors and boxes, and
 * refreshes them. HandleGameEvent picks out cleared normal pieces of a colour that has a box. For
 * each one it refreshes the counts and starts an animation that flies the piece from its board
 * position to that colour's box.
 */
using System.Collections.Generic;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// The row of boxes on CollectPieces levels: one box per colour to collect, showing how many are
/// still needed; a collected piece flies from the board into its box.
/// </summary>
public class CollectBoxRow : MonoBehaviour
{
    [SerializeField] private CollectBox boxPrefab;
    [SerializeField] private float boxSpacing = 110f;

    /// <summary>
    /// boxes and colors are parallel: index i of each refers to the same colour. UpdateUI and
    /// HandleGameEvent rely on this, and only Initialize fills the two lists, always together.
    /// </summary>
    private readonly List<CollectBox> boxes = new List<CollectBox>();
    private readonly List<PieceColor> colors = new List<PieceColor>();
    private CollectedObjectiveController collectedObjectiveController;
    private GameEventManager gameEventManager;

    public void Initialize(Level level, CollectedObjectiveController collectedObjectiveController)
    {
        this.collectedObjectiveController = collectedObjectiveController;
        // The null check makes the subscription happen only once, so Initialize can run again for
        // a new level without the handler being added twice. OnDestroy removes the subscription.
        if (gameEventManager == null)
        {
            gameEventManager = ManagerRepository.Get<GameEventManager>();
            gameEventManager.OnGameEvent += HandleGameEvent;
        }

        foreach (CollectBox box in boxes)
        {
            // A box that Unity has already destroyed compares equal to null, so it is skipped
            // instead of being destroyed twice.
            if (box != null)
            {
                Destroy(box.gameObject);
            }
        }
        boxes.Clear();
        colors.Clear();

        if (level.goalType == GoalType.CollectPieces)
        {
            LevelSession session = ManagerRepository.Get<LevelSession>();
            // Colours are taken from the session by index, one per enabled colour. Only colours
            // with more than zero left get a box. Any goal type other than CollectPieces leaves
            // the row empty.
            for (int i = 0; i < level.enabledColours.Count; i++)
            {
                PieceColor color = session.GetPieceColor(i);
                if (session.GetCollectRemaining(color) > 0)
                {
                    colors.Add(color);
                }
            }
        }

        for (int i = 0; i < colors.Count; i++)
        {
            CollectBox box = boxPrefab != null ? Instantiate(boxPrefab) : (CollectBox)UnityEngine.Prefab.Create(typeof(CollectBox), "CollectBox");
            box.transform.SetParent(transform, false);
            box.gameObject.SetActive(true);
            // Centres the row on its parent. With 3 boxes and a spacing of 110, i = 0, 1, 2 gives
            // x = -110, 0, 110. With 2 boxes it gives -55 and 55.
            box.transform.localPosition = new Vector3((i - (colors.Count - 1) * 0.5f) * boxSpacing, 0f, 0f);
            // The boxes take this row's layer so that the same camera renders them.
            box.gameObject.SetLayerRecursively(gameObject.layer);
            if (box.larva != null)
            {
                box.larva.PieceColor = colors[i];
            }
            boxes.Add(box);
        }
        // Shows the starting counts straight away, before any piece is cleared.
        UpdateUI(null);
    }

    void OnDestroy()
    {
        if (gameEventManager != null)
        {
            gameEventManager.OnGameEvent -= HandleGameEvent;
        }
    }

    /// <summary>
    /// Shows what is still needed of each colour; a finished colour shows its completed badge.
    /// </summary>
    public void UpdateUI(object context)
    {
        LevelSession session = ManagerRepository.Get<LevelSession>();
        for (int i = 0; i < boxes.Count; i++)
        {
            int remaining = session.GetCollectRemaining(colors[i]);
            CollectBox box = boxes[i];
            if (box.counterLabel != null)
            {
                box.counterLabel.text = remaining.ToString();
                // When the remaining count reaches zero or below, the counter and its badge hide
                // and the completed badge shows in their place.
                box.counterLabel.gameObject.SetActive(remaining > 0);
            }
            if (box.counterBadge != null)
            {
                box.counterBadge.gameObject.SetActive(remaining > 0);
            }
            if (box.badgeCompleted != null)
            {
                box.badgeCompleted.gameObject.SetActive(remaining <= 0);
            }
        }
    }

    private void HandleGameEvent(GameEvent e)
    {
        if (e.type != GameEventType.PieceCleared || !(e.context is GameBoard.ClearedPieceArgs))
        {
            return;
        }
        Piece piece = ((GameBoard.ClearedPieceArgs)e.context).piece;
        // Only pieces of type Normal count towards a box. Any other cleared piece is ignored.
        if (piece == null || piece.Type != PieceType.Normal)
        {
            return;
        }
        // A colour with no box is ignored. That covers colours already finished when the level
        // began and colours that are not enabled.
        int index = colors.IndexOf(piece.PieceColor);
        if (index < 0)
        {
            return;
        }
        UpdateUI(e.context);
        // The fly animation only starts while the row is active in the hierarchy. Both its end
        // points are pushed 10 units toward the camera along z.
        if (collectedObjectiveController != null && gameObject.activeInHierarchy)
        {
            FiberCtrl.Pool.Run(collectedObjectiveController.AnimateLarvaToScoreBar(piece.PieceColor, piece.transform.position + Vector3.back * 10f, boxes[index].transform.position + Vector3.back * 10f));
        }
    }
}
