/*
 * Checks the title screen: escape asks whether to quit, No returns to the intro without quitting,
 * and Yes requests quitting.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TitleOpensEscapeAsksToQuitAndStartLeadsOn()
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
}
