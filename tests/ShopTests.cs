/*
 * Exercises the shop through Play and the game's ShopController. The tests select, preview, try
 * and win items, then check Storage flags, the materials on the player, the try state and the
 * unlocked share. Items are unlocked by saving a true flag under their name in Storage, and these
 * tests do this either before opening the shop or before reading the random-locked and percent
 * helpers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// A shortcut to the shop controller held by the game's UI.
    /// </summary>
    static ShopController Shop
    {
        get { return Play.Game.UI.shopController; }
    }

    [Fact]
    public void AnUnlockedItemIsAppliedAndSavedAndASecondClickGoesBack()
    {
        Play.Boot();
        Play.Click("Shop");
        Assert.Equal("0%", Play.Text("Unlocked"));

        Play.Click("NoNet");
        Assert.Equal("NoNet", Storage.net);
        // Selecting NoNet gives the player's net the shared material of nets[1] and keeps the shop
        // open.
        Assert.Same(Shop.nets[1].GetComponent<MeshRenderer>().sharedMaterial, Play.Game.player.net.sharedMaterial);
        Assert.True(Play.Shown("Shop"));

        // Clicking the already selected item again closes the shop and returns to the menu.
        Play.Click("NoNet");
        Assert.False(Play.Shown("Balls"));
        Assert.True(Play.Shown("Menu"));
    }

    [Fact]
    public void ANetUnlockedSinceTheLastRefreshLosesItsLockedTint()
    {
        Play.Boot();
        Storage.Save("GoldNet", true);
        Play.Click("Shop");

        // This preview is expected to carry the same tint as nets[2]'s shared material, because
        // GoldNet was unlocked before the shop opened.
        Material view = Shop.netsTab.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<MeshRenderer>().material;
        Assert.Equal(Shop.nets[2].GetComponent<MeshRenderer>().sharedMaterial.GetColor("_TintColor"), view.GetColor("_TintColor"));
    }

    [Fact]
    public void ALockedItemIsTriedForOneRound()
    {
        Play.Boot();
        Play.Click("Shop");
        Play.Click("Tennis");
        Assert.Contains("Tennis", Play.Text("Item"));
        Play.Click("Close");
        Assert.False(Play.Shown("ItemInfo"));

        Play.Click("Tennis");
        Play.Click("Try");
        Assert.True(Play.Game.playing);
        Assert.Equal("Tennis", Shop.selectedBall.name);

        Play.Catch();
        Play.Drop();
        Play.Frames(90);
        Play.Click("Restart");

        // After the tried round the try state is cleared, and the ball reverts to the default
        // without Tennis having been unlocked.
        Assert.Equal(ShopController.TryAttemptState.NONE, Shop.tryState);
        Assert.Equal("Ball", Shop.selectedBall.name);
        Assert.Equal("Ball", Storage.ball);
        Assert.False(Storage.GetBool("Tennis"));
    }

    [Fact]
    public void ASpinUnlocksOneMoreItem()
    {
        Play.Boot();
        Play.Click("Play");
        Play.Catch();
        Play.Drop();
        Play.Frames(90);

        Play.Click("Spin");
        Assert.False(Play.Shown("Spin"));
        Play.Frames(125);

        string prize = Play.Text("Prize");
        Assert.True(Storage.GetBool(prize));
        // The share is compared to three decimal places after one prize is unlocked.
        Assert.Equal(0.2f, Shop.GetUnlockedPercent(), 3);
    }

    [Fact]
    public void WithNothingLockedThereIsNoSpin()
    {
        Play.Boot();
        foreach (GameObject item in Shop.balls)
        {
            Storage.Save(item.name, true);
        }
        // With every ball unlocked there is no locked ball left to draw, while hoops still offer
        // one.
        Assert.Null(Shop.GetRandomLocked(ShopController.ItemType.BALL));
        Assert.NotNull(Shop.GetRandomLocked(ShopController.ItemType.HOOP));

        foreach (GameObject item in Shop.hoops.Concat(Shop.nets))
        {
            Storage.Save(item.name, true);
        }
        // With balls, hoops and nets all saved as unlocked, the share is exactly 1.
        Assert.Equal(1f, Shop.GetUnlockedPercent());

        Play.Click("Play");
        Play.Catch();
        Play.Drop();
        Play.Frames(90);
        Assert.True(Play.Shown("Restart"));
        // With nothing left to win, the end screen offers Restart but no Spin.
        Assert.False(Play.Shown("Spin"));
    }
}
