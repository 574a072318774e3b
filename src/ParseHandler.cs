using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// The score and push server client: the best score of each signed-in player per level (class
/// "Score": fbId, level, score) and this device's push channel. Server calls are tasks, polled
/// in coroutines. Sits on the managers object of LoginScene.
/// </summary>
public class ParseHandler : MonoBehaviour {
	public static ParseHandler instance = null;

	private const string SCORE_CLASS = "Score";
	private const string PUSH_CHANNEL = "global";

	/// <summary>
	/// Level, then Facebook id, then that player's best score.
	/// </summary>
	private Dictionary<int, Dictionary<string, int>> mScores = new Dictionary<int, Dictionary<string, int>>();

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Subscribes the device when notifications are on, as they are for a new player.
	/// </summary>
	void Start () {
		if (DBHandler.instance.notification) {
			SubscribeNotification();
		}
	}

	/// <summary>
	/// Forgets the scores fetched for the last signed-in player.
	/// </summary>
	public void Clear () {
		mScores.Clear();
	}

	/// <summary>
	/// Fetches the best scores of these players (the player's own id first), then posts
	/// OnSynScoreSuccessNotifictation.
	/// </summary>
	public void FetchScores (List<string> fbIds) {
		StartCoroutine(FetchScoresEnumerator(fbIds));
	}

	/// <summary>
	/// The best scores of the player and the friends on a level, by Facebook id.
	/// </summary>
	public Dictionary<string, int> GetScores (int level) {
		Dictionary<string, int> scores;
		return mScores.TryGetValue(level, out scores) ? scores : new Dictionary<string, int>();
	}

	/// <summary>
	/// Keeps a completed level's score as the signed-in player's best when it beats the last one.
	/// </summary>
	public void SaveScore (int level, int score) {
		string fbId = FBHandler.instance.user.userId;
		if (!FB.IsLoggedIn || fbId == null) {
			return;
		}
		SetScore(level, fbId, score);
		StartCoroutine(SaveScoreEnumerator(fbId, level, score));
	}

	public void SubscribeNotification () {
		ParsePush.SubscribeAsync(PUSH_CHANNEL);
	}

	public void UnSubscribeNotification () {
		ParsePush.UnsubscribeAsync(PUSH_CHANNEL);
	}

	private IEnumerator FetchScoresEnumerator (List<string> fbIds) {
		Task<IEnumerable<ParseObject>> task = ParseObject.GetQuery(SCORE_CLASS).WhereContainedIn("fbId", fbIds).FindAsync();
		while (!task.IsCompleted) {
			yield return null;
		}
		foreach (ParseObject row in task.Result) {
			SetScore(row.Get<int>("level"), row.Get<string>("fbId"), row.Get<int>("score"));
		}
		NotificationCenter.defaultCenter.PostNotification(this, "OnSynScoreSuccessNotifictation");
	}

	private IEnumerator SaveScoreEnumerator (string fbId, int level, int score) {
		Task<IEnumerable<ParseObject>> find = ParseObject.GetQuery(SCORE_CLASS).WhereEqualTo("fbId", fbId).WhereEqualTo("level", level).FindAsync();
		while (!find.IsCompleted) {
			yield return null;
		}
		ParseObject row = null;
		foreach (ParseObject found in find.Result) {
			row = found;
		}
		if (row == null) {
			row = new ParseObject(SCORE_CLASS);
			row["fbId"] = fbId;
			row["level"] = level;
		} else if (row.Get<int>("score") >= score) {
			yield break;
		}
		row["score"] = score;
		Task save = row.SaveAsync();
		while (!save.IsCompleted) {
			yield return null;
		}
	}

	private void SetScore (int level, string fbId, int score) {
		if (!mScores.ContainsKey(level)) {
			mScores[level] = new Dictionary<string, int>();
		}
		int best;
		if (!mScores[level].TryGetValue(fbId, out best) || score > best) {
			mScores[level][fbId] = score;
		}
	}
}
