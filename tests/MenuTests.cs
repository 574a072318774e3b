using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The screens outside the board, driven by clicks as a player reaches them.
/// </summary>
[Collection("engine")]
public class MenuTests
{
	/// <summary>A new player who chose to play as a guest, on the level select.</summary>
	static void Guest()
	{
		// Starts a fresh player session, and the guest choice then leads to the level select.
		Play.Start();
		Play.Click("Canvas/GuestButton");
	}

	[Fact]
	public void GuestLoadsTheLevelSelect()
	{
		Guest();
		// A new player starts on SelectLevelScene with 20 gems and 5 hearts.
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		Assert.Equal("20", Play.Text("Canvas/GemButton/Text"));
		Assert.Equal("5", Play.Text("Canvas/HeartButton/Text"));
		Assert.Equal("7", Play.Text("Canvas/Levels/Level7/Text"));
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ALevelCostsAHeartAndNeedsOne()
	{
		Guest();
		// The button one past the last loaded level only shows a notice.
		Play.Click("Canvas/Levels/Level" + (SODA.LevelDropParamLoader.getInstance().listLevels.Count + 1));
		Assert.Equal("More levels will come soon!", Play.Text("Canvas/NoticePanel(Clone)/Description"));

		// With all five hearts spent, choosing a level opens the refill panel and the scene stays.
		for (int i = 0; i < 5; i++) DBHandler.instance.useOneLife();
		Play.Click("Canvas/Levels/Level1");
		Assert.NotNull(StandInPlayer.Find("Canvas/RefillHeartPanel(Clone)"));
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);

		// One heart back is enough: entering level 2 spends it, sets RamData.level to 2 and loads
		// GameScene.
		DBHandler.instance.addOneLife();
		Play.Click("Canvas/Levels/Level2");
		Assert.Equal(0, DBHandler.instance.GetLifeInfo().lifeCount);
		Assert.Equal(2, RamData.level);
		Assert.Equal("GameScene", Application.loadedLevelName);
	}

	[Fact]
	public void InfoPanelTogglesNotificationsAndOpensMail()
	{
		Guest();
		// A new player's setting is on, and the device subscribed at the start.
		Assert.Contains("global", ParseInstallation.CurrentInstallation.Channels);
		Play.Click("Canvas/InfoButton");
		Assert.NotNull(StandInPlayer.Find("Canvas/InfoPanel(Clone)/CheckButton/Check"));
		Assert.Equal("Connect", Play.Text("Canvas/InfoPanel(Clone)/FBButton/Text"));

		// Unchecking removes the global channel and hides the check mark, and checking again
		// restores both.
		Play.Click("Canvas/InfoPanel(Clone)/CheckButton");
		Assert.False(DBHandler.instance.notification);
		Assert.Null(StandInPlayer.Find("Canvas/InfoPanel(Clone)/CheckButton/Check"));
		Assert.DoesNotContain("global", ParseInstallation.CurrentInstallation.Channels);
		Play.Click("Canvas/InfoPanel(Clone)/CheckButton");
		Assert.True(DBHandler.instance.notification);
		Assert.Contains("global", ParseInstallation.CurrentInstallation.Channels);

		Play.Click("Canvas/InfoPanel(Clone)/MailButton");
		// The mail button's link is the first URL opened, and it is a mailto link.
		Assert.StartsWith("mailto:support@", StandInPlayer.OpenedUrls[0]);
	}

