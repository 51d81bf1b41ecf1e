/*
 * Drives whole levels through GameRun's text commands (tap, drag, wait, screen) and then checks
 * the singleton GameBoard, the LevelSession counters, booster stock, coins, lives and saved
 * results. Each test builds its run through NewRun, which seeds Unity's random generator first, so
 * the boards and the chains GameRun finds are the same on every run. StartLevel, Play and Won
 * share one path: mark the earlier levels won, restart so that state is read back, open the level
 * from the map, then play moves and assert. Drag commands name cells as "x,y" words, which Cell
 * maps back to board cells.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.HotStreak;
using VelviNia.PuzzleGame.MainLevels;
using Xunit;

/// <summary>
/// Playing a level driven from the player, then the board rules they rest on. Boards are seeded.
/// </summary>
public class PlayTests
{
    [Fact]
    public void ChainOfThreeClearsScoresUsesAMoveAndRefillsAndShortOrMixedChainsAreRefused()
    {
        using (var run = NewRun())
        {
            run.Do("tap StartGame", "wait 15");
            var session = run.Get<LevelSession>();
            string[] chain = GameRun.Chain(3).Split(' ');
            // Picks a plain neighbour of the chain's second cell whose colour differs from the
            // first cell, so the three-cell drag built from it is always mixed.
            Hex odd = Cell(chain[1]).GetActiveNeighboors().First(c => GameRun.Plain(c) && c.piece.PieceColor != Cell(chain[0]).piece.PieceColor);

            // Two drags the game must refuse: a chain of two is too short and the mixed one breaks
            // the colour rule, so no move is spent and nothing scores.
            run.Do("drag " + chain[0] + " " + chain[1], "drag " + chain[0] + " " + chain[1] + " " + GameRun.Words(odd));
            Assert.Equal(20, session.MovesLeft);
            Assert.Equal(0, session.Points);

            run.Do("drag " + string.Join(" ", chain));
            Assert.Equal(19, session.MovesLeft);
            // One move is spent and a chain of three scores 60, which is 20 a piece.
            Assert.Equal(60, session.Points);
            // Refill: after the clear, no board cell is left without a piece.
            Assert.All(GameBoard.Instance.BoardCells, c => Assert.NotNull(c.piece));
        }
    }

    [Fact]
    public void TutorialStepAcceptsOnlyTheHintedChainThenMovesOn()
    {
        using (var run = NewRun())
        {
            StartLevel(run, 1);
            var session = run.Get<LevelSession>();
            Assert.True(GameBoard.Instance.IsCurrentTutorialStep(TutorialDismissType.ConnectAll));

            // A yellow chain that is not the hinted one is refused during the tutorial step, so
            // the move count stays at 20.
            run.Do("drag " + GameRun.Chain(3, PieceColor.Yellow));
            Assert.Equal(20, session.MovesLeft);

            // The hinted cells are accepted, which spends a move and moves the tutorial on to its
            // tap-to-continue step.
            run.Do("drag 4,3 4,4 4,5");
            Assert.Equal(19, session.MovesLeft);
            Assert.True(GameBoard.Instance.IsCurrentTutorialStep(TutorialDismissType.TapToContinue));
        }
    }

    [Fact]
    public void ExtraMovesAndABombFromStockComeBackWithAMessageWhenTheLevelIsCutShort()
    {
        using (var run = NewRun())
        {
            run.Get<BoostManager>().AddBooster(StartBoosterType.ExtraMoves, 1);
            run.Get<BoostManager>().AddBooster(StartBoosterType.RadiusDestroyer, 1);
            StartLevel(run, 3);
            var session = run.Get<LevelSession>();
            // Turns down the free booster offer before the player's own boosters are used.
            run.Do("tap NoThanksClicked", "wait 3");

            // Booster button 1 is the extra-moves booster from stock; it is aimed by a drag on 4,4
            // and leaves the moves at 30 with the stock used up.
            run.Do("tap BoosterButtonClicked BoosterButton1/StartBoosterButton", "wait 1", "drag 4,4", "wait 8");
            Assert.Equal(30, session.MovesLeft);
            Assert.Equal(0, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.ExtraMoves));

            // The bomb from stock scores points but spends no move, so the moves stay at 30.
            run.Do("tap BoosterButtonClicked BoosterButton0/StartBoosterButton", "wait 1", "drag 4,4", "wait 5");
            Assert.Equal(0, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.RadiusDestroyer));
            Assert.True(session.Points > 0);
            Assert.Equal(30, session.MovesLeft);

            // The level is cut short (the program stops): the boosters used in it come back with a message on the map.
            run.Restart();
            // A restart while the level is still open counts as cutting it short, and the map
            // shows the "Whoops!" message.
            Assert.Contains("Whoops!", run.Do("tap StartGame", "wait 5", "screen"));
            Assert.Equal(1, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.ExtraMoves));
            Assert.Equal(1, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.RadiusDestroyer));
        }
    }

    [Fact]
    public void StartBoosterAndFreeVideoBoosterAreOnTheBoard()
    {
        using (var run = NewRun())
        {
            run.Get<BoostManager>().AddBooster(StartBoosterType.PowerPieces, 1);
            // The power pieces are selected at the level start, which places them on the board and
            // takes the only one from stock.
            StartLevel(run, 4, StartBoosterType.PowerPieces);
            int power = CountOf(PieceType.PowerPiece);
            Assert.True(power > 0);
            Assert.Equal(0, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.PowerPieces));

            run.Do("tap WatchVideoClicked", "wait 8");
            // The video reward is accepted as either more power pieces or moves above the starting
            // 20.
            Assert.True(CountOf(PieceType.PowerPiece) > power || run.Get<LevelSession>().MovesLeft > 20);
        }
    }

    [Fact]
    public void HotStreakBonusBoostersArePlacedAtLevelStartWithoutTakingStock()
    {
        using (var run = NewRun())
        {
            // Five main levels won in a row: the top tier gives power pieces, the painter and the colour destroyer.
            HotStreakManager hotStreak = FeatureManager.GetFeatureHandler<HotStreakManager>();
            // Progress is set and saved before StartLevel, which restarts the run, so the streak
            // is read back at the level start.
            hotStreak.GetFeatureInstanceCustomData<HotStreakManager.HotStreakInstanceCustomData, object, object>().Progress = 5;
            hotStreak.SaveFeatureState();
            StartLevel(run, 2);
            run.Do("wait 10");
            Assert.Equal(3, CountOf(PieceType.PowerPiece));
            // The painter leaves the plain pieces in only three colours.
            Assert.Equal(3, GameBoard.Instance.BoardCells.Where(GameRun.Plain).Select(c => c.piece.PieceColor).Distinct().Count());
            Assert.Equal(1, CountOf(PieceType.ColorDestroyer));
            // The streak bonus is placed without touching stock, which stays at zero.
            Assert.Equal(0, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.PowerPieces));
        }
    }

    [Fact]
    public void OutOfMovesOffersAContinueForCoinsAndDecliningFailsAndCostsALife()
    {
        using (var run = NewRun())
        {
            run.Get<UserSettingsManager>().AddCoins(1000, "test");
            run.Do("tap StartGame", "wait 15");
            var session = run.Get<LevelSession>();
            int lives = run.Get<UserSettingsManager>().Lives;

            // AddExtraMoves with 1 minus the moves left sets the moves to exactly one; from 20 it
            // adds -19.
            session.AddExtraMoves(1 - session.MovesLeft);
            // The last move runs out the moves, so the continue offer opens.
            run.Do("drag " + GameRun.Chain(3), "wait 3");
            Assert.IsType<PurchaseContinueView>(run.Top);
            run.Do("tap BuyClicked", "wait 5");
            Assert.Equal(5, session.MovesLeft);
            Assert.Equal(1, session.continuesUsed);
            // Exactly the continue's coin price is taken, and no continue booster is left over in
            // stock.
            Assert.Equal(1000 - run.Get<ShopManager>().GetShopItem(ShopItemType.Continue).CurrencyPrice, run.Get<UserSettingsManager>().GetCoins());
            Assert.Equal(0, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.Continue));

            session.AddExtraMoves(1 - session.MovesLeft);
            // Declining the second offer fails the level, which costs one life.
            run.Do("drag " + GameRun.Chain(3), "wait 3", "tap CloseClicked", "wait 5");
            Assert.IsType<LevelFailedView>(run.Top);
            Assert.Equal(lives - 1, run.Get<UserSettingsManager>().Lives);
        }
    }

    [Fact]
    public void PauseResumesAndAQuitAfterAMoveGoesToTheMapForALifeRecordedWithItsFields()
    {
        using (var run = NewRun())
        {
            run.Do("tap StartGame", "wait 15");
            int lives = run.Get<UserSettingsManager>().Lives;
            run.Do("tap SettingsButtonClicked");
            Assert.IsType<PauseMenuView>(run.Top);
            run.Do("tap ResumeClicked");
            Assert.NotNull(UIViewManager.Instance.FindView<GameView>());

            // A quit after one move returns to the map and costs a life, which a pause that is
            // resumed does not.
            run.Do("drag " + GameRun.Chain(3), "wait 3", "tap SettingsButtonClicked", "tap QuitClicked", "wait 5");
            Assert.IsType<MapViewButtons>(run.Top);
            Assert.Equal(lives - 1, run.Get<UserSettingsManager>().Lives);

            // The analytics stand-in recorded the level's start and its end with their fields.
            var recorded = SynetroAnalytics.Instance.Recorded;
            // Single also asserts that each event was recorded exactly once.
            var started = recorded.Single(e => e.Name == "levelStarted");
            var abandoned = recorded.Single(e => e.Name == "levelAbandoned");
            Assert.Equal("1", Field(started, "LevelNumber"));
            Assert.Equal("Main/Level01", Field(started, "LevelFilename"));
            // The same session id ties the start and the end to one play of the level.
            Assert.Equal(Field(started, "LevelSessionId"), Field(abandoned, "LevelSessionId"));
            Assert.Equal("1", Field(abandoned, "MovesUsed"));
            // One move used out of 20 leaves 19.
            Assert.Equal("19", Field(abandoned, "MovesLeft"));
            Assert.True(int.Parse(Field(abandoned, "LevelSecondsPlayed")) > 0);
        }
    }

    [Fact]
    public void WinShowsLevelCompleteAddsTheAftermathBonusAndSavesAndUnlocks()
    {
        using (var run = NewRun())
        {
            run.Do("tap StartGame", "wait 15");
            var session = run.Get<LevelSession>();
            // A chain of five reaches level 1's goal.
            run.Do("drag " + GameRun.Chain(5));
            Assert.Contains("Level Complete", run.Do("wait 1", "screen"));
            // The moves left are read before the aftermath, which turns them into bonus points.
            int movesLeft = session.MovesLeft;
            run.Do("wait 40", "tap Dismiss", "wait 1");
            Assert.IsType<MapViewButtons>(run.Top);
            // The lower bound grows with each move left; with 19 left it is 150 + 19 × 3900 =
            // 74250.
            Assert.True(session.Points >= 150 + movesLeft * 3900);
            Assert.Equal(3, session.StarsAchieved);
            // The aftermath's moves are not the player's: "Make 100 moves" counts the one drag.
            Assert.Equal(1, run.Get<UserSettingsManager>().AchievementsManagerState.GetMissionProgress(run.Get<AchievementsManager>().GetMissionDefinition(5).id));

            // Restarting reloads the saved progress: the second level is unlocked and level 0
            // keeps the session's points.
            run.Restart();
            Assert.Equal(1, MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex());
            Assert.Equal(session.Points, run.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main").GetLevel(0).Points);
        }
    }

    [Fact]
    public void Rules_AChainOfSixMakesAPowerPieceAndAChainOfFiveDoesNot()
    {
        using (var run = NewRun())
        {
            run.Do("tap StartGame", "wait 15");
            string five = GameRun.Chain(5);
            // Checks that a full-length chain was found before its result is read.
            Assert.Equal(5, five.Split(' ').Length);
            run.Do("drag " + five);
            // Five cleared pieces make no power piece.
            Assert.Equal(0, CountOf(PieceType.PowerPiece));
        }
        using (var run = NewRun())
        {
            run.Do("tap StartGame", "wait 15");
            string six = GameRun.Chain(6);
            Assert.Equal(6, six.Split(' ').Length);
            run.Do("drag " + six);
            Assert.Equal(1, CountOf(PieceType.PowerPiece));
        }
    }

    [Fact]
    public void Rules_CollectGoalCountsOnlyTheGoalColours()
    {
        using (var run = NewRun())
        {
            StartLevel(run, 2);
            run.Do("tap NoThanksClicked", "wait 3");
            var session = run.Get<LevelSession>();

            // Green is not a goal colour, so its chain adds nothing to the goal.
            run.Do("drag " + GameRun.Chain(3, PieceColor.Green));
            Assert.Equal(0, session.GoalProgress);
            run.Do("drag " + GameRun.Chain(3, PieceColor.Red));
            Assert.Equal(3, session.GoalProgress);
            // Red counts toward the goal: 3 collected with 2 left means the red goal is 5.
            Assert.Equal(2, session.GetCollectRemaining(PieceColor.Red));
        }
    }

    [Fact]
    public void Rules_SecondFailInARowOffersThePainterContinueWhichRepaintsOneColour()
    {
        using (var run = NewRun())
        {
            run.Get<UserSettingsManager>().AddCoins(1000, "test");
            StartLevel(run, 5);
            var session = run.Get<LevelSession>();
            run.Do("tap NoThanksClicked", "wait 3");
            session.AddExtraMoves(1 - session.MovesLeft);
            run.Do("drag " + GameRun.Chain(3), "wait 3");
            Assert.IsType<PurchaseContinueView>(run.Top);
            // The first fail: the continue is turned down, then the level is retried from its
            // start popup.
            run.Do("tap CloseClicked", "wait 3", "tap RetryButtonClicked", "wait 5");
            run.ClosePopups(typeof(LevelStartView));
            run.Do("tap StartClicked", "wait 15", "tap NoThanksClicked", "wait 3");

            session.AddExtraMoves(1 - session.MovesLeft);
            run.Do("drag " + GameRun.Chain(3), "wait 3");
            // The second fail in a row offers the special continue instead of the plain one.
            Assert.IsType<PurchaseSpecialContinueView>(run.Top);
            run.Do("tap BuyClicked", "wait 15");
            Assert.Equal(1000 - run.Get<ShopManager>().GetShopItem(ShopItemType.SpecialContinue).CurrencyPrice, run.Get<UserSettingsManager>().GetCoins());
            Assert.Equal(1, session.continuesSpecialUsed);
            Assert.Equal(5, session.MovesLeft);
            // Buying it leaves the plain pieces in three colours and the moves at 5.
            Assert.Equal(3, GameBoard.Instance.BoardCells.Where(GameRun.Plain).Select(c => c.piece.PieceColor).Distinct().Count());
        }
    }

    [Fact]
    public void Rules_PainterRepaintsAColourAndAColourDestroyerInAChainClearsEveryPieceOfTheChainColour()
    {
        using (var run = NewRun())
        {
            run.Get<BoostManager>().AddBooster(StartBoosterType.PiecePainter, 1);
            run.Get<BoostManager>().AddBooster(StartBoosterType.ColorDestroyer, 1);
            StartLevel(run, 7, StartBoosterType.PiecePainter, StartBoosterType.ColorDestroyer);
            run.Do("tap NoThanksClicked", "wait 3");
            // The level has four colours.
            Assert.Equal(3, GameBoard.Instance.BoardCells.Where(GameRun.Plain).Select(c => c.piece.PieceColor).Distinct().Count());

            Hex destroyer = GameBoard.Instance.BoardCells.Single(c => c.piece != null && c.piece.Type == PieceType.ColorDestroyer);
            // Looks among the destroyer's neighbours for the first one from which a two-cell chain
            // can be found.
            string[] two = destroyer.GetActiveNeighboors().Select(c => GameRun.ChainFrom(c, 2).Split(' ')).First(w => w.Length == 2);
            int sameColour = GameBoard.Instance.BoardCells.Count(c => GameRun.Plain(c) && c.piece.PieceColor == Cell(two[0]).piece.PieceColor);
            // The drag runs from the far cell to the destroyer's neighbour to the destroyer, so
            // each step is adjacent and the chain ends on the destroyer.
            run.Do("drag " + two[1] + " " + two[0] + " " + GameRun.Words(destroyer));
            // Every plain piece of the chain's colour scores 20, plus one more for the destroyer;
            // with 9 of that colour it is (9 + 1) × 20 = 200.
            Assert.Equal((sameColour + 1) * 20, run.Get<LevelSession>().Points);
        }
    }

    [Fact]
    public void Rules_ClearingUnderADropPieceDropsItAndTheBottomRowCollectsIt()
    {
        using (var run = NewRun())
        {
            StartLevel(run, 3);
            run.Do("tap NoThanksClicked", "wait 3");
            var session = run.Get<LevelSession>();
            // Chains from a cell a drop piece falls into: below it, or diagonally below it.
            for (int i = 0; i < 20 && session.GoalProgress == 0; i++)
                run.Do("drag " + GameRun.NextMove(session, 3));
            Assert.True(session.GoalProgress > 0);
            // Each collected drop piece leaves the board; with 1 collected, 3 - 1 = 2 are left.
            Assert.Equal(3 - session.GoalProgress, CountOf(PieceType.DropPiece));
        }
    }

    [Fact]
    public void Rules_ASplashBreaksTheObstaclesNextToTheChainOnceAndScoresThemOnce()
    {
        using (var run = NewRun())
        {
            StartLevel(run, 5);
            run.Do("tap NoThanksClicked", "wait 3", "drag 4,1 4,2 5,2");
            // The chain's 60 points and 50 for each of the three obstacles at 3,0 4,0 5,0.
            Assert.Equal(60 + 3 * 50, run.Get<LevelSession>().Points);
            // Each of the three obstacles breaks once, and two are left on the board.
            Assert.Equal(2, CountOf(PieceType.Obstacle));
        }
    }

    [Fact]
    public void Rules_TheLaterLevelsSpecialPiecesDoTheirWorkAndEachGoalEndsItsLevel()
    {
        using (var run = NewRun())
        {
            // Waffles: the fridge fills a cleared cell beside it with an obstacle; a chain into the muffin turns the
            // muffin's neighbours to the chain's colour, so it goes round them over the seven waffles.
            Play(run, 11, "drag 3,7 4,7 5,7");
            // The fridge has put one obstacle into a cleared cell beside it.
            Assert.Equal(1, CountOf(PieceType.Obstacle));
            Won(run, "drag 4,5 4,4 5,4 5,3 4,3 3,3 3,4");

            // Monsters: the chain splashes the spider's web and the slug's cell; its bomb bee blasts the golem beside its tip.
            Play(run, 12);
            Won(run, "drag 2,4 3,4 4,4 5,4");

            // Frozen pieces: a present is collected and the time bomb counts down, then a chain ending in the colour
            // destroyer splashes the three frozen pieces below it free.
            Play(run, 13, "drag 1,4 1,5 1,6", "tap ContinueClicked", "wait 3");
            Assert.Equal(1, run.Get<LevelSession>().PresentsCollectedInSession);
            // The time bomb counts down one turn for the move that was played.
            Assert.Equal(9, GameBoard.Instance.BoardCells.Select(c => c.piece).OfType<TimeBomb>().Single().TurnsLeft);
            Won(run, "drag 3,1 4,1 5,1");

            // Power pieces: two in one chain; then one whose line fires through another, where a lone one's line back
            // through its own cell does not count.
            Play(run, 14);
            Won(run, "drag 3,4 4,4 5,4");
            Play(run, 15, "drag 7,1 7,2 7,3");
            // A lone power piece whose line runs back through its own cell makes no goal progress.
            Assert.Equal(0, run.Get<LevelSession>().GoalProgress);
            Won(run, "drag 3,4 4,4 4,5");
        }
    }

    /// <summary>
    /// Seeds Unity's random generator before the run starts, so the fixed cell words and the chains
    /// found depend on this seed.
    /// </summary>
    static GameRun NewRun()
    {
        Random.InitState(7);
        return new GameRun();
    }

    /// <summary>
    /// Skips empty cells, so a board still refilling counts only the pieces that are present.
    /// </summary>
    static int CountOf(PieceType type)
    {
        return GameBoard.Instance.BoardCells.Count(c => c.piece != null && c.piece.Type == type);
    }

    /// <summary>
    /// Parses "x,y" into a board index, taking the square root of the cell count as the board's
    /// width; 81 cells give a width of 9.
    /// </summary>
    static Hex Cell(string words)
    {
        string[] xy = words.Split(',');
        List<Hex> cells = GameBoard.Instance.BoardCells;
        return cells[HexGridUtils.GetIndexFromCoord((int)System.Math.Sqrt(cells.Count), int.Parse(xy[0]), int.Parse(xy[1]))];
    }

    /// <summary>Opens a main level, turns down the free booster and plays the commands.</summary>
    static void Play(GameRun run, int index, params string[] commands)
    {
        StartLevel(run, index);
        // Turns down the free booster offer that the later levels open with.
        run.Do("tap NoThanksClicked", "wait 3");
        run.Do(commands);
    }

    /// <summary>Plays the move that reaches the level's goal: the level is complete.</summary>
    static void Won(GameRun run, string move)
    {
        run.Do(move);
        var session = run.Get<LevelSession>();
        // The goal is met exactly, not just passed.
        Assert.Equal(session.GoalAmount, session.GoalProgress);
        Assert.Contains("Level Complete", run.Do("wait 1", "screen"));
    }

    /// <summary>Opens a main level from the map and plays it from its level start with the start boosters the player taps.</summary>
    static void StartLevel(GameRun run, int index, params StartBoosterType[] boosters)
    {
        // Saves every earlier level as won with 3 stars and 1000 points, so the dot for the chosen
        // level is unlocked after the restart.
        MainLevelDatabase main = run.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main");
        for (int i = 0; i < index; i++)
            main.GetLevel(i).SaveResult(3, 1000);
        run.Restart();
        run.Do("tap StartGame", "wait 5");
        // Closes any popups that the map opens, so the tap reaches the level dot.
        run.ClosePopups();
        run.Do("tap Dot" + index);
        foreach (StartBoosterType booster in boosters)
        {
            // A booster the player owns asks for attention and is taken only when tapped.
            StartBoosterButton button = run.Top.GetComponentsInChildren<StartBoosterButton>().Single(b => b.BoosterId == booster);
            // A booster the player owns must ask for attention and must not be selected yet.
            Assert.True(button.WantsAttention && !button.Selected);
            // Taps the button by its parent and own name, the path that the tap command looks for.
            run.Do("tap BoostButtonClicked " + button.transform.parent.name + "/" + button.name);
        }
        // The long wait lets the level start and its board settle before the test plays moves.
        run.Do("tap StartClicked", "wait 15");
    }

    static string Field(SynetroAnalytics.RecordedEvent e, string name)
    {
        object value;
        // Formats with the invariant culture so numbers compare as plain text such as "19"; a
        // missing field gives null.
        return e.Fields.TryGetValue(name, out value) ? System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : null;
    }
}
