using System;
using System.Collections.Generic;
using OnePF;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Facebook, scores, purchases and ads through their stand-ins, as the screens reach them.
/// </summary>
[Collection("engine")]
public class ServiceTests
{
	/// <summary>Signs in (or out and in again) as a user of the stand-in's graph, from the info panel.</summary>
	static void LoginAs(string fbId)
	{
		Environment.SetEnvironmentVariable("FB_STANDIN_USER", fbId);
		try
		{
			Play.Click("Canvas/InfoButton");
			if (FB.IsLoggedIn) Play.Click("Canvas/InfoPanel(Clone)/FBButton");
			Play.Click("Canvas/InfoPanel(Clone)/FBButton");
			StandInPlayer.Step(0.2f);
			Play.Click("Canvas/InfoPanel(Clone)/CloseButton");
			StandInPlayer.Step(0.6f);
		}
		finally { Environment.SetEnvironmentVariable("FB_STANDIN_USER", null); }
	}

	[Fact]
	public void FacebookLoginSyncsScoresThenOpensTheLevelSelect()
	{
		Play.Start();
		Environment.SetEnvironmentVariable("FB_STANDIN_USER", "nobody");
		try { StandInPlayer.Click("Canvas/FbButton"); }
		finally { Environment.SetEnvironmentVariable("FB_STANDIN_USER", null); }
		Assert.NotNull(StandInPlayer.Find("Canvas/LoadingUI"));
		StandInPlayer.Step(0.2f);
		Assert.Null(StandInPlayer.Find("Canvas/LoadingUI"));
		Assert.Equal("LoginScene", Application.loadedLevelName);

		StandInPlayer.Click("Canvas/FbButton");
		Assert.NotNull(StandInPlayer.Find("Canvas/LoadingUI"));
		StandInPlayer.Step(0.2f);
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		Assert.Equal("Ann Baker", FBHandler.instance.user.name);
		Assert.Equal(new[] { "1002", "1003" }, FBHandler.instance.friends.Keys);
	}

	[Fact]
	public void TheFacebookSessionLastsUntilALogout()
	{
		Play.Start();
		Play.Click("Canvas/FbButton");
		StandInPlayer.Step(0.2f);

		// The next start is signed in: no login button, then the level select by itself.
		Play.Restart();
		Assert.Null(StandInPlayer.Find("Canvas/FbButton"));
		StandInPlayer.Step(0.2f);
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		Assert.Equal("Ann Baker", FBHandler.instance.user.name);
		// The pictures come from the stand-in's graph, not the network.
		Assert.NotNull(FBHandler.instance.avatars["1002"]);

		Play.Click("Canvas/InfoButton");
		Play.Click("Canvas/InfoPanel(Clone)/FBButton");
		Play.Restart();
		StandInPlayer.Step(0.2f);
		Assert.NotNull(StandInPlayer.Find("Canvas/FbButton"));
		Assert.Equal("LoginScene", Application.loadedLevelName);
	}

