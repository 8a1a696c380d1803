/*
 * Connects to the game service on Start, shows "Connected" or "Disconnected" in a label as the
 * player's state changes, and submits cMenu.rating to the "Top Soldiers" leaderboard on connection
 * and when the leaderboard button runs. Both paths send score results to one handler, which logs
 * the new all-time global score or the error code and description. The handler is removed before
 * each add, so this object holds it at most once, and OnDestroy drops all three static
 * subscriptions.
 */
using UnityEngine;
   
public class GameServices_Manager : MonoBehaviour {

	public UILabel lbl_GameCenterInfo;
	public ConnectMenu cMenu;

	void Start() {
		SA_Singleton<UM_GameServiceManager>.Instance.Connect();
		
		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
	}
	
	/// <summary>
	/// Opens the leaderboard UI, then submits the current rating in the same call.
	/// </summary>
	public void act_ShowLeaderBoards() {
		SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
		UM_GameServiceManager.ActionScoreSubmitted -= HandleActionScoreSubmitted;
		UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
		SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("Top Soldiers", cMenu.rating);
	}
	
	private void OnPlayerConnected() {
		lbl_GameCenterInfo.text = "Connected";
		UM_GameServiceManager.ActionScoreSubmitted -= HandleActionScoreSubmitted;

		UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
		SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("Top Soldiers", cMenu.rating);
	}
	
	private void OnPlayerDisconnected() {
		lbl_GameCenterInfo.text = "Disconnected";
	}

	private void OnDestroy() {
		UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
		UM_GameServiceManager.ActionScoreSubmitted -= HandleActionScoreSubmitted;
	}
	
	private void HandleActionScoreSubmitted(UM_LeaderboardResult res) {
		
		if(res.IsSucceeded) {
			// On success the log reports the player's all-time global entry read back from the
			// result's leaderboard.
			UM_Score score = res.Leaderboard.GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
			Debug.Log("Score submitted, new player high score: " + score.LongScore);
		} else {
			Debug.Log("Score submission failed: " + res.Error.Code + " / " + res.Error.Description );
		}
	}
}
