using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void J1_TitleOpensEscapeAsksToQuitAndStartLeadsOn()
    {
        using (var run = new GameRun())
        {
            Assert.IsType<IntroView>(run.Top);

            run.Do("escape");
            Assert.IsType<MessageBoxView>(run.Top);
            run.Do("tap ButtonNo");
            Assert.IsType<IntroView>(run.Top);
            Assert.False(Application.QuitRequested);

            run.Do("escape", "tap ButtonYes");
            Assert.True(Application.QuitRequested);
        }
    }

    [Fact]
    public void AgeGate_RefusesTheTooYoungAsksAgainAndIsAnsweredOnce()
    {
        using (var run = new GameRun(answerAgeGate: false))
        {
            Assert.IsType<AgeInfoView>(run.Top);
            for (int i = 0; i < 10; i++)
                run.Do("tap YearUpClicked");
            Assert.Contains("You must be at least 13", run.Do("tap ContinueClicked", "screen"));
            Assert.IsType<MessageBoxView>(run.Top);
            Assert.Null(UIViewManager.Instance.FindView<IntroView>());

            run.Do("tap ButtonYes");
            Assert.IsType<AgeInfoView>(run.Top);
            for (int i = 0; i < 10; i++)
                run.Do("tap YearDownClicked");
            run.Do("tap ContinueClicked", "wait 1");
            Assert.IsType<IntroView>(run.Top);
            run.Restart();
            Assert.IsType<IntroView>(run.Top);
        }
    }
}
