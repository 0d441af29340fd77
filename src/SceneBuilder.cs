/*
 * Creates the whole game at startup in code: a root object carrying GameController,
 * SoundController and its audio sources, the player rig with its camera, and the UI with every
 * screen. Each button is a CustomButtonScript whose click listener points at a UIController or
 * GameController method. Templates for balls, hoops, nets and buttons are parented to an inactive
 * "Prefabs" object, and the shop and challenge controllers get lists and prefabs pointing at them.
 * Build must set the static game before BuildUI runs, because the button listeners read it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Effect = ChallengesController.ChallengeEffect;
using EffectType = ChallengesController.ChallengeEffectType;
using Goal = ChallengesController.ChallengeGoal;
using GoalType = ChallengesController.ChallengeGoalType;

/// <summary>
/// The game's start: builds the scene that the editor would hold, with the inspector's values,
/// before the first frame. Meshes and materials are blank placeholders of distinct colours.
/// </summary>
public class SceneBuilder
{
    /// <summary>
    /// Set in Build and read by BuildUI, BuildShop and BuildChallenges when they wire button
    /// listeners.
    /// </summary>
    static GameController game;

    /// <summary>
    /// With no load type given, Unity calls this once after the first scene loads, so no object in
    /// the scene is needed to start the game.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Build()
    {
        GameObject root = new GameObject("Game");
        game = root.AddComponent<GameController>();
        SoundController sound = root.AddComponent<SoundController>();
        // Three plain sources and two pitch sources, all on the root object.
        sound.players = new[] { root.AddComponent<AudioSource>(), root.AddComponent<AudioSource>(), root.AddComponent<AudioSource>() };
        sound.pitchPlayers = new[] { root.AddComponent<AudioSource>(), root.AddComponent<AudioSource>() };
        // One clip a Sounds value, in the enum's order.
        string[] names = System.Enum.GetNames(typeof(SoundController.Sounds));
        sound.sounds = new AudioClip[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Each clip is one sample long, one channel, 44100 Hz and not streamed; no sample data
            // is set.
            sound.sounds[i] = AudioClip.Create(names[i], 1, 1, 44100, false);
        }
        // A straight line from (0, 0) to (1, 1).
        game.difficulty = AnimationCurve.Linear(0, 0, 1, 1);

        game.player = BuildPlayer();

        Transform prefabs = new GameObject("Prefabs").transform;
        // Objects parented here are inactive in the hierarchy, so their Awake, Start and Update
        // don't run. Instantiate copies keep activeSelf true and become active once they are
        // parented under an active object.
        prefabs.gameObject.SetActive(false);

        game.UI = BuildUI(prefabs);
    }

    static PlayerController BuildPlayer()
    {
        Camera cam = new GameObject("Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(-8, 7.3f, 0);
        // A 90° yaw makes the camera look along +x, and a 30° pitch tilts it down.
        cam.transform.rotation = Quaternion.Euler(30, 90, 0);
        cam.backgroundColor = new Color(0.3f, 0.5f, 0.8f);

        PlayerController player = new GameObject("Player").AddComponent<PlayerController>();
        Transform t = player.transform;
        player.cam = cam;
        // The Fail transform is created at the root, not under the player.
        player.fail = new GameObject("Fail").transform;
        player.playerNet = Add<Cloth>("NetCloth", t);
        player.perfectRing = Add<ParticleSystem>("PerfectRing", t);
        player.comboEffects = new List<ParticleSystem> { Add<ParticleSystem>("Combo1", t), Add<ParticleSystem>("Combo2", t), Add<ParticleSystem>("Combo3", t) };

        // ScoreField is a bare Transform holding the ScoreText mesh; scoreFieldText points at the
        // text's own transform.
        player.scoreField = Add<Transform>("ScoreField", t);
        TextMesh scoreText = Add<TextMesh>("ScoreText", player.scoreField);
        scoreText.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat(Color.white);
        player.scoreFieldText = scoreText.transform;

        player.dummyMaterial = Mat(Color.black);
        player.defaultScoreTextColor = new Color(1, 0.8f, 0.2f);

        player.hoop = Add<MeshFilter>("Ring", t).gameObject;
        player.hoop.AddComponent<MeshRenderer>();
        player.net = Add<SkinnedMeshRenderer>("NetMesh", t);
        return player;
    }

    static UIController BuildUI(Transform prefabs)
    {
        UIController ui = new GameObject("UI").AddComponent<UIController>();
        Transform t = ui.transform;

        Transform menu = Add<RectTransform>("Menu", t);
        ui.menu = menu.gameObject;
        Add<StartGameButton>("Play", menu);
        Button("Shop", menu, ui.MenuToShop);
        Button("Challenges", menu, ui.MenuToChallenges);
        // Button returns the button's Transform, so Facebook and Instagram become children of the
        // Social button.
        Transform social = Button("Social", menu, game.GotoSocial);
        ui.facebookButton = Add<Image>("Facebook", social).gameObject;
        // Facebook starts hidden. The first ShowMenu then flips it on and sets Instagram to the
        // opposite, which is off.
        ui.facebookButton.SetActive(false);
        ui.instagramButton = Add<Image>("Instagram", social).gameObject;
        Button("Scores", menu, game.OpenScores);
        // The Sound and Vibration buttons carry their own Text, which RefreshSettings rewrites.
        ui.soundButtonField = Button("Sound", menu, ui.SwitchSound).gameObject.AddComponent<Text>();
        ui.vibrationButtonField = Button("Vibration", menu, ui.SwitchVibration).gameObject.AddComponent<Text>();
        ui.logoBall = Add<MeshRenderer>("Logo", menu);

        ui.gameplay = Add<Canvas>("Gameplay", t);
        Transform gameplay = ui.gameplay.transform;
        ui.gameplayScoreField = Label("Score", gameplay);
        // GameplayUIController writes to the same Text object as ui.gameplayScoreField.
        ui.gameplay.gameObject.AddComponent<GameplayUIController>().scoreField = ui.gameplayScoreField;
        ui.gameplayChallengeTimeField = Label("Time", gameplay);
        ui.gameplayTemporaryInfoField = Label("Info", gameplay);
        ui.startFromReviveCounter = Label("Counter", gameplay);
        ui.startFromReviveCounter.gameObject.SetActive(false);
        ui.confettiParticles = Add<ParticleSystem>("Confetti", gameplay);
        ui.gameplay.gameObject.SetActive(false);

        Transform revive = Add<RectTransform>("ReviveScreen", t);
        ui.revive = revive.gameObject;
        Button("Revive", revive, game.TryRevive);
        Button("Skip", revive, game.SkipRevive);
        ui.revive.SetActive(false);

        // PrizeMachine sits on the Gameover object itself, so ui.gameover and the machine are one
        // GameObject, and hiding one hides the other.
        ui.prizeMachine = Add<PrizeMachine>("Gameover", t);
        Transform gameover = ui.prizeMachine.transform;
        ui.gameover = gameover.gameObject;
        ui.resultField = Label("Result", gameover);
        ui.bestField = Label("Best", gameover);
        ui.newRecordField = Label("NewRecord", gameover, "New record!").gameObject;
        Button("Restart", gameover, game.Restart);
        // Spin is the machine's spinButton, which PrizeMachine.Refresh shows or hides.
        ui.prizeMachine.spinButton = Button("Spin", gameover, game.TrySpin).gameObject;
        ui.prizeMachine.drum = Add<IdleRotator>("Drum", gameover);
        ui.prizeMachine.prizeField = Label("Prize", gameover);
        ui.gameover.SetActive(false);

        ui.shopController = BuildShop(t, prefabs, ui);
        ui.challengesController = BuildChallenges(t, prefabs, ui);
        return ui;
    }

    static ShopController BuildShop(Transform parent, Transform prefabs, UIController ui)
    {
        ShopController shop = Add<ShopController>("Shop", parent);
        Transform t = shop.transform;
        // Each tab is a panel with a child named "Grid".
        shop.ballsTab = Tab("Balls", t);
        shop.hoopsTab = Tab("Hoops", t);
        shop.netsTab = Tab("Nets", t);
        ui.unlockedField = Label("Unlocked", t);
        Button("Back", t, ui.ShopToMenu);

        // The item info panel is a child of the shop, so hiding the shop hides it too.
        ui.info = Add<RectTransform>("ItemInfo", t).gameObject;
        ui.infoField = Label("Item", ui.info.transform);
        Button("Try", ui.info.transform, game.TryTry);
        Button("Close", ui.info.transform, ui.CloseInfo);
        ui.info.SetActive(false);

        shop.selectedColor = new Color(1, 0.8f, 0.2f);
        shop.defaultColor = Color.white;
        shop.itemLockedColor = new Color(0.2f, 0.2f, 0.2f);

        // The order matters: index 2, Rainbow, is picked out below for its gradient flash.
        shop.balls = new List<GameObject>
        {
            Ball("Ball", new Color(1, 0.5f, 0), prefabs),
            Ball("Tennis", new Color(0.8f, 1, 0.2f), prefabs),
            Ball("Rainbow", new Color(0.9f, 0.3f, 0.9f), prefabs)
        };
        BallController rainbow = shop.balls[2].GetComponent<BallController>();
        rainbow.useGradientFlashColor = true;
        rainbow.gradientFlashColor = new Gradient();
        // Colour runs red, green, blue across 0, 0.5 and 1, and alpha stays 1 throughout.
        rainbow.gradientFlashColor.SetKeys(
            new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.green, 0.5f), new GradientColorKey(Color.blue, 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });

        shop.hoops = new List<GameObject>
        {
            Hoop("Hoop", Color.red, prefabs),
            Hoop("GoldHoop", new Color(1, 0.85f, 0.1f), prefabs),
            Hoop("NeonHoop", new Color(0.1f, 1, 0.9f), prefabs)
        };
        shop.nets = new List<GameObject>
        {
            Net("Net", Color.white, prefabs),
            Net("NoNet", Color.clear, prefabs),
            Net("GoldNet", new Color(1, 0.85f, 0.1f), prefabs)
        };

        // A shop button is an Image plus a CustomButtonScript.
        shop.shopButtonPrefab = Add<Image>("ShopButton", prefabs).gameObject;
        shop.shopButtonPrefab.AddComponent<CustomButtonScript>();

        shop.gameObject.SetActive(false);
        return shop;
    }

    static ChallengesController BuildChallenges(Transform parent, Transform prefabs, UIController ui)
    {
        ChallengesController challenges = Add<ChallengesController>("ChallengesScreen", parent);
        challenges.grid = Add<RectTransform>("Grid", challenges.transform);
        Button("Back", challenges.transform, ui.ChallengesToMenu);

        // Challenge buttons get a Text on the button's own object, which
        // ChallengesController.Refresh fills in.
        challenges.challengeButtonPrefab = Add<CustomButtonScript>("ChallengeButton", prefabs).gameObject;
        challenges.challengeButtonPrefab.AddComponent<Text>();

        // Eight challenges, numbered 1 to 8 by their index. In the three-column grid the last one,
        // i = 7, sits at (0, -470).
        challenges.challenges = new[]
        {
            new ChallengesController.Challenge(new Goal(GoalType.OVERAL_SCORE, 10)),
            new ChallengesController.Challenge(new Goal(GoalType.PERFECT_SCORE, 3)),
            new ChallengesController.Challenge(new Goal(GoalType.SURVIVAL, 30), new Effect(EffectType.TIME_LIMIT, 30)),
            new ChallengesController.Challenge(new Goal(GoalType.OVERAL_SCORE, 15), new Effect(EffectType.EXACT_MATCH)),
            new ChallengesController.Challenge(new Goal(GoalType.OVERAL_SCORE, 15), new Effect(EffectType.REVERSED_CONTROLS), new Effect(EffectType.SPEED, 2)),
            new ChallengesController.Challenge(new Goal(GoalType.PERFECT_SCORE, 5), new Effect(EffectType.ONLY_PERFECTS)),
            new ChallengesController.Challenge(new Goal(GoalType.OVERAL_SCORE, 20), new Effect(EffectType.ONLY_BURSTS), new Effect(EffectType.SMALL)),
            new ChallengesController.Challenge(new Goal(GoalType.OVERAL_SCORE, 20), new Effect(EffectType.FLIP_VIEW), new Effect(EffectType.TIME_LIMIT, 60), new Effect(EffectType.SPEED, 3))
        };

        challenges.gameObject.SetActive(false);
        return challenges;
    }

    static GameObject Ball(string name, Color color, Transform prefabs)
    {
        // The Rigidbody and SphereCollider are created with the ball because BallController sets
        // the Rigidbody's velocity and passes the SphereCollider to the net.
        GameObject ball = new GameObject(name, typeof(Rigidbody), typeof(SphereCollider));
        ball.transform.SetParent(prefabs);
        ball.AddComponent<MeshRenderer>().sharedMaterial = Mat(color);

        BallController controller = ball.AddComponent<BallController>();
        controller.smoke = Add<ParticleSystem>("Smoke", ball.transform);
        controller.hardSmoke = Add<ParticleSystem>("HardSmoke", ball.transform);
        controller.fire = Add<ParticleSystem>("Fire", ball.transform);
        // The plain flash uses the ball's own colour.
        controller.defaultFlashColor = color;
        controller.fireFlashColor = new Color(1, 0.3f, 0);
        controller.idleRotation = new Vector3(-20, 30, 0);
        return ball;
    }

    static GameObject Hoop(string name, Color color, Transform prefabs)
    {
        GameObject hoop = new GameObject(name);
        hoop.transform.SetParent(prefabs);
        hoop.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        hoop.AddComponent<MeshRenderer>().sharedMaterial = Mat(color);
        return hoop;
    }

    static GameObject Net(string name, Color color, Transform prefabs)
    {
        Material material = new Material(Shader.Find("Particles/Alpha Blended"));
        // Legacy particle shaders take their tint from _TintColor, so material.color would not set
        // it.
        material.SetColor("_TintColor", color);

        MeshRenderer net = Add<MeshRenderer>(name, prefabs);
        net.sharedMaterial = material;
        return net.gameObject;
    }

    static Material Mat(Color color)
    {
        Material material = new Material(Shader.Find("Standard"));
        // material.color sets the Standard shader's _Color.
        material.color = color;
        return material;
    }

    static GameObject Tab(string name, Transform parent)
    {
        Transform tab = Add<RectTransform>(name, parent);
        Add<RectTransform>("Grid", tab);
        return tab.gameObject;
    }

    /// <summary>
    /// Creating the GameObject with typeof(T) adds T at creation. For T = RectTransform this swaps
    /// the object's Transform, and for T = Transform it returns the object's own transform.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(T));
        go.transform.SetParent(parent);
        return go.GetComponent<T>();
    }

    static Transform Button(string name, Transform parent, UnityAction call)
    {
        CustomButtonScript button = Add<CustomButtonScript>(name, parent);
        // CustomButtonScript plays the button sound before this listener runs.
        button.onClick.AddListener(call);
        return button.transform;
    }

    /// <summary>
    /// Labels start empty unless a text is given.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }
}
