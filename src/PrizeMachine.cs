using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The prize spin on the game-over screen: the drum spins for a moment, then one locked skin of a
/// type that still has some is unlocked.
/// </summary>
public class PrizeMachine : MonoBehaviour
{
    public IdleRotator drum;
    public Text prizeField;
    public GameObject spinButton;

    const float SPIN_TIME = 2f;

    /// <summary>
    /// The Spin button is shown only while something is left to win.
    /// </summary>
    public void Refresh()
    {
        prizeField.text = string.Empty;
        spinButton.SetActive(LockedTypes().Count > 0);
    }

    public void Launch(bool free)
    {
        spinButton.SetActive(false);
        drum.SetIdle(false);

        DOVirtual.DelayedCall(SPIN_TIME, delegate
        {
            drum.SetIdle(true);

            ShopController shop = GameController.instance.UI.shopController;
            List<ShopController.ItemType> types = LockedTypes();
            GameObject prize = shop.GetRandomLocked(types[Random.Range(0, types.Count)]);

            Storage.Save(prize.name, true);
            prizeField.text = prize.name;
            shop.RefreshShop();

            GameController.instance.soundController.Play(SoundController.Sounds.COMPLETE);
        });
    }

    List<ShopController.ItemType> LockedTypes()
    {
        ShopController shop = GameController.instance.UI.shopController;
        List<ShopController.ItemType> types = new List<ShopController.ItemType>();

        foreach (ShopController.ItemType type in System.Enum.GetValues(typeof(ShopController.ItemType)))
        {
            if (shop.HasAvailableLocked(type))
            {
                types.Add(type);
            }
        }

        return types;
    }
}
