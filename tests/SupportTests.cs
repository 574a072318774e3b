using System.Collections;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SupportTests
{
	[Fact]
	public void SavedStateSurvivesARestart()
	{
		Play.Start();
		DBHandler db = DBHandler.instance;
		int gems = db.GetGemCount();
		int hammers = db.GetGameItemCount("hammer");
		db.AddGem(-Config.REFILL_HEART_GEM);
		db.useGameItem("hammer");
		db.soundOn = false;
		db.ratePopSecond = 100;
		db.ratePopSecond = 200;
		db.iap = true;

		Play.Restart();

		db = DBHandler.instance;
		Assert.Equal(gems - Config.REFILL_HEART_GEM, db.GetGemCount());
		Assert.Equal(hammers - 1, db.GetGameItemCount("hammer"));
		Assert.False(db.soundOn);
		Assert.True(db.musicOn);
		Assert.Equal(200, db.ratePopSecond);
		Assert.Equal(1, db.rateBonus);
		Assert.True(db.iap);
		db.RewardFirstIap();
		Assert.Equal(gems - Config.REFILL_HEART_GEM, db.GetGemCount());
	}

	class Listener : MonoBehaviour
	{
		public int pings;
		public Hashtable data;
		void OnPingNotification() { pings++; }
		void OnDataNotification(Hashtable posted) { data = posted; }
	}

	[Fact]
	public void NotificationReachesEachLiveObserverOnce()
	{
		Play.Start();
		Listener twice = new GameObject().AddComponent<Listener>();
		Listener gone = new GameObject().AddComponent<Listener>();
		NotificationCenter.defaultCenter.AddObserver(twice, "OnPingNotification");
		NotificationCenter.defaultCenter.AddObserver(twice, "OnPingNotification");
		NotificationCenter.defaultCenter.AddObserver(gone, "OnPingNotification");
		NotificationCenter.defaultCenter.AddObserver(twice, "OnDataNotification");
		Object.Destroy(gone.gameObject);
		StandInPlayer.Frame();

		NotificationCenter.defaultCenter.PostNotification(twice, "OnPingNotification");
		Hashtable sent = new Hashtable();
		sent["id"] = "7";
		NotificationCenter.defaultCenter.PostNotification(twice, "OnDataNotification", sent);

		Assert.Equal(1, twice.pings);
		Assert.Equal(0, gone.pings);
		Assert.Same(sent, twice.data);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void MutedSoundSilencesTheNextClick()
	{
		Play.Start();
		AudioManager.instance.PlayButtonSound();
		AudioManager.instance.PlayPopWindowSoundWithDelay(0.1f);
		Assert.Equal(new[] { "button" }, StandInPlayer.SoundsPlayed);
		StandInPlayer.Step(0.2f);
		Assert.Equal(new[] { "button", "pop_window" }, StandInPlayer.SoundsPlayed);

		// As the HUD's sound button does: the setting, then the mute, then the click.
		DBHandler.instance.soundOn = false;
		AudioManager.instance.SetSoundMute(true);
		AudioManager.instance.PlayButtonSound();
		Assert.Equal(2, StandInPlayer.SoundsPlayed.Count);

		// The setting is kept, so after a restart sounds start muted.
		Play.Restart();
		AudioManager.instance.PlayButtonSound();
		Assert.Empty(StandInPlayer.SoundsPlayed);
	}
}
