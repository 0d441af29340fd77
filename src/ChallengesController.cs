/*
 * Builds one button per entry of challenges in a three-column grid, each wired to its own 1-based
 * number, then labels them from saved flags. Refresh relabels the grid's children by index, so
 * Init has to run before it and the grid must hold only these buttons, in creation order. Show
 * refreshes the labels before showing the screen. Clicking an unlocked challenge clears the
 * candidate fields, swaps this screen for gameplay and starts a CHALLENGE round. UnlockNext saves
 * the unlock flag of the lowest number still locked.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenges screen: a button a challenge, locked until "challenge_unlocked_N" is saved and
/// marked done once "challengeN" is. Challenge numbers are 1-based.
/// </summary>
public class ChallengesController : MonoBehaviour
{
    public Challenge[] challenges;
    public GameObject challengeButtonPrefab;
    public Transform grid;

    [HideInInspector] public int challengeNumberCandidate;
    [HideInInspector] public bool challengeCandidateCompleted;

    public void Init()
    {
        for (int i = 0; i < challenges.Length; i++)
        {
            int number = i + 1;
            GameObject button = Instantiate(challengeButtonPrefab);

            button.name = "Challenge" + number;
            button.transform.SetParent(grid);
            // Three columns 170 apart, rows 170 apart downwards: for i = 4 (challenge 5), i % 3 =
            // 1 and i / 3 = 1, giving (0, -300).
            button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-170 + 170 * (i % 3), -130 - 170 * (i / 3), 0);
            // number is declared inside the loop, so each delegate captures its own copy and
            // button i always reports i + 1.
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate { ClickedOnChallenge(number); });
        }

        Refresh();
    }

    public void Show()
    {
        Refresh();
        gameObject.SetActive(true);
    }

    void Refresh()
    {
        for (int i = 0; i < challenges.Length; i++)
        {
            int number = i + 1;
            // The label lists the goal's type and value; the challenge's effects are not shown.
            string label = number + ": " + challenges[i].goal.type + " " + challenges[i].goal.value;

            // The lock check comes first, so a challenge that is saved as done but not unlocked
            // still reads "locked".
            if (!Storage.GetBool("challenge_unlocked_" + number))
                label = number + ": locked";
            else if (Storage.GetBool("challenge" + number))
                label += " - done";

            grid.GetChild(i).GetComponent<Text>().text = label;
        }
    }

    void ClickedOnChallenge(int number)
    {
        if (!Storage.GetBool("challenge_unlocked_" + number))
            return;

        // These two fields stay set after the click so the end of the round knows which challenge
        // was played and whether it was completed.
        challengeNumberCandidate = number;
        challengeCandidateCompleted = false;

        gameObject.SetActive(false);
        GameController.instance.UI.gameplay.gameObject.SetActive(true);

        GameController.instance.StartGame(GameController.GameMode.CHALLENGE);
    }

    public void UnlockNext()
    {
        // Numbers are checked from 1 upward: with 1 and 2 unlocked, only "challenge_unlocked_3" is
        // saved. If every challenge is unlocked, nothing is saved.
        for (int number = 1; number <= challenges.Length; number++)
        {
            if (!Storage.GetBool("challenge_unlocked_" + number))
            {
                Storage.Save("challenge_unlocked_" + number, true);
                return;
            }
        }
    }

    [System.Serializable]
    public class Challenge
    {
        public ChallengeEffect[] effects;
        public ChallengeGoal goal;

        public Challenge(ChallengeGoal goal, params ChallengeEffect[] effects)
        {
            this.goal = goal;
            this.effects = effects;
        }
    }

    [System.Serializable]
    public class ChallengeEffect
    {
        public ChallengeEffectType type;
        public int value;

        public ChallengeEffect(ChallengeEffectType type, int value = 0)
        {
            this.type = type;
            this.value = value;
        }
    }

    [System.Serializable]
    public class ChallengeGoal
    {
        public ChallengeGoalType type;
        public int value;

        public ChallengeGoal(ChallengeGoalType type, int value)
        {
            this.type = type;
            this.value = value;
        }
    }

    public enum ChallengeEffectType
    {
        EXACT_MATCH,
        ONLY_PERFECTS,
        REVERSED_CONTROLS,
        ONLY_BURSTS,
        SMALL,
        FLIP_VIEW,
        TIME_LIMIT,
        SPEED
    }

    public enum ChallengeGoalType
    {
        OVERAL_SCORE,
        PERFECT_SCORE,
        SURVIVAL
    }
}