	[Fact]
	public void InfoPanelConnectsAndLogsOut()
	{
		Play.Start();
		Play.Click("Canvas/GuestButton");
		Play.Click("Canvas/InfoButton");
		Assert.Equal("Connect", Play.Text("Canvas/InfoPanel(Clone)/FBButton/Text"));
		Play.Click("Canvas/InfoPanel(Clone)/FBButton");
		StandInPlayer.Step(0.2f);
		Assert.Equal("Logout", Play.Text("Canvas/InfoPanel(Clone)/FBButton/Text"));
		Assert.Equal(2, FBHandler.instance.friends.Count);
		Assert.Equal(3, FBHandler.instance.avatars.Count);

		Play.Click("Canvas/InfoPanel(Clone)/FBButton");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("Connect", Play.Text("Canvas/InfoPanel(Clone)/FBButton/Text"));
		Assert.Empty(FBHandler.instance.friends);
		Assert.Empty(FBHandler.instance.messages);
		Assert.Empty(FBHandler.instance.avatars);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void HeartsTravelBetweenFriends()
	{
		Play.Start();
		Play.Click("Canvas/GuestButton");
		LoginAs("1002");
		Play.Click("Canvas/HeartButton");
		Play.Click("Canvas/RefillHeartPanel(Clone)/AskButton");
		Play.Click("Canvas/InviteButton");

		// Ann, a friend of Ben's, starts next and answers his ask with a heart; his invite is no
		// heart message.
		Play.Restart();
		StandInPlayer.Step(0.2f);
		LoginAs("1001");
		Assert.Single(FBHandler.instance.messages);
		Assert.Equal("Ben Carter asks for a heart", Play.Text("Canvas/Messages/Message0/Text"));
		string inbox = null;
		FB.API("/me/apprequests", Facebook.HttpMethod.GET, r => inbox = r.Text);
		StandInPlayer.Step(0.1f);
		Assert.Contains("is smashing", inbox);
		Play.Click("Canvas/Messages/Message0");
		Assert.Empty(FBHandler.instance.messages);
		Assert.Null(StandInPlayer.Find("Canvas/Messages/Message0"));

		// Ben accepts the heart at his next start; the request is gone from the graph.
		Play.Restart();
		StandInPlayer.Step(0.2f);
		LoginAs("1002");
		DBHandler.instance.useOneLife();
		Assert.Equal("Ann Baker sent you a heart", Play.Text("Canvas/Messages/Message0/Text"));
		Play.Click("Canvas/Messages/Message0");
		Assert.Equal("5", Play.Text("Canvas/HeartButton/Text"));
		FB.API("/me/apprequests", Facebook.HttpMethod.GET, r => inbox = r.Text);
		StandInPlayer.Step(0.1f);
		Assert.DoesNotContain("heart", inbox);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void PaidGemsAreCreditedOnceConsumed()
	{
		Play.Start();
		Play.Click("Canvas/GuestButton");
		OpenIAB.StandInPaying = true;
		Play.Click("Canvas/GemButton");
		Play.Click("Canvas/ShopPanel(Clone)/Rows/Row2");
		// The gems, and the first purchase's reward once.
		Assert.Equal(20 + IabScript.GEMS[2] + 20, DBHandler.instance.GetGemCount());
		Assert.Equal(DBHandler.instance.GetGemCount().ToString(), Play.Text("Canvas/ShopPanel(Clone)/GemCount"));
		Assert.Equal(DBHandler.instance.GetGemCount().ToString(), Play.Text("Canvas/GemButton/Text"));
		Play.Click("Canvas/ShopPanel(Clone)/Rows/Row0");
		int gems = 20 + IabScript.GEMS[2] + 20 + IabScript.GEMS[0];
		Assert.Equal(gems, DBHandler.instance.GetGemCount());

		// The game ends after the store took the payment but before it answered; the next start
		// consumes the purchase and credits it.
		IabScript.instance.Purchase(1);
		UnityEngine.Object.DestroyImmediate(DBHandler.instance.gameObject);
		StandInPlayer.Step(0.1f);
		Assert.Equal(gems, PlayerPrefs.GetInt("gem"));
		StandInPlayer.LoadScene("LoginScene");
		StandInPlayer.Step(0.2f);
		Assert.Equal(gems + IabScript.GEMS[1], DBHandler.instance.GetGemCount());
	}

	[Fact]
	public void ShareNeedsALoginThenPosts()
	{
		Board.WinLevel5(Board.Start(5));
		Play.Click("Canvas/LevelCompletePanel(Clone)/ShareButton");
		Assert.Equal("You must connect to Facebook first!", Play.Text("Canvas/NoticePanel(Clone)/Description"));
		Play.Click("Canvas/NoticePanel(Clone)/OkButton");
		Assert.True(FB.IsLoggedIn);

		Play.Click("Canvas/LevelCompletePanel(Clone)/ShareButton");
		Assert.Single(FB.Posts);
		// The stars earned (the first commit always claimed 3).
		int stars = 0;
		foreach (Transform star in UnityEngine.Object.FindObjectOfType<LevelCompleteScript>().starsContainer) if (star.gameObject.activeSelf) stars++;
		Assert.Equal(2, stars);
		Assert.Equal("I just completed level 5, got 2 stars.", FB.Posts[0]["description"]);
		// The friends' list on the panel heard each picture the login fetched, with its id.
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void FriendsScoresListBestFirstThenNextShowsAnAd()
	{
		// Ann wins level 5; Ben, her friend, starts next on the same device and wins it too.
		Play.Start();
		Play.Click("Canvas/GuestButton");
		LoginAs("1001");
		UnityEngine.Random.seed = 7;
		Play.Click("Canvas/Levels/Level5");
		int ann = Board.WinLevel5(TileMap.GetInstance()).m_nScore;
		Play.Restart();
		StandInPlayer.Step(0.2f);
		LoginAs("1002");
		UnityEngine.Random.seed = 7;
		Play.Click("Canvas/Levels/Level5");
		// A hammer first scores Ben a little more.
		Board.WaitReady(TileMap.GetInstance());
		Play.Click("Canvas/GameItems/Item1");
		StandInPlayer.Tap(Board.Screen(1, 4));
		int ben = Board.WinLevel5(TileMap.GetInstance()).m_nScore;
		Assert.True(ben > ann);
		string list = "Canvas/LevelCompletePanel(Clone)/FBTopList/";
		Assert.Equal("1. Ben Carter " + ben, Play.Text(list + "Row0"));
		Assert.Equal("2. Ann Baker " + ann, Play.Text(list + "Row1"));

		Play.Click("Canvas/LevelCompletePanel(Clone)/NextButton");
		StandInPlayer.Step(0.5f);
		Assert.Single(Ads.AdNetwork.Shown);
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		Assert.Empty(StandInPlayer.Exceptions);
	}
}
