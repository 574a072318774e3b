using UnityEngine;

/// <summary>
/// The player's saved state: gems, hearts, booster stock, settings, the rate prompt and the
/// first-purchase flag. Every value lives in PlayerPrefs and is saved when it changes, so it
/// survives a restart; a new player starts with the defaults below. Sits on the managers object
/// of LoginScene.
/// </summary>
public class DBHandler : MonoBehaviour {
	public static DBHandler instance = null;

	private const int START_GEM = 20;
	private const int MAX_LIFE = 5;
	private const int START_GAME_ITEM = 3;
	/// <summary>
	/// Boosters one bought refill adds.
	/// </summary>
	private const int REFILL_GAME_ITEM = 3;
	private const int FIRST_IAP_REWARD_GEM = 20;

	private const string KEY_GEM = "gem";
	private const string KEY_LIFE = "life";
	private const string KEY_GAME_ITEM = "gameItem_";
	private const string KEY_MUSIC = "musicOn";
	private const string KEY_SOUND = "soundOn";
	private const string KEY_NOTIFICATION = "notification";
	private const string KEY_IAP = "iap";
	private const string KEY_RATED = "rated";
	private const string KEY_RATE_BONUS = "rateBonus";
	private const string KEY_RATE_POP_SECOND = "ratePopSecond";

	void Awake () {
		instance = this;
		// The managers' object lives through every scene load.
		DontDestroyOnLoad(gameObject);
	}

	public bool musicOn {
		get { return GetBool(KEY_MUSIC, true); }
		set { SetBool(KEY_MUSIC, value); }
	}

	public bool soundOn {
		get { return GetBool(KEY_SOUND, true); }
		set { SetBool(KEY_SOUND, value); }
	}

	public bool notification {
		get { return GetBool(KEY_NOTIFICATION, true); }
		set { SetBool(KEY_NOTIFICATION, value); }
	}

	/// <summary>
	/// Set once a gem purchase has gone through.
	/// </summary>
	public bool iap {
		get { return GetBool(KEY_IAP, false); }
		set { SetBool(KEY_IAP, value); }
	}

	/// <summary>
	/// Set once the player has rated, so the rate reward is paid once.
	/// </summary>
	public bool rated {
		get { return GetBool(KEY_RATED, false); }
		set { SetBool(KEY_RATED, value); }
	}

	/// <summary>
	/// What the rate prompt offers: 0 the first time it is shown, 1 the second time, 2 (with
	/// Config.RATE_BONUS_GEM gems) from the third time on.
	/// </summary>
	public int rateBonus {
		get { return PlayerPrefs.GetInt(KEY_RATE_BONUS, 0); }
	}

	/// <summary>
	/// When the rate prompt was last shown. The prompt sets it each time it opens; every showing
	/// after the first raises rateBonus by one, up to 2.
	/// </summary>
	public int ratePopSecond {
		get { return PlayerPrefs.GetInt(KEY_RATE_POP_SECOND, 0); }
		set {
			if (PlayerPrefs.HasKey(KEY_RATE_POP_SECOND) && rateBonus < 2) {
				PlayerPrefs.SetInt(KEY_RATE_BONUS, rateBonus + 1);
			}
			PlayerPrefs.SetInt(KEY_RATE_POP_SECOND, value);
			PlayerPrefs.Save();
		}
	}

	public int GetGameItemCount (string key) {
		return PlayerPrefs.GetInt(KEY_GAME_ITEM + key, START_GAME_ITEM);
	}

	/// <summary>
	/// Spends one booster; none is spent below zero.
	/// </summary>
	public void useGameItem (string key) {
		int count = GetGameItemCount(key);
		if (count > 0) {
			SetInt(KEY_GAME_ITEM + key, count - 1);
		}
	}

	/// <summary>
	/// Adds a bought refill of REFILL_GAME_ITEM boosters (the gems are charged by the caller).
	/// </summary>
	public void RefillGameItem (string key) {
		SetInt(KEY_GAME_ITEM + key, GetGameItemCount(key) + REFILL_GAME_ITEM);
	}

	/// <summary>
	/// Gives one heart back, up to the maximum.
	/// </summary>
	public void addOneLife () {
		SetInt(KEY_LIFE, Mathf.Min(GetLife() + 1, MAX_LIFE));
	}

	/// <summary>
	/// Spends the heart a level start costs; none is spent below zero.
	/// </summary>
	public void useOneLife () {
		SetInt(KEY_LIFE, Mathf.Max(GetLife() - 1, 0));
	}

	public LifeInfo GetLifeInfo () {
		LifeInfo lifeInfo = new LifeInfo();
		lifeInfo.lifeCount = GetLife();
		lifeInfo.maxLifeCount = MAX_LIFE;
		return lifeInfo;
	}

	public void refillAllHeart () {
		SetInt(KEY_LIFE, MAX_LIFE);
	}

	public int GetGemCount () {
		return PlayerPrefs.GetInt(KEY_GEM, START_GEM);
	}

	/// <summary>
	/// Adds gems; a negative amount spends them.
	/// </summary>
	public void AddGem (int delta) {
		SetInt(KEY_GEM, GetGemCount() + delta);
	}

	/// <summary>
	/// The first gem purchase earns FIRST_IAP_REWARD_GEM gems more; nothing once iap is set.
	/// </summary>
	public void RewardFirstIap () {
		if (!iap) {
			AddGem(FIRST_IAP_REWARD_GEM);
		}
	}

	private int GetLife () {
		return PlayerPrefs.GetInt(KEY_LIFE, MAX_LIFE);
	}

	private bool GetBool (string key, bool defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	private void SetBool (string key, bool value) {
		SetInt(key, value ? 1 : 0);
	}

	private void SetInt (string key, int value) {
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
