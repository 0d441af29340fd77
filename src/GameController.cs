/*
 * Runs a round of play. Update counts frames and spawns pooled balls at a rate set by the
 * difficulty curve or the challenge speed, Score and Miss react to each ball, and Gameover settles
 * records and ads. The shared playing flag gates all of this. ChallengeCompleted and Miss clear
 * it, so their end-of-round work runs only once per round. Rewarded videos go through
 * currentVideoAdTarget, which is set before each ad is shown so the completion listener knows
 * whether to revive, grant a try or spin. StartGame undoes the previous round's challenge effects
 * through ResetGame before it applies new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using Heyzap;
using GameAnalyticsSDK;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Start and used as a static access point; a second instance would overwrite it.
    /// </summary>
    public static GameController instance;
    public UIController UI;
    public SoundController soundController;
    public GameObject ballPrefab;
    public PlayerController player;
    /// <summary>
    /// Pool of ball instances. It stays empty until ApplyBall fills it with BALLS_POOL_SIZE copies,
    /// and SpawnBall indexes it up to that size.
    /// </summary>
    List<BallController> balls;
    const int BALLS_POOL_SIZE = 10;
    /// <summary>
    /// Frames since the last spawn; Update spawns when it reaches the frame limit. Negative values
    /// add a pause, as after a burst (-45) or during a revive (-10000).
    /// </summary>
    int dt;
    /// <summary>
    /// combo is the perfect streak capped at 3 and cast to GameComboState; comboExtra counts
    /// further perfects past the cap. Both reset to 0 on a non-perfect score.
    /// </summary>
    int combo, comboExtra;
    /// <summary>
    /// Game-over count at which the next interstitial is tried. It grows by 3 after each try, and a
    /// revive pushes it 3 past the current count.
    /// </summary>
    int interstitielGameoverCount = 3;
    public int score;
    public bool newRecord;
    public int ballsThrown;
    public bool playing;
    public bool reviveUsed;
    public int gameoverCount;
    int telbetorSquareGameoverCount;
    /// <summary>
    /// Maps progress through the first 95 scored balls (0 to 1) to a factor that shortens the spawn
    /// interval in default mode.
    /// </summary>
    public AnimationCurve difficulty;

    /// <summary>
    /// Which reward the next completed rewarded video grants; set just before each
    /// HZIncentivizedAd.Show call.
    /// </summary>
    VideoAdTarget currentVideoAdTarget;

    public enum GameMode
    {
        DEFAULT,
        CHALLENGE
    }

    public GameMode gameMode;
    /// <summary>
    /// The challenge being played, copied from the challenges list in StartGame and read by the
    /// scoring, miss and timer code.
    /// </summary>
    public ChallengesController.Challenge challengeCache;

    /// <summary>
    /// When set, the next Gameover sets reviewRequestApproved.
    /// </summary>
    public bool shouldRequestReview;
    public bool reviewRequestApproved;

    enum VideoAdTarget
    {
        NONE,
        REVIVE,
        TRY,
        SPIN,
    }

    void Start()
    {
        instance = this;
        soundController = GetComponent<SoundController>();
        Storage.Init();

        HeyzapAds.HideDebugLogs();
        HeyzapAds.HideThirdPartyDebugLogs();

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        HeyzapAds.HideDebugLogs();
        HeyzapAds.HideThirdPartyDebugLogs();

        HZIncentivizedAd.Fetch();

        // Routes rewarded-video results: a complete view grants the pending reward, an incomplete
        // one calls OnVideoFailed, and other states are ignored.
        HZIncentivizedAd.AdDisplayListener IncentivizedAdListener =
        delegate(string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                OnVideoCompleted();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                OnVideoFailed();
            }
        };
        HZIncentivizedAd.SetDisplayListener(IncentivizedAdListener);



        // When an interstitial is hidden, the game-over flow continues exactly as it does when no
        // ad is shown.
        HZInterstitialAd.AdDisplayListener listener =
        delegate (string adState, string adTag)
        {
            if (adState.Equals("hide"))
            {
                OnInterstitielClosed();
            }
        };
        HZInterstitialAd.SetDisplayListener(listener);
        

        TelbetorPromo.RequestTelbetorPromo();

        ScoresController.Init();

        // Single touch only and a 60 fps target; spawn timing and the challenge timer count
        // frames, so their durations assume this rate.
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;

        // Taptic feedback is used only when the plugin reports support and the device model
        // contains one of the two listed prefixes; otherwise vibration falls back to
        // Handheld.Vibrate.
        if (TapticPlugin.TapticManager.IsSupport())
        {
            if (SystemInfo.deviceModel.Contains("iPhone9,") || SystemInfo.deviceModel.Contains("iPhone10,"))
            {
                tapticSupported = true;
            }
        }


        // Created with capacity only; the balls themselves come from ApplyBall.
        balls = new List<BallController>(BALLS_POOL_SIZE);
        player.gameObject.SetActive(true);

        UI.Init();

        UI.shopController.Apply(Storage.ball, ShopController.ItemType.BALL);
        UI.shopController.Apply(Storage.hoop, ShopController.ItemType.HOOP);
        UI.shopController.Apply(Storage.net, ShopController.ItemType.NET);
    }

    /// <summary>
    /// Rebuilds the ball pool from the shop's selected ball prefab and copies that prefab's flash
    /// colour settings onto the player.
    /// </summary>
    public void ApplyBall()
    {
        if (balls.Count > 0)
        {
            foreach (var b in balls)
            {
                // Flagged before Destroy, which Unity defers to the end of the frame, so the old
                // ball can still run this frame.
                b.fuckedUp = true;
                Destroy(b.gameObject);
            }
        }

        balls.Clear();

        // Always creates exactly BALLS_POOL_SIZE balls, which SpawnBall's search loop relies on.
        for (int i = 0; i < BALLS_POOL_SIZE; i++)
        {
            var ball = Instantiate(UI.shopController.selectedBall);
            balls.Add(ball.GetComponent<BallController>());
        }

        player.defaultFlashColor = UI.shopController.selectedBall.GetComponent<BallController>().defaultFlashColor;
        player.defaultBallFlashColor =UI.shopController.selectedBall.GetComponent<BallController>().fireFlashColor;
        player.useGradientFlash = UI.shopController.selectedBall.GetComponent<BallController>().useGradientFlashColor;
        player.gradientFlash = UI.shopController.selectedBall.GetComponent<BallController>().gradientFlashColor;

        UI.ApplyBallToLogo();
    }

    /// <summary>
    /// Copies the selected hoop's shared material and mesh onto the player's hoop, and takes the
    /// perfect-ring colour from that material.
    /// </summary>
    public void ApplyHoop()
    {
        player.hoop.GetComponent<MeshRenderer>().material = UI.shopController.selectedHoop.GetComponent<MeshRenderer>().sharedMaterial;
        player.hoop.GetComponent<MeshFilter>().mesh = UI.shopController.selectedHoop.GetComponent<MeshFilter>().sharedMesh;

        player.perfectRingColor = UI.shopController.selectedHoop.GetComponent<MeshRenderer>().sharedMaterial.color;
    }

    public void ApplyNet()
    {
        player.net.material = UI.shopController.selectedNet.GetComponent<MeshRenderer>().sharedMaterial;
    }

    /// <summary>
    /// Grants the reward recorded in currentVideoAdTarget; NONE grants nothing.
    /// </summary>
    void OnVideoCompleted()
    {
        switch (currentVideoAdTarget)
        {
            case VideoAdTarget.REVIVE:
                Revive();
                break;
            case VideoAdTarget.TRY:
                UI.Try();
                break;
            case VideoAdTarget.SPIN:
                UI.prizeMachine.Launch(false);
                break;
        }
    }

    /// <summary>
    /// Only an unfinished revive video has a consequence, which is going straight to game over.
    /// Unfinished try or spin videos do nothing.
    /// </summary>
    void OnVideoFailed()
    {
        switch (currentVideoAdTarget)
        {
            case VideoAdTarget.REVIVE:
                UI.GameplayToGameover(true);
                break;
        }
    }

    /// <summary>
    /// Starts a round. Every challenge flag is cleared first, so a default game never inherits the
    /// last challenge's rules.
    /// </summary>
    public void StartGame(GameMode mode = GameMode.DEFAULT)
    {
        gameMode = mode;
        // Undoes the camera flip, field of view and reversed controls from any earlier challenge
        // before new effects are applied below.
        ResetGame();
        playing = true;

        player.PutBack();

        soundController.Play(SoundController.Sounds.STARTUP, 0.8f);

        UI.gameplayScoreField.fontSize = 140;
        needExactScore = false;
        perfectCount = 0;
        onlyPerfects = false;
        onlyBursts = false;
        timeLimit = -1;
        timeLimitValueCache = -1;
        hasTimeLimit = false;
        flippedView = false;
        challengeSpeed = 1;

        if (gameMode == GameMode.CHALLENGE)
        {
            GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level", string.Empty + UI.challengesController.challengeNumberCandidate);

            UI.gameplayScoreField.fontSize = 80;

            // challengeNumberCandidate is 1-based, hence the -1 index.
            challengeCache = UI.challengesController.challenges[UI.challengesController.challengeNumberCandidate-1];

            for (int i = 0; i < challengeCache.effects.Length; i++)
            {
                var e = challengeCache.effects[i];

                if (e.type == ChallengesController.ChallengeEffectType.EXACT_MATCH)
                    needExactScore = true;

                if (e.type == ChallengesController.ChallengeEffectType.ONLY_PERFECTS)
                    onlyPerfects = true;

                if (e.type == ChallengesController.ChallengeEffectType.REVERSED_CONTROLS)
                    player.inversedControls = true;

                if (e.type == ChallengesController.ChallengeEffectType.ONLY_BURSTS)
                    onlyBursts = true;

                // Dividing by 0.625 widens the view 1.6 times, for example from 60 to 96 degrees,
                // so the scene looks smaller.
                if (e.type == ChallengesController.ChallengeEffectType.SMALL)
                    player.cam.fieldOfView /= 0.625f;

                if (e.type == ChallengesController.ChallengeEffectType.FLIP_VIEW)
                {
                    flippedView = true;
                    var euler = player.cam.transform.rotation.eulerAngles;
                    euler.z = 180;
                    player.cam.transform.rotation = Quaternion.Euler(euler);
                }

                if (e.type == ChallengesController.ChallengeEffectType.TIME_LIMIT)
                {
                    hasTimeLimit = true;
                    // One extra second because Update decrements before the first display: a value
                    // of 30 becomes 31 here and shows as 00:30 on the first tick.
                    timeLimit = e.value+1;
                    challengeTimeDt = 0;
                    UI.gameplayChallengeTimeField.gameObject.SetActive(true);
                    timeLimitValueCache = e.value+1;
                }

                if (e.type == ChallengesController.ChallengeEffectType.SPEED)
                    challengeSpeed = e.value;
            }

            RefreshChallengeProgress();
        }
    }

    /// <summary>
    /// Replaces the plain score text with progress toward the challenge goal. For an exact
    /// PERFECT_SCORE goal it shows combo + comboExtra, which is the current streak length;
    /// otherwise it shows the total perfect count.
    /// </summary>
    void RefreshChallengeProgress()
    {
        if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.OVERAL_SCORE)
        {
            UI.gameplayScoreField.text = score + "/" + challengeCache.goal.value;
        }
        else
        if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.PERFECT_SCORE)
        {
            if (needExactScore)
                UI.gameplayScoreField.text = (combo + comboExtra) + "/" + challengeCache.goal.value;
            else if (!needExactScore)
                UI.gameplayScoreField.text = perfectCount + "/" + challengeCache.goal.value;
        }
        else
        if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.SURVIVAL)
        {
            UI.gameplayScoreField.text = "SURVIVE";
        }
    }

    public void ResetAllEffects()
    {
        if (flippedView)
        {
            var euler = player.cam.transform.rotation.eulerAngles;
            euler.z = 0;
            player.cam.transform.rotation = Quaternion.Euler(euler);

            flippedView = false;
        }

        player.cam.fieldOfView = player.fov;
        player.inversedControls = false;
    }

    public void ResetGame()
    {
        ResetGameFromChallenge();
        Reset();
        player.Reset();
    }

    public void ResetGameFromChallenge()
    {
        ResetAllEffects();
    }


    public enum GameComboState
    {
        DEFAULT,
        SMOKE,
        HARD_SMOKE,
        FIRE
    }

    /// <summary>
    /// Scores one ball. Points are 1 + combo + comboExtra, so five perfects in a row give 2, 3, 4,
    /// 5 and 6, while a plain score gives 1 and ends the streak.
    /// </summary>
    public void Score(bool perfect = false)
    {
        if (!playing)
            return;

        if (perfect)
        {
            combo++;

            // Ball visuals step through SMOKE, HARD_SMOKE and FIRE for combos 1 to 3; beyond that
            // only comboExtra grows.
            if (combo < 4)
            {
                balls.ForEach(obj => obj.SetBallState((GameComboState)combo));
            }
            else
            {
                comboExtra++;
            }

            combo = Mathf.Min(3, combo);

            if (combo == 3)
            {
                instance.soundController.Play(SoundController.Sounds.FIRE2, 0.5f);
                instance.soundController.Play(SoundController.Sounds.FIRE_THROW, 1f);
                // Pitch climbs 0.1 per perfect past the third, for example 1.2 on the fifth in a
                // row.
                instance.soundController.PlayPitch(SoundController.Sounds.PERFECT, 1 + 0.1f * comboExtra, 0.4f);
            }

            if (combo == 3)
            {
                Vibrate();

                player.ShakeCamera();
            }

            player.PlayComboEffect((GameComboState)combo);
            player.ShowPerfectRing();

            soundController.PlayPitch(SoundController.Sounds.SWISH, 1 + comboExtra * 0.1f, 1f);
            
            perfectCount++;

            if (gameMode == GameMode.CHALLENGE && challengeCache.goal.type == ChallengesController.ChallengeGoalType.PERFECT_SCORE)
            {
                // In exact mode the current streak must equal the goal on some perfect; otherwise
                // the running perfect total only has to reach it.
                if (needExactScore && combo+comboExtra == challengeCache.goal.value)
                {
                    ChallengeCompleted();
                }
                if (!needExactScore && perfectCount >= challengeCache.goal.value)
                {
                    ChallengeCompleted();
                }
            }
        }
        else
        {
            combo = 0;
            comboExtra = 0;

            balls.ForEach(obj => obj.ResetEffects());

            soundController.Play(SoundController.Sounds.NET,0.4f);
        }

        // Checked again because a completed challenge above clears playing, so the ball that
        // completes a perfect goal adds no points.
        if (playing)
        {
            player.PlayScoreEffect((GameComboState)combo, comboExtra);
            score += 1 + combo + comboExtra;

            // In challenge mode this text is overwritten immediately afterwards by
            // RefreshChallengeProgress.
            UI.gameplayScoreField.text = string.Empty + score;

            ballsThrown++;

            if (gameMode == GameMode.CHALLENGE)
            {
                RefreshChallengeProgress();

                if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.OVERAL_SCORE)
                {
                    if (needExactScore)
                    {
                        // Landing exactly on the goal wins and passing it fails. With goal 10 and
                        // score 8, a perfect worth 3 gives 11 and fails.
                        if (score == challengeCache.goal.value)
                        {
                            ChallengeCompleted();
                        }
                        else
                        if (score >= challengeCache.goal.value)
                        {
                            ChallengeFailed();
                        }
                    }
                    
                    if (!needExactScore && score >= challengeCache.goal.value)
                    {
                        ChallengeCompleted();
                    }
                }

                // A non-perfect score resets combo to 0, so any plain score fails an only-perfects
                // challenge.
                if (onlyPerfects && combo == 0)
                {
                    ChallengeFailed();
                }
            }
        }
    }

    bool needExactScore;
    int perfectCount;
    bool onlyPerfects;

    bool onlyBursts;
    int timeLimitValueCache;
    bool hasTimeLimit;
    int challengeTimeDt;
    bool flippedView;
    int timeLimitBeforeRevive;

    /// <summary>
    /// Ends a challenge as a win only once: later calls see playing false and do nothing. Gameover
    /// follows after 3 seconds.
    /// </summary>
    public void ChallengeCompleted()
    {
        if (playing)
        {
            playing = false;

            if (Storage.vibration == 1)
            {
                if (tapticSupported)
                {
                    TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Success);
                }
                else
                {
                    Handheld.Vibrate();
                }
            }

            GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Level", string.Empty + UI.challengesController.challengeNumberCandidate);

            UI.gameplayTemporaryInfoField.gameObject.SetActive(true);
            UI.gameplayTemporaryInfoField.text = "challenge\ncomplete!";
            UI.gameplayScoreField.gameObject.SetActive(false);
            UI.gameplayChallengeTimeField.gameObject.SetActive(false);

            UI.gameplay.planeDistance = 2.6f;

            UI.challengesController.challengeCandidateCompleted = true;

            UI.confettiParticles.gameObject.SetActive(true);
            UI.confettiParticles.Play();

            DOVirtual.DelayedCall(3, Gameover);

            // Stores this challenge number as completed.
            Storage.Save("challenge" + UI.challengesController.challengeNumberCandidate, true);

            soundController.Play(SoundController.Sounds.COMPLETE, 1f);

            soundController.Play(SoundController.Sounds.FIREWORK, 1f);
        }
    }

    /// <summary>
    /// Stops the countdown (-1 disables it in Update) and forces a miss at a fixed point; force
    /// bypasses Miss's zero-score check.
    /// </summary>
    public void ChallengeFailed()
    {
        UI.gameplay.planeDistance = 2.6f;

        timeLimitBeforeRevive = timeLimit;
        timeLimit = -1;
        Miss(new Vector3(0,4,0), true);
    }

    /// <summary>
    /// Ends the round on a missed ball. Outside SURVIVAL challenges, a miss at score 0 is ignored
    /// unless forced.
    /// </summary>
    public void Miss(Vector3 failedBallPos, bool force = false)
    {
        if (gameMode != GameMode.CHALLENGE || challengeCache.goal.type != ChallengesController.ChallengeGoalType.SURVIVAL)
        {
            if (score == 0 && !force)
                return;
        }

        // Clamps the fail marker to x at most -1.2 and z within -4..4, so (0, 4, 6) becomes (-1.2,
        // 4, 4).
        failedBallPos.x = Mathf.Min(failedBallPos.x, -1.2f);
        failedBallPos.z = Mathf.Sign(failedBallPos.z) * Mathf.Min(4, Mathf.Abs(failedBallPos.z));

        if (playing)
        {
            playing = false;
         
            if (Storage.vibration == 1)
            {
                if (tapticSupported)
                {
                    TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Error);
                }
                else
                {
                    Handheld.Vibrate();
                }
            }
            
            player.ShowFail(failedBallPos);

            soundController.Play(SoundController.Sounds.FAIL,1f);

            var delay = (gameMode == GameMode.CHALLENGE) ? 2f : 1f;

            if (gameMode == GameMode.CHALLENGE)
            {
                GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level", string.Empty + UI.challengesController.challengeNumberCandidate);

                UI.gameplayTemporaryInfoField.gameObject.SetActive(true);
                UI.gameplayTemporaryInfoField.text = "Challenge\nfailed!";
                UI.gameplayScoreField.gameObject.SetActive(false);
                UI.gameplayChallengeTimeField.gameObject.SetActive(false);

                // A ball's miss keeps the remaining seconds for a SURVIVAL revive, as ChallengeFailed
                // does before it forces the miss.
                if (!force)
                    timeLimitBeforeRevive = timeLimit;
 
                if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.OVERAL_SCORE)
                {
                    if (needExactScore)
                    {
                        if (score >= challengeCache.goal.value)
                        {
                            // In exact-score challenges an overshoot is shown as goal - 1, for
                            // example 9 for a goal of 10, when the delayed callback rewrites the
                            // score text.
                            score = challengeCache.goal.value - 1;
                        }
                    }
                }
            }

            DOVirtual.DelayedCall(delay, delegate ()
            {
                UI.gameplay.planeDistance = 2.6f;

                if (gameMode == GameMode.CHALLENGE)
                {
                    UI.gameplayScoreField.text = score + string.Empty;
                    UI.gameplayTemporaryInfoField.gameObject.SetActive(false);
                }

                bool available = HZIncentivizedAd.IsAvailable();
                // In default mode a revive is offered only when the score is above 20% and at most
                // 100% of the best. With best 50, a score of 12 qualifies (0.24) but 60 does not
                // (1.2). A zero best gives infinity or NaN, which fails the test. Challenges
                // always qualify.
                float revivePercent = score*1f / Storage.bestScore;
                bool reviveRelevant = gameMode != GameMode.CHALLENGE ? (
                         revivePercent > 0.2f &&
                         revivePercent <= 1
                         ) : true;
                      

                if (available && reviveRelevant && !reviveUsed)
                {
                    GameAnalytics.NewDesignEvent("Game:ReviveSuggested");
                    UI.GameplayToRevive();
                }
                else
                {
                    UI.GameplayToGameover(false);
                }
            });
        }
    }

    /// <summary>
    /// Records the game over and saves a new default-mode best. It then either shows an
    /// interstitial or calls OnInterstitielClosed directly, so the game-over screen follows either
    /// way.
    /// </summary>
    public void Gameover()
    {
        gameoverCount++;
        GameAnalytics.NewDesignEvent("Game:Gameovers", gameoverCount);

        if (gameMode == GameMode.DEFAULT && score > Storage.bestScore)
        {
            Storage.Save("bestScore", score);
            ScoresController.ReportScore(score);
            GameAnalytics.NewDesignEvent("Game:Score", score);
            newRecord = true;
        }

        if (UI.shopController.tryState == ShopController.TryAttemptState.STARTED)
        {
            UI.shopController.tryState = ShopController.TryAttemptState.FINISHED;
        }

        if (shouldRequestReview)
            reviewRequestApproved = true;

        // Interstitials are tried on game overs 3, 6, 9 and so on. An unavailable ad goes straight
        // to the closed handler but still advances the threshold.
        if (gameoverCount == interstitielGameoverCount)
        {
            TelbetorPromo.FetchTelbetorSquare();

            telbetorSquareGameoverCount = gameoverCount + 2;

            if (HZInterstitialAd.IsAvailable())
                HZInterstitialAd.Show();
            else
                OnInterstitielClosed();


            interstitielGameoverCount += 3;
        }
        else
        {
            OnInterstitielClosed();
        }

        // The bottom banner is shown once, on the first counted game over.
        if (gameoverCount == 1)
        {
            HZBannerShowOptions showOptions = new HZBannerShowOptions();
            showOptions.Position = HZBannerAd.POSITION_BOTTOM;
            HZBannerAd.ShowWithOptions(showOptions);
        }
    }

    /// <summary>
    /// Continues after any interstitial: challenges return to the challenge list, and default games
    /// show the game-over view, with confetti and sounds if a record was set.
    /// </summary>
    public void OnInterstitielClosed()
    {
        if (gameMode == GameMode.CHALLENGE)
        {
            UI.GameplayToChallenges();
        }
        else
        {
            UI.GameplayToGameOverVisual();

            if (newRecord)
            {
                UI.confettiParticles.gameObject.SetActive(true);
                UI.confettiParticles.Play();

                soundController.Play(SoundController.Sounds.COMPLETE, 1);

                soundController.Play(SoundController.Sounds.FIREWORK,1);
            }
        }
    }

    /// <summary>
    /// Each Try method records its reward target before showing a rewarded video; the display
    /// listener grants it only on completion.
    /// </summary>
    public void TryRevive()
    {
        GameAnalytics.NewDesignEvent("Game:ReviveAccepted");

        UI.ResetRevive();
        currentVideoAdTarget = VideoAdTarget.REVIVE;
        HZIncentivizedAd.Show();
    }

    public void TryTry()
    {
        GameAnalytics.NewDesignEvent("Game:TryAccepted");

        currentVideoAdTarget = VideoAdTarget.TRY;
        HZIncentivizedAd.Show();
    }

    public void TrySpin()
    {
        GameAnalytics.NewDesignEvent("Game:TrySpin");

        currentVideoAdTarget = VideoAdTarget.SPIN;
        HZIncentivizedAd.Show();
    }

    public void Restart()
    {
        TelbetorPromo.RemoveTelbetorSquare();

        player.Reset();
        UI.GameoverToMenu();
    }

    public void SkipRevive()
    {
        UI.ResetRevive();
        UI.GameplayToGameover(true);
    }

    /// <summary>
    /// Resumes the round after a rewarded revive. The frame counter is set to -10000 so nothing
    /// spawns until StartFromRevive sets it back to 0, and the next interstitial is pushed three
    /// game overs away.
    /// </summary>
    public void Revive()
    {
        GameAnalytics.NewDesignEvent("Game:ReviveCompleted");

        interstitielGameoverCount = gameoverCount + 3;
        player.Reset();

        UI.ReviveToGameplay();

        playing = true;
        reviveUsed = true;
        combo = 0;
        comboExtra = 0;
        dt = -10000;

        UI.gameplay.planeDistance = 30;
    }

    /// <summary>
    /// Restarts spawning and the challenge timer after the revive pause. SURVIVAL resumes with the
    /// seconds left when the round ended, while other timed challenges restart their full limit.
    /// </summary>
    public void StartFromRevive()
    {
        dt = 0;

        if (instance.gameMode == GameMode.CHALLENGE && hasTimeLimit)
        {
            challengeTimeDt = 0;
            if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.SURVIVAL)
                timeLimit = timeLimitBeforeRevive;
            else
                timeLimit = timeLimitValueCache;
            UI.gameplayChallengeTimeField.gameObject.SetActive(true);
        }


        if (gameMode == GameMode.CHALLENGE)
        {
            RefreshChallengeProgress();
        }
    }

    /// <summary>
    /// Clears per-round scoring and spawn state; challenge flags are cleared separately in
    /// StartGame.
    /// </summary>
    void Reset()
    {
        score = 0;
        ballsThrown = 0;
        dt = 0;
        combo = 0;
        comboExtra = 0;
        reviveUsed = false;

        balls.ForEach(obj => obj.ResetEffects());

        UI.gameplayScoreField.text = string.Empty + score;

        skipNextSpawn = false;
        spawnQueueSize = 0;

        UI.confettiParticles.gameObject.SetActive(false);

        UI.gameplayTemporaryInfoField.gameObject.SetActive(false);
        UI.gameplayChallengeTimeField.gameObject.SetActive(false);
        UI.gameplayScoreField.gameObject.SetActive(true);

        newRecord = false;
    }

    int timeLimit = -1;
    int challengeSpeed = 1;

    /// <summary>
    /// Frame-based loop that spawns a ball each time dt reaches the interval and runs the challenge
    /// countdown.
    /// </summary>
    void Update()
    {
        if (playing)
        {
            // The default interval falls from 90 frames toward 25 as the curve rises over 95
            // scored balls. At 60 fps that is 1.5 s down to about 0.42 s when the curve reaches 1.
            float limit = 90 - 65 * difficulty.Evaluate(Mathf.Min(ballsThrown / 95f, 1f));
			if (gameMode == GameMode.CHALLENGE)
			{
				// Challenge speeds 1 to 4 give 90, about 68, about 47 and 25 frames.
				limit = 90 - 65 * (challengeSpeed - 1) / 3f;
			}
            

            if (dt >= limit)
            {
                dt = 0;
                SpawnBall();
            }

            dt++;

            // The countdown pauses while the revive counter is visible and stops entirely once
            // timeLimit is -1.
            if (hasTimeLimit && timeLimit > -1 && gameMode == GameMode.CHALLENGE && !UI.startFromReviveCounter.gameObject.activeSelf)
            {
                // Every 30 frames the timer field toggles visibility, which makes it blink. This
                // happens only when fewer than 10 seconds remain.
                if (challengeTimeDt % 30 == 0 && timeLimit < 10)
                {
                    UI.gameplayChallengeTimeField.gameObject.SetActive(!UI.gameplayChallengeTimeField.gameObject.activeSelf);
                }

                // challengeTimeDt counts 60 frames per one-second tick. It starts at 0, so the
                // first tick happens on the first frame.
                if (challengeTimeDt == 0)
                {
                    challengeTimeDt = 60;
                    timeLimit--;

                    var s = timeLimit % 60;
                    // Formats the time as 0M:SS, so 75 seconds shows as 01:15.
                    UI.gameplayChallengeTimeField.text = "0" + timeLimit / 60 + ":" + (s < 10 ? "0" : string.Empty) + s;

                    // At zero, SURVIVAL goals win and every other goal fails.
                    if (timeLimit == 0)
                    {
                        if (challengeCache.goal.type == ChallengesController.ChallengeGoalType.SURVIVAL)
                        {
                            ChallengeCompleted();
                        }
                        else
                        {
                            ChallengeFailed();
                        }
                    }
                }

                challengeTimeDt --;
            }
        }
    }

    /// <summary>
    /// True while a burst is in progress; SpawnBall then spawns at prevBallPosition instead of
    /// calling Spawn.
    /// </summary>
    public bool skipNextSpawn;
    public int spawnQueueSize;
    public float prevBallPosition;
    bool tapticSupported;

    /// <summary>
    /// Spawns one ball from the pool, or starts or continues a burst of balls sharing one z
    /// position.
    /// </summary>
    void SpawnBall()
    {
        // After 10 scored balls, each spawn has a 5% chance to start a burst; only-burst
        // challenges burst every time.
        bool spawnBurst = Random.value > 0.95f && ballsThrown > 10;
        if (gameMode == GameMode.CHALLENGE && onlyBursts)
        {
            spawnBurst = true;
        }

        if (spawnQueueSize == 0 && spawnBurst)
        {
            // Random.Range with ints excludes the max, so bursts are 2 or 3 balls. ballsThrown is
            // lowered by that count up front, offsetting the increments that scoring those balls
            // would add.
            spawnQueueSize = Random.Range(2, 4);
            ballsThrown -= spawnQueueSize;
            skipNextSpawn = true;
            if (gameMode == GameMode.CHALLENGE && onlyBursts)
            {
                // Only-burst challenges pick a fresh z in -2.5..2.5 for each burst instead of
                // reusing the last ball's position.
                prevBallPosition = -2.5f + Random.Range(0f,5);
            }
        }

        // Takes the first dead ball; if every ball is live, balls[0] is reused.
        var ball = balls[0];
        for (int i = 0; i < BALLS_POOL_SIZE; i++)
        {
            if (balls[i].dead)
            {
                ball = balls[i];
                break;
            }
        }

        if (!skipNextSpawn)
        {
            ball.Spawn((GameComboState)combo);
        }
        else
        {
            ball.SpawnAtZ((GameComboState)combo, prevBallPosition);
            spawnQueueSize--;

            if (spawnQueueSize == 0)
            {
                skipNextSpawn = false;
                // After the last burst ball, the negative counter adds 45 frames before the next
                // regular spawn.
                dt = -45;
            }
            else
            {
                // Remaining burst balls follow every 0.13 s by recursion, bypassing the Update
                // frame counter, while the round is still played.
                DOVirtual.DelayedCall(0.13f, delegate
                {
                    if (playing)
                        SpawnBall();
                });
            }
        }

        // Remembered so a following burst spawns at the same z.
        prevBallPosition = ball.transform.position.z;
    }

    /// <summary>
    /// Opens a Facebook or Instagram page, in the app when its URL scheme is found and otherwise in
    /// the browser.
    /// </summary>
    public void GotoSocial()
    {
        if (UI.IsFacebookButton())
        {
            bool fbInstalled = CustomNative.CheckURLScheme("fb");
            string fbLink = "fb://profile/000000000000000";
            fbLink = "fb://page/000000000000000";
            fbInstalled = CustomNative.CheckURLScheme("com.facebook.katana");
            Application.OpenURL(fbInstalled ? fbLink : "https://www.facebook.com/examplestudio");
        }
        else
        if (UI.IsInstagramButton())
        {
            bool isInstalled = CustomNative.CheckURLScheme("instagram");
            string link = "instagram://user?username=examplestudio";
            isInstalled = CustomNative.CheckURLScheme("com.instagram.android");
            Application.OpenURL(isInstalled ? link : "https://www.instagram.com/examplestudio");
        }
    }

    public void OpenScores()
    {
        ScoresController.ShowLeaderboard();
    }

    /// <summary>
    /// Plays a success haptic when vibration is enabled (stored as 1), using Handheld.Vibrate where
    /// taptic is not used.
    /// </summary>
    public void Vibrate()
    {
        if (Storage.vibration == 1)
        {
            if (tapticSupported)
            {
                TapticPlugin.TapticManager.Notification(TapticPlugin.NotificationFeedback.Success);
            }
            else
            {
                Handheld.Vibrate();
            }
        }
    }
}