	[Fact]
	public void RatingPaysItsBonusOnce()
	{
		Guest();
		// Each closed prompt moves on to the next wording, and the third names the gem bonus from
		// Config.
		string[] texts = { "Like this game? Rate now?", "Rate the game five stars now?", "Rate five stars now and you will get " + Config.RATE_BONUS_GEM + " gems!" };
		foreach (string text in texts)
		{
			Play.Click("Canvas/RateButton");
			Assert.Equal(text, Play.Text("Canvas/RatePanel(Clone)/Description"));
			Play.Click("Canvas/RatePanel(Clone)/CloseButton");
			// A second of frames lets the panel close before the next click.
			StandInPlayer.Step(1f);
		}
		Play.Click("Canvas/RateButton");
		// Rating pays the bonus once, updates the gem text, marks the player rated and opens one
		// URL.
		Play.Click("Canvas/RatePanel(Clone)/RateButton");
		Assert.Equal(20 + Config.RATE_BONUS_GEM, DBHandler.instance.GetGemCount());
		Assert.Equal((20 + Config.RATE_BONUS_GEM).ToString(), Play.Text("Canvas/GemButton/Text"));
		Assert.True(DBHandler.instance.rated);
		Assert.Single(StandInPlayer.OpenedUrls);
		StandInPlayer.Step(1f);

		Play.Click("Canvas/RateButton");
		// A second rating pays nothing and opens no further URL.
		Play.Click("Canvas/RatePanel(Clone)/RateButton");
		Assert.Equal(20 + Config.RATE_BONUS_GEM, DBHandler.instance.GetGemCount());
		Assert.Single(StandInPlayer.OpenedUrls);
	}

	[Fact]
	public void RefillingHeartsCostsGems()
	{
		Guest();
		Play.Click("Canvas/HeartButton");
		// With hearts full, buying only shows a notice.
		Play.Click("Canvas/RefillHeartPanel(Clone)/BuyButton");
		Assert.Equal("Your heart is full!", Play.Text("Canvas/NoticePanel(Clone)/Description"));
		Play.Click("Canvas/NoticePanel(Clone)/CloseButton");

		DBHandler.instance.useOneLife();
		// After one heart is used, the balance becomes 20 + (REFILL_HEART_GEM - 21) =
		// REFILL_HEART_GEM - 1, one gem short, so buying opens the shop and the hearts stay at 4.
		DBHandler.instance.AddGem(Config.REFILL_HEART_GEM - 21);
		Play.Click("Canvas/RefillHeartPanel(Clone)/BuyButton");
		Assert.NotNull(StandInPlayer.Find("Canvas/ShopPanel(Clone)"));
		Assert.Equal(4, DBHandler.instance.GetLifeInfo().lifeCount);

		// One more gem makes the exact price, so the refill brings the balance to 0 and the hearts
		// to 5.
		DBHandler.instance.AddGem(1);
		Play.Click("Canvas/RefillHeartPanel(Clone)/BuyButton");
		Assert.Equal(0, DBHandler.instance.GetGemCount());
		Assert.Equal("5", Play.Text("Canvas/HeartButton/Text"));
		StandInPlayer.Step(1f);
		// After a second the panel is gone, and both the pop-up sound and the full-heart sound
		// have played.
		Assert.Null(StandInPlayer.Find("Canvas/RefillHeartPanel(Clone)"));
		Assert.Contains("pop_window", StandInPlayer.SoundsPlayed);
		Assert.Contains("heart_full", StandInPlayer.SoundsPlayed);

		Play.Click("Canvas/HeartButton");
		// The ask button shows a notice when no account is connected.
		Play.Click("Canvas/RefillHeartPanel(Clone)/AskButton");
		Assert.Equal("You must connect to Facebook first!", Play.Text("Canvas/NoticePanel(Clone)/Description"));
	}

	[Fact]
	public void NoticeOkQuits()
	{
		Guest();
		Play.Click("Canvas/BackButton");
		Assert.Equal("Do you want to quit the game now?", Play.Text("Canvas/NoticePanel(Clone)/Description"));
		Assert.Equal("Quit", Play.Text("Canvas/NoticePanel(Clone)/OkButton/Text"));
		// Confirming the notice requests that the app quit.
		Play.Click("Canvas/NoticePanel(Clone)/OkButton");
		Assert.True(StandInPlayer.QuitRequested);
	}

