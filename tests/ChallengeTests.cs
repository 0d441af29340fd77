/*
 * Drives challenge mode through Play. Each test boots, saves a challenge's unlock flag, opens that
 * challenge from the challenges screen and plays it with catches and drops. It then checks the
 * score and info texts, the visible objects, and the flags that Storage keeps. Start saves the
 * unlock before the clicks because a locked challenge button starts no round, as the
 * failed-challenge test checks for Challenge4.
 */
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    static void Start(int number)
    {
        Play.Boot();
        Storage.Save("challenge_unlocked_" + number, true);
        Play.Click("Challenges");
        Play.Click("Challenge" + number);
        Assert.True(Play.Game.playing);
    }

    [Fact]
    public void ReachingTheGoalCompletesTheChallengeAndUnlocksTheNext()
    {
        Start(1);
        Assert.Equal("0/10", Play.Text("Score"));

        Play.Catch();
        Play.Catch();
        Play.Catch();
        // Three centred catches score 2 + 3 + 4 = 9 toward the goal of 10, so the fourth catch
        // reaches it.
        Assert.Equal("9/10", Play.Text("Score"));
        Play.Catch();

        Assert.Equal("challenge complete!", Play.Text("Info"));
        Assert.True(Play.Shown("Confetti"));
        // Waits long enough for the completion banner to hand back to the challenges list, which
        // the next lines read.
        Play.Frames(185);

        Assert.True(Play.Shown("ChallengesScreen"));
        Assert.EndsWith("done", Play.Text("Challenge1"));
        // Completing challenge 1 unlocks challenge 4 but leaves challenge 5 locked.
        Assert.DoesNotContain("locked", Play.Text("Challenge4"));
        Assert.Contains("locked", Play.Text("Challenge5"));
    }

    [Fact]
    public void AFailedChallengeIsNotDoneAndUnlocksNothing()
    {
        Start(2);
        // An off-centre catch scores a point so that the following miss counts and fails the
        // challenge rather than being ignored.
        Play.Catch(0.6f);
        Play.Drop();
        Assert.Equal("Challenge failed!", Play.Text("Info"));
        Play.Frames(125);

        // The revive offer shows after the failure, and Skip declines it.
        Play.Click("Skip");
        Assert.True(Play.Shown("ChallengesScreen"));
        Assert.DoesNotContain("done", Play.Text("Challenge2"));
        Assert.Contains("locked", Play.Text("Challenge4"));

        Play.Click("Challenge4");
        Assert.False(Play.Game.playing);
    }

    [Fact]
    public void AnExactScoreOvershotFails()
    {
        Start(4);
        for (int i = 0; i < 5; i++)
        {
            Play.Catch();
        }

        // 2 + 3 + 4 + 5 = 14, then 6 more overshoots 15; the score is pulled back to 14.
        Assert.False(Play.Game.playing);
        Assert.Equal(14, Play.Game.score);
        Assert.Equal("Challenge failed!", Play.Text("Info"));
    }

    [Fact]
    public void APlainCatchFailsOnlyPerfects()
    {
        Start(6);
        Play.Catch();
        // The second catch is off-centre, and challenge 6 fails on it because it accepts only
        // perfects.
        Play.Catch(0.6f);
        Assert.False(Play.Game.playing);
        Assert.Equal("Challenge failed!", Play.Text("Info"));
    }

    [Fact]
    public void TheClockRunningOutCompletesSurvivalAndARevivedRoundResumesIt()
    {
        Start(3);
        Assert.Equal("SURVIVE", Play.Text("Score"));

        Play.Catch(0.6f);
        Play.Drop();
        // The time field reads as "00:ss". Substring(3) keeps the seconds, and the assertion below
        // expects one second less after the revive countdown, e.g. "00:25" becomes "00:24".
        string left = Play.Game.UI.gameplayChallengeTimeField.text;
        Play.Frames(125);
        Play.Click("Revive");
        Play.Frames(185);
        Assert.Equal("00:" + (int.Parse(left.Substring(3)) - 1).ToString("00"), Play.Text("Time"));

        // In survival the round ends when the clock runs out, so catching continues until play
        // stops.
        while (Play.Game.playing)
        {
            Play.Catch(0.6f);
        }
        Assert.Equal("challenge complete!", Play.Text("Info"));
        Assert.True(Storage.GetBool("challenge3"));
    }

    [Fact]
    public void TheClockRunningOutFailsAScoreGoalAndEffectsClearAtTheNextStart()
    {
        Start(8);
        // Challenge 8 turns the camera upside down, a z rotation of 180.
        Assert.Equal(180, Play.Game.player.cam.transform.rotation.eulerAngles.z);
        // Only misses here, so the round can end only by the clock, which must read 00:00.
        while (Play.Game.playing)
        {
            Play.Drop();
        }

        Assert.Equal("00:00", Play.Game.UI.gameplayChallengeTimeField.text);
        Assert.Equal("Challenge failed!", Play.Text("Info"));
        Play.Frames(125);
        Play.Click("Skip");
        Play.Click("Back");
        Play.Click("Play");
        // A normal round started afterwards has the camera back at 0.
        Assert.Equal(0, Play.Game.player.cam.transform.rotation.eulerAngles.z);
    }
}
