/*
 * Plays free rounds through Play. Catches raise the score, and a miss ends the round once there is
 * at least one point. The end screen then shows the result, the best and the new-record mark, and
 * the Scores button logs the reported leaderboard score to the captured output.
 */
using Xunit;

public class RoundTests
{
    [Fact]
    public void CatchesScoreThenAMissEndsTheRound()
    {
        Play.Boot();
        Play.Click("Play");

        Play.Catch();
        Play.Catch();
        Play.Catch();
        Assert.Equal("9", Play.Text("Score"));

        Play.Drop();
        Play.Frames(90);

        Assert.False(Play.Game.playing);
        Assert.Equal("9", Play.Text("Result"));
        Assert.Equal("Best 9", Play.Text("Best"));
        Assert.True(Play.Shown("NewRecord"));

        Play.Click("Restart");
        Play.Click("Scores");
        Assert.Contains("leaderboard: YOUR_LEADERBOARD_ID 9", Play.output.ToString());
    }

    [Fact]
    public void PerfectsBuildTheComboAndAPlainCatchResetsIt()
    {
        Play.Boot();
        Play.Click("Play");

        for (int i = 0; i < 5; i++)
        {
            Play.Catch();
        }
        // 2 + 3 + 4, then 5 and 6 once the combo is capped and comboExtra grows.
        Assert.Equal("20", Play.Text("Score"));

        Play.Catch(0.6f);
        // An off-centre catch adds 1 and resets the combo, so the next perfect adds 2 again: 21 +
        // 2 = 23.
        Assert.Equal("21", Play.Text("Score"));

        Play.Catch();
        Assert.Equal("23", Play.Text("Score"));
    }

    [Fact]
    public void AMissBeforeTheFirstPointIsIgnored()
    {
        Play.Boot();
        Play.Click("Play");

        Play.Drop();
        // With the score still 0, the miss leaves the round running even after the 90 frames that
        // otherwise bring up the end screen.
        Play.Frames(90);

        Assert.True(Play.Game.playing);
        Assert.True(Play.Shown("Score"));
    }
}