	[Fact]
	public void UnpaidPurchaseShowsTheFailure()
	{
		Guest();
		Play.Click("Canvas/GemButton");
		Assert.Equal("55 gems", Play.Text("Canvas/ShopPanel(Clone)/Rows/Row1/Gems"));
		Assert.Equal("$4.99", Play.Text("Canvas/ShopPanel(Clone)/Rows/Row1/Price"));
		Assert.NotNull(StandInPlayer.Find("Canvas/ShopPanel(Clone)/Rows/Row5"));

		// Buying row 1 fails: the panel shows the failure and the gems stay at 20.
		Play.Click("Canvas/ShopPanel(Clone)/Rows/Row1");
		Assert.Equal("Purchase failed", Play.Text("Canvas/ShopPanel(Clone)/Message"));
		Assert.Equal("20", Play.Text("Canvas/ShopPanel(Clone)/GemCount"));
		Assert.Equal(20, DBHandler.instance.GetGemCount());
	}

	[Fact]
	public void SettingsAndGemsSurviveARestart()
	{
		Guest();
		// Changes three stored things before the restart: notifications go off, one refill is
		// bought with gems, and the rate prompt is shown once.
		Play.Click("Canvas/InfoButton");
		Play.Click("Canvas/InfoPanel(Clone)/CheckButton");
		DBHandler.instance.useOneLife();
		Play.Click("Canvas/HeartButton");
		Play.Click("Canvas/RefillHeartPanel(Clone)/BuyButton");
		Play.Click("Canvas/RateButton");

		Play.Restart();
		Play.Click("Canvas/GuestButton");
		// After the restart the gems show 20 less the refill price, and notifications stay off.
		Assert.Equal((20 - Config.REFILL_HEART_GEM).ToString(), Play.Text("Canvas/GemButton/Text"));
		Play.Click("Canvas/InfoButton");
		Assert.Null(StandInPlayer.Find("Canvas/InfoPanel(Clone)/CheckButton/Check"));
		// The rate prompt was shown once before, so it asks the second way.
		Play.Click("Canvas/RateButton");
		Assert.Equal("Rate the game five stars now?", Play.Text("Canvas/RatePanel(Clone)/Description"));
	}

	[Fact]
	public void AnEmptyBoosterIsBoughtWithGems()
	{
		Board.WaitReady(Board.Start(5));
		// Uses up all three hammers, so that its slot offers a purchase.
		for (int i = 0; i < 3; i++) DBHandler.instance.useGameItem("hammer");
		Play.Click("Canvas/GameItems/Item1");
		Assert.Equal("Hammer", Play.Text("Canvas/PurchaseItemPanel(Clone)/ItemName"));
		Assert.Equal("Buy for 6", Play.Text("Canvas/PurchaseItemPanel(Clone)/BuyButton/Text"));
		// Buying charges the configured hammer cost and refills the slot to 3.
		Play.Click("Canvas/PurchaseItemPanel(Clone)/BuyButton");
		Assert.Equal(20 - Config.GAMEITEMS["hammer"].cost, DBHandler.instance.GetGemCount());
		Assert.Equal("3", Play.Text("Canvas/GameItems/Item1/CountText"));
	}

	[Fact]
	public void AFailedLevelShowsTheUnmetTargetsThenTheMap()
	{
		Board.WaitReady(Board.Start(5));
		// The non-winning swap spends level 5's only move. Closing the out-of-moves panel leads to
		// the failed panel with the bird target unmet at 0/1, and its back button leads to the
		// level select.
		Board.Swap(6, 4, 5, 4);
		StandInPlayer.Step(2f);
		Play.Click("Canvas/OutMovePanel(Clone)/CloseButton");
		Assert.Equal("0/1", Play.Text("Canvas/FailedPanel(Clone)/Targets/SingleTarget(Clone)/Count"));
		Play.Click("Canvas/FailedPanel(Clone)/BackButton");
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		Assert.Empty(StandInPlayer.Exceptions);
	}
}
