using Heyzap;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    /// <summary>
    /// A first round sets the best to 3; the second ends on 2 points, more than a fifth of the
    /// best, so the revive is offered.
    /// </summary>
    static void PlayToRevive()
    {
        Play.Boot();
        PlayerPrefs.SetInt("bestScore", 3);
        Storage.Fetch();
        Play.Click("Play");

        Play.Catch(0.6f);
        Play.Catch(0.6f);
        Play.Drop();
        Play.Frames(90);
        Assert.True(Play.Shown("Revive"));
    }

    [Fact]
    public void AWatchedReviveCountsDownAndPlayGoesOn()
    {
        PlayToRevive();

        Play.Click("Revive");
        Assert.Equal("3", Play.Text("Counter"));
        Assert.True(Play.Game.playing);
        Play.Frames(185);
        Assert.False(Play.Shown("Counter"));

        Play.Catch(0.6f);
        Assert.Equal("3", Play.Text("Score"));

        // No second revive: the next miss ends the round.
        Play.Drop();
        Play.Frames(90);
        Assert.Equal("3", Play.Text("Result"));
        Assert.False(Play.Shown("NewRecord"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ASkippedOrUnfinishedReviveEndsTheRound(bool videoClosedEarly)
    {
        PlayToRevive();

        HZIncentivizedAd.closeBeforeEnd = true;
        Play.Click(videoClosedEarly ? "Revive" : "Skip");

        Assert.False(Play.Game.playing);
        Assert.False(Play.Shown("Revive"));
        Assert.Equal("2", Play.Text("Result"));
    }

    [Fact]
    public void SoundOffPlaysNoSound()
    {
        Play.Boot();
        Play.Click("Sound");
        Assert.Equal("Sound off", Play.Text("Sound"));
        Play.output.GetStringBuilder().Clear();

        Play.Click("Play");
        Play.Catch();

        Assert.Equal(0, Storage.sound);
        Assert.DoesNotContain("sound:", Play.output.ToString());
    }
}
