/*
 * Activates the Google Play Games social platform and signs in. Scores are reported only when
 * signed in and outside the macOS editor. Opening the leaderboard without a sign-in retries
 * authentication instead.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class ScoresController {

	public static void Init() {
		PlayGamesPlatform.Activate();
		
		Social.localUser.Authenticate((bool success) => {
			
		});
	}

	public static void ReportScore(long score) {
		if (Social.localUser.authenticated && Application.platform != RuntimePlatform.OSXEditor) {
			string leaderboardId = "YOUR_LEADERBOARD_ID";

			Social.ReportScore(score, leaderboardId, (bool success) => { });
		}
	}

	public static void ShowLeaderboard() {
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI();
		}
		else {
			Social.localUser.Authenticate((bool success) => {
				
			});
		}
	}
}
