/*
 * Swaps screens by turning their GameObjects on and off, and fills in their fields just before
 * showing them. ShowMenu is the shared way back to the menu. It puts the saved skins back on after
 * a finished try round, flips the social button, and refreshes the sound and vibration labels. The
 * try flow sets the shop's tryState to STARTED and applies the candidate without saving it, so a
 * later ShowMenu can restore the saved skins. The revive countdown and the return to challenges
 * pass control back to GameController when they are done.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Switches the screens: menu, gameplay, revive, game over, shop with its locked-item info, and
/// challenges. Buttons call these methods; GameController calls them as a round goes on.
/// </summary>
public class UIController : MonoBehaviour
{
    public ShopController shopController;
    public ChallengesController challengesController;
    public PrizeMachine prizeMachine;

    public GameObject menu;
    public Canvas gameplay;
    public GameObject revive;
    public GameObject gameover;
    public GameObject info;

    public Text gameplayScoreField;
    public Text gameplayChallengeTimeField;
    public Text gameplayTemporaryInfoField;
    public Text startFromReviveCounter;
    public ParticleSystem confettiParticles;

    public Text resultField;
    public Text bestField;
    public GameObject newRecordField;
    public Text unlockedField;
    public Text infoField;
    public Text soundButtonField;
    public Text vibrationButtonField;
    public GameObject facebookButton;
    public GameObject instagramButton;
    public MeshRenderer logoBall;

    public enum InfoType
    {
        LOCKED_ITEM
    }

    /// <summary>
    /// Shop and challenges build their grids before the menu is shown.
    /// </summary>
    public void Init()
    {
        shopController.Init();
        challengesController.Init();

        ShowMenu();
    }

    /// <summary>
    /// After a try round the saved skins go back on. The social button shows the other page each
    /// time.
    /// </summary>
    void ShowMenu()
    {
        // Only a FINISHED try restores the skins. The state then goes to NONE, so they are
        // restored once.
        if (shopController.tryState == ShopController.TryAttemptState.FINISHED)
        {
            shopController.Apply(Storage.ball, ShopController.ItemType.BALL);
            shopController.Apply(Storage.hoop, ShopController.ItemType.HOOP);
            shopController.Apply(Storage.net, ShopController.ItemType.NET);
            shopController.tryState = ShopController.TryAttemptState.NONE;
        }

        // Each menu visit flips Facebook, and Instagram takes the opposite of Facebook's new
        // state, so exactly one of the two shows.
        facebookButton.SetActive(!facebookButton.activeSelf);
        instagramButton.SetActive(!facebookButton.activeSelf);

        RefreshSettings();
        menu.SetActive(true);
    }

    void RefreshSettings()
    {
        // Only the value 1 reads as on.
        soundButtonField.text = Storage.sound == 1 ? "Sound on" : "Sound off";
        vibrationButtonField.text = Storage.vibration == 1 ? "Vibration on" : "Vibration off";
    }

    public void SwitchSound()
    {
        // 1 - x flips 0 to 1 and 1 to 0.
        Storage.Save("sound", 1 - Storage.sound);
        RefreshSettings();
    }

    public void SwitchVibration()
    {
        Storage.Save("vibration", 1 - Storage.vibration);
        RefreshSettings();
    }

    public bool IsFacebookButton()
    {
        return facebookButton.activeSelf;
    }

    public bool IsInstagramButton()
    {
        return instagramButton.activeSelf;
    }

    public void ApplyBallToLogo()
    {
        logoBall.material = shopController.selectedBall.GetComponent<MeshRenderer>().sharedMaterial;
    }

    public void MenuToGameplay()
    {
        menu.SetActive(false);
        gameplay.gameObject.SetActive(true);

        // Started with no mode argument.
        GameController.instance.StartGame();
    }

    public void GameplayToRevive()
    {
        revive.SetActive(true);
    }

    public void ResetRevive()
    {
        revive.SetActive(false);
    }

    /// <summary>
    /// The counter shows 3, 2, 1 a second apart, then play goes on.
    /// </summary>
    public void ReviveToGameplay()
    {
        startFromReviveCounter.gameObject.SetActive(true);
        // The counter shows 3 at once, 2 after one second and 1 after two. Play resumes at three
        // seconds.
        ShowReviveCount(3);
        DOVirtual.DelayedCall(1, () => ShowReviveCount(2));
        DOVirtual.DelayedCall(2, () => ShowReviveCount(1));
        DOVirtual.DelayedCall(3, delegate
        {
            startFromReviveCounter.gameObject.SetActive(false);
            GameController.instance.StartFromRevive();
        });
    }

    void ShowReviveCount(int count)
    {
        startFromReviveCounter.text = string.Empty + count;
        GameController.instance.soundController.Play(SoundController.Sounds.CLOCK);
    }

    public void GameplayToGameover(bool fromRevive)
    {
        GameController.instance.Gameover();
    }

    public void GameplayToGameOverVisual()
    {
        gameplay.gameObject.SetActive(false);

        // Prefixing string.Empty turns the int score into a string.
        resultField.text = string.Empty + GameController.instance.score;
        bestField.text = "Best " + Storage.bestScore;
        newRecordField.SetActive(GameController.instance.newRecord);

        gameover.SetActive(true);
        prizeMachine.Refresh();
    }

    public void GameoverToMenu()
    {
        gameover.SetActive(false);
        GameController.instance.player.PutAside(2f);

        ShowMenu();
    }

    public void MenuToShop()
    {
        menu.SetActive(false);

        shopController.RefreshShop();
        // The unlocked fraction is shown as a whole percent: 0.333 shows "33%".
        unlockedField.text = Mathf.RoundToInt(shopController.GetUnlockedPercent() * 100) + "%";
        shopController.gameObject.SetActive(true);
    }

    public void ShopToMenu()
    {
        // The info panel is hidden explicitly so it is closed when the shop opens again.
        info.SetActive(false);
        shopController.gameObject.SetActive(false);

        ShowMenu();
    }

    public void OpenInfo(InfoType type)
    {
        if (type == InfoType.LOCKED_ITEM)
        {
            infoField.text = shopController.tryCandidate.name + " is locked.\nWatch a video to try it for a round!";
        }

        info.SetActive(true);
    }

    public void CloseInfo()
    {
        info.SetActive(false);
    }

    /// <summary>
    /// One round with the try candidate, put on the game without being saved.
    /// </summary>
    public void Try()
    {
        // STARTED does not trigger ShowMenu's restore.
        shopController.tryState = ShopController.TryAttemptState.STARTED;

        // Only the in-memory selection changes; nothing is written to Storage.
        if (shopController.tryCandidateType == ShopController.ItemType.BALL)
        {
            shopController.selectedBall = shopController.tryCandidate;
            GameController.instance.ApplyBall();
        }
        else if (shopController.tryCandidateType == ShopController.ItemType.HOOP)
        {
            shopController.selectedHoop = shopController.tryCandidate;
            GameController.instance.ApplyHoop();
        }
        else if (shopController.tryCandidateType == ShopController.ItemType.NET)
        {
            shopController.selectedNet = shopController.tryCandidate;
            GameController.instance.ApplyNet();
        }

        info.SetActive(false);
        shopController.gameObject.SetActive(false);

        // MenuToGameplay also hides the menu, which is already hidden here, and starts a round.
        MenuToGameplay();
    }

    public void MenuToChallenges()
    {
        menu.SetActive(false);
        challengesController.Show();
    }

    public void ChallengesToMenu()
    {
        challengesController.gameObject.SetActive(false);
        ShowMenu();
    }

    /// <summary>
    /// A completed challenge unlocks the first one still locked.
    /// </summary>
    public void GameplayToChallenges()
    {
        gameplay.gameObject.SetActive(false);
        GameController.instance.ResetGameFromChallenge();
        GameController.instance.player.PutAside(2f);

        // The unlock happens before Show, and Show refreshes the labels, so the newly unlocked
        // challenge already shows its goal.
        if (challengesController.challengeCandidateCompleted)
        {
            challengesController.UnlockNext();
        }

        challengesController.Show();
    }
}
