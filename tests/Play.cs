using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Heyzap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the player stand-in does: the start builds the scene, frames run, buttons
/// are clicked and the hoop is dragged under the balls.
/// </summary>
static class Play
{
    public static StringWriter output;

    public static GameController Game
    {
        get { return GameController.instance; }
    }

    public static void Boot()
    {
        Host.Reset();
        HZIncentivizedAd.closeBeforeEnd = false;
        Random.InitState(7);
        output = new StringWriter();
        System.Console.SetOut(output);

        Host.Boot(typeof(GameController).Assembly);
        Frames(2);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    public static void Click(string name)
    {
        Assert.True(Host.Click(name), name + " is not shown");
        Frames(1);
    }

    public static bool Shown(string name)
    {
        return Host.Objects.Any(go => go.name == name && go.activeInHierarchy);
    }

    public static string Text(string name)
    {
        return Host.Objects.First(go => go.name == name && go.activeInHierarchy).GetComponent<Text>().text.Replace("\n", " ");
    }

    /// <summary>
    /// Drags the hoop to the lane of the next ball on its way, off by offset towards the middle,
    /// and runs frames until the ball is caught or lost.
    /// </summary>
    public static void Catch(float offset = 0)
    {
        BallController ball = NextBall();
        float z = ball.transform.position.z;
        MoveHoop(z - Mathf.Sign(z) * offset);
        Fly(ball);
    }

    /// <summary>
    /// Lets the next ball fall, with the hoop away from the lanes of all the balls in flight.
    /// </summary>
    public static void Drop()
    {
        BallController ball = NextBall();
        float[] spots = { -4, -2, 0, 2, 4 };
        MoveHoop(spots.OrderByDescending(z => Flying().Min(b => Mathf.Abs(b.transform.position.z - z))).First());
        Fly(ball);
    }

    static BallController NextBall()
    {
        BallController ball = null;
        for (int i = 0; i < 600 && ball == null; i++)
        {
            Frames(1);
            ball = Flying().Where(b => b.transform.position.x > 6).OrderBy(b => b.transform.position.x).FirstOrDefault();
        }
        Assert.NotNull(ball);
        return ball;
    }

    static IEnumerable<BallController> Flying()
    {
        return Host.Objects.Select(go => go.GetComponent<BallController>())
            .Where(b => b && b.enabled && !b.dead && b.gameObject.activeInHierarchy && b.transform.position.x > 0);
    }

    static void Fly(BallController ball)
    {
        for (int i = 0; i < 300 && !ball.dead; i++)
        {
            Frames(1);
        }
    }

    /// <summary>
    /// A finger presses in the middle, then moves so that the hoop's target becomes z: a screen
    /// width moves it by -8.
    /// </summary>
    public static void MoveHoop(float z)
    {
        Host.TouchDown(0.5f);
        Frames(1);
        Host.TouchMove(0.5f + (Game.player.transform.position.z - z) / 8);
        Frames(1);
        Host.TouchUp();
        Frames(1);
    }
}
