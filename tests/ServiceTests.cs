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

		Parse.ParseObject score = new Parse.ParseObject("Score");
		score["fbId"] = "1002"; score["level"] = 3; score["score"] = 700;
		score.SaveAsync();
		StandInPlayer.Click("Canvas/FbButton");
		Assert.NotNull(StandInPlayer.Find("Canvas/LoadingUI"));
		StandInPlayer.Step(0.2f);
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		Assert.Equal("Ann Baker", FBHandler.instance.user.name);
		Assert.Equal(new[] { "1002", "1003" }, FBHandler.instance.friends.Keys);
		Assert.Equal(700, ParseHandler.instance.GetScores(3)["1002"]);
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
		// The avatar downloads end (here with no network they fail) before the logout.
		for (int i = 0; i < 200 && FBHandler.instance.avatars.Count < 3; i++) { System.Threading.Thread.Sleep(20); StandInPlayer.Frame(); }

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

		// Ann, a friend of Ben's, answers his ask with a heart; his invite is no heart message.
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

		// Ben accepts the heart; the request is gone from the graph.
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

	/// <summary>Wins level 5 as the board tests do (seeded board, one winning swap).</summary>
	static TileMap WinLevel5(TileMap map)
	{
		Board.WaitReady(map);
		Board.Swap(6, 2, 5, 2);
		StandInPlayer.Step(2f);
		Assert.NotNull(StandInPlayer.Find("Canvas/LevelCompletePanel(Clone)"));
		return map;
	}

	[Fact]
	public void ShareNeedsALoginThenPosts()
	{
		WinLevel5(Board.Start(5));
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
	}

	[Fact]
	public void NextShowsAnAdAfterTheFriendsScores()
	{
		TileMap map = Board.Start(5);
		foreach (string[] row in new[] { new[] { "1002", "90" }, new[] { "1003", "5000" }, new[] { "1001", "10" } })
		{
			Parse.ParseObject score = new Parse.ParseObject("Score");
			score["fbId"] = row[0]; score["level"] = 5; score["score"] = int.Parse(row[1]);
			score.SaveAsync();
		}
		FBHandler.instance.Login();
		WinLevel5(map);
		string list = "Canvas/LevelCompletePanel(Clone)/FBTopList/";
		Assert.Equal("1. Cleo Diaz 5000", Play.Text(list + "Row0"));
		Assert.Equal("2. Ann Baker " + map.m_nScore, Play.Text(list + "Row1"));
		Assert.Equal("3. Ben Carter 90", Play.Text(list + "Row2"));

		Play.Click("Canvas/LevelCompletePanel(Clone)/NextButton");
		StandInPlayer.Step(0.5f);
		Assert.Single(Ads.AdNetwork.Shown);
		Assert.Equal("SelectLevelScene", Application.loadedLevelName);
		// The best score reached the server: a new sign-in fetches it.
		FBHandler.instance.Login();
		StandInPlayer.Step(0.2f);
		Assert.Equal(map.m_nScore, ParseHandler.instance.GetScores(5)["1001"]);
	}
}
