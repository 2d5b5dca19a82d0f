/*
 * Signs the player in to Google Play Games and posts level, star and combat power scores to three
 * leaderboards, from a singleton that survives scene loads and is set up in Start. Start signs in
 * once if the network check passes, then loads the highest values already posted from PlayerPrefs.
 * Each Post method reports only while signed in and when the value is at least that cached high,
 * then raises the cache.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using solrezo;

public class LeaderBoardControl : MonoBehaviour {

	/// <summary>
	/// Assigned in Start, so GetInstance returns null until this component's Start has run.
	/// </summary>
	private static LeaderBoardControl _instance;
	private bool mAuthenticating = false;

	private int mHighestPostedLevel;
	private int mHighestPostedStar;
	private long mHighestPostedCombatPower;

	public static LeaderBoardControl GetInstance()
	{
		return LeaderBoardControl._instance;
	}

	void Start () 
	{
		LeaderBoardControl._instance = this;
		GameObject.DontDestroyOnLoad (base.gameObject);
		if (solrezo.MPHelper.checkInternetAvail () && sAutoAuthenticate) {
			Authenticate ();
			sAutoAuthenticate = false;
		}
		mHighestPostedStar = PlayerPrefs.GetInt ("topStar", 0);
		mHighestPostedLevel = PlayerPrefs.GetInt ("topLevel", 0);
		// long.Parse throws if the stored string is not a valid number.
		mHighestPostedCombatPower = long.Parse(PlayerPrefs.GetString ("topCombatPower", "0"));

	}

	public bool Authenticated { 
		get { return Social.Active.localUser.authenticated; } 
	}
	/// <summary>
	/// Skips while already signed in or while a sign-in is in flight; the flag clears in the
	/// callback whether sign-in succeeds or fails.
	/// </summary>
	public void Authenticate() {
		if (Authenticated || mAuthenticating) {
			Debug.LogWarning("Ignoring repeated call to Authenticate().");
			return;
		}

		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.InitializeInstance (new PlayGamesClientConfiguration.Builder ().EnableSavedGames ().Build ());
		PlayGamesPlatform.Activate ();

		mAuthenticating = true;
		Social.localUser.Authenticate((bool success) => {
			mAuthenticating = false;
			if (success) {
				Debug.Log("Login successful!");
			} else {
				Debug.LogWarning("Failed to sign in with Google Play Games.");
			}
		});
	}

	public void PostHighLevel(int _level) {
		// Equal values pass this check, so the same level can be reported again; levels of 1 or
		// lower are never sent.
		if (Authenticated && _level >= mHighestPostedLevel) {
			if (_level > 1) {
				Social.ReportScore(_level, "LEADERBOARD_ID_HIGHEST_LEVEL", (bool success) => {
					if (success) {
						Debug.Log("PostHighLevel success");
					} else {
						Debug.LogError("PostHighLevel failed");
					}
				});
				mHighestPostedLevel = _level;
			}
		}
	}
	public void PostHighStar(int _star){
		if (Authenticated && _star >= mHighestPostedStar) {
			if (_star > 0) {
				Social.ReportScore(_star, "LEADERBOARD_ID_HIGHEST_STAR", (bool success) => {
				});
				mHighestPostedStar = _star;
			}
		}

	}
	public void PostHighCombatPower(long _combatPower){
		if (Authenticated && _combatPower >= mHighestPostedCombatPower) {
			if (_combatPower > 1) {
				Social.ReportScore(_combatPower, "LEADERBOARD_ID_HIGHEST_COMBAT_POWER", (bool success) => {

				});
				mHighestPostedCombatPower = _combatPower;
			}
		}
	}


	public void ShowLeaderBoard(){
		if (solrezo.MPHelper.checkInternetAvail ()) {
			if (Social.Active.localUser.authenticated) {
				PlayGamesPlatform.Instance.ShowLeaderboardUI ();
			} else {
				Social.Active.localUser.Authenticate ((bool success) => {
					if (success) {
						PlayGamesPlatform.Instance.ShowLeaderboardUI ();
					}
				});

			}
		}
	}

	private bool sAutoAuthenticate = true;
}
