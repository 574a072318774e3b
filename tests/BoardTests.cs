/*
 * Drives the board controller through the Board helper on levels 5, 6 and 1. It covers loading and
 * the target preview, a matching swap, a cascade, a win with stars, running out of moves and
 * buying more, the setting menu and quit panel, a swap with no match, and a guide level. Each test
 * starts its level afresh, advances time with StandInPlayer.Step, and reads the grid through
 * Board.Elem and the HUD through Play.Text, so the checks depend on the step lengths used.
 */
using System.Collections.Generic;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The board controller as GameScene joins it. Level 5 is laid out for these tests (rows top to
/// bottom): row 6 is bird1 1 3 4 5 6 6, row 5 is 5 6 1 2 6 4 5; one move, the goal one bird.
/// Swapping (6,2) with (5,2) makes bird1 1 1; swapping (6,4) with (5,4) makes 6 6 6. Level 6
/// is laid out so that its first move (2,2) with (1,2) clears a line whose fall makes another.
/// </summary>
[Collection("engine")]
public class BoardTests
{
	[Fact]
	public void LoadingBuildsTheLevelAndShowsItsTargets()
	{
		// No WaitReady here, so the board is checked while the loading cover is still up.
		TileMap map = Board.Start(5);

		Assert.Equal(new Vector2(7, 7), map.MapSize);
		// Row 6 column 0 holds the layout's bird1, and (6,6) holds its last 6.
		Assert.Equal("elem1bird", Board.Elem(6, 0).tag);
		Assert.Equal("elem6", Board.Elem(6, 6).tag);
		Assert.Equal("elem1", Board.Elem(0, 0).tag);
		Board.AssertFullAndQuiet(map);
		Assert.Equal(7, map.m_dictTilesDir.Count);
		Assert.Equal(6, map.m_dictTilesDir["dir3"][0].m_nRow);
		Assert.Equal("1", Play.Text("Canvas/MoveCount"));
		Assert.Equal("1", Play.Text("Canvas/Targets/GameTarget(Clone)/TargetCount"));
		Assert.False(map.m_bGuidTime);
		Assert.NotNull(StandInPlayer.Find("Canvas/LoadingUI"));

		// One second removes the loading cover and shows the target preview, and 2.5 more close
		// it; together these make the 3.5 seconds that WaitReady uses.
		StandInPlayer.Step(1f);
		Assert.Null(StandInPlayer.Find("Canvas/LoadingUI"));
		Assert.Equal("0/1", Play.Text("Canvas/TargetPreview/Panel/Targets/SingleTarget(Clone)/Count"));
		StandInPlayer.Step(2.5f);
		Assert.Null(StandInPlayer.Find("Canvas/TargetPreview/Panel"));
		Assert.True(map.m_bGridStableFlag);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void AMatchingSwapClearsScoresAndCostsAMove()
	{
		TileMap map = Board.Start(5);
		Board.WaitReady(map);
		// The piece dragged up and the two 6s to its right form the 6 6 6 line on row 6.
		Tile moved = Board.Elem(5, 4);
		Tile right1 = Board.Elem(6, 5);
		Tile right2 = Board.Elem(6, 6);

		Board.Swap(5, 4, 6, 4);
		StandInPlayer.Step(2f);

		// Unity's overloaded equality makes each destroyed tile compare equal to null.
		Assert.True(moved == null && right1 == null && right2 == null);
		Assert.Equal("0", Play.Text("Canvas/MoveCount"));
		// Level 5 has one move, so the counter falls to 0; the score must reach at least 24 and
		// the progress bar must begin to fill.
		Assert.True(map.m_nScore >= 24);
		Assert.True(StandInPlayer.Find("Canvas/Progress").GetComponent<Image>().fillAmount > 0f);
		Board.AssertFullAndQuiet(map);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void CascadesDropRefillAndSettle()
	{
		TileMap map = Board.Start(6);
		Board.WaitReady(map);

		Board.Swap(2, 2, 1, 2);
		// At 0.3 s the first clear is still falling, so the grid is not yet stable.
		StandInPlayer.Step(0.3f);
		Assert.False(map.m_bGridStableFlag);
		StandInPlayer.Step(3f);

		Assert.True(map.m_bGridStableFlag);
		// The layout gives two matches from one swap, so m_nAutoMatchNum must reach at least 2.
		Assert.True(map.m_nAutoMatchNum >= 2);
		Assert.True(map.m_nScore >= 48);
		// One move spent leaves 14, so level 6 starts with 15.
		Assert.Equal(14, map.m_nCurMoves);
		Board.AssertFullAndQuiet(map);
		for (int row = 0; row < 7; row++)
			for (int col = 0; col < 7; col++)
			{
				// Every cell's piece must sit at its grid position, be stable, not be marked for
				// removal, and have no drop path left.
				Tile tile = Board.Elem(row, col);
				Assert.Equal(SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row)), (Vector2)tile.transform.position);
				Assert.True(tile.m_bStableFlag && !tile.m_bIsNeedRemove && tile.m_dropPath.Count == 0);
			}
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void MeetingEveryTargetCountsDownOnTheHudAndWinsWithStarsByScore()
	{
		TileMap map = Board.Start(5);
		Board.WaitReady(map);
		// isTargetType accepts a bird of a colour other than the level's bird1, but not the plain
		// colour or a blocker.
		Assert.Equal(1, map.getRestTargetNum("elemBird"));
		Assert.True(map.isTargetType("elem4bird"));
		Assert.False(map.isTargetType("elem4"));
		Assert.False(map.isTargetType("ice1"));
		Animator target = StandInPlayer.Find("Canvas/Targets/GameTarget(Clone)").GetComponent<Animator>();
		Assert.False(target.GetBool("Done"));

		Board.Swap(6, 2, 5, 2);
		StandInPlayer.Step(1f);

		Assert.Equal(0, map.getRestTargetNum("elemBird"));
		Assert.True(target.GetBool("Done"));
		// The score must reach at least 200 + 8 + 8 = 216.
		Assert.True(map.m_nScore >= 200 + 8 + 8);
		StandInPlayer.Step(1f);

		LevelCompleteScript panel = Object.FindObjectOfType<LevelCompleteScript>();
		Assert.NotNull(panel);
		// Stars follow the score: 500 or more gives 3, 200 or more gives 2, and anything less
		// gives 1. A score of 230 lights the first two stars and leaves the third off.
		int stars = map.m_nScore >= 500 ? 3 : map.m_nScore >= 200 ? 2 : 1;
		for (int i = 0; i < 3; i++)
			Assert.Equal(i < stars, panel.starsContainer.GetChild(i).gameObject.activeSelf);
		Assert.Equal(map.m_nScore.ToString(), panel.scoreText.text);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void NoMoveLeftOffersFiveMoreForGems()
	{
		TileMap map = Board.Start(5);
		Board.WaitReady(map);
		// Sets the balance to exactly the five-move price, whatever it was before.
		DBHandler.instance.AddGem(Config.ADD5MOVES_GEM - DBHandler.instance.GetGemCount());

		// The non-winning line spends the only move, which opens the out-of-moves panel.
		Board.Swap(6, 4, 5, 4);
		StandInPlayer.Step(2f);

		OutMoveScript panel = Object.FindObjectOfType<OutMoveScript>();
		Assert.NotNull(panel);
		Assert.Equal("0/1", Play.Text("Canvas/OutMovePanel(Clone)/Targets/SingleTarget(Clone)/Count"));
		Assert.Equal(Config.ADD5MOVES_GEM.ToString(), panel.gemCountText.text);

		StandInPlayer.Click("Canvas/OutMovePanel(Clone)/BuyButton");
		StandInPlayer.Step(Config.PANEL_DESTROY_DELAY + 0.1f);

		Assert.Null(Object.FindObjectOfType<OutMoveScript>());
		// Buying spends the whole balance and adds five moves.
		Assert.Equal(0, DBHandler.instance.GetGemCount());
		Assert.Equal("5", Play.Text("Canvas/MoveCount"));
		Tile tile1, tile2;
		Assert.True(SodaUtil.isMatch3Enable(out tile1, out tile2, false));
		Board.Swap(tile1.m_nRow, tile1.m_nCol, tile2.m_nRow, tile2.m_nCol);
		StandInPlayer.Step(2f);
		// The move counts; a move that wins spends the rest on the end-of-level bonus.
		Assert.Equal(map.getRestTargetNum("elemBird") == 0 ? 0 : 4, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void TheSettingMenuToggleSoundAndQuitPanel()
	{
		TileMap map = Board.Start(5);
		Board.WaitReady(map);
		Animator menu = StandInPlayer.Find("Canvas/SettingContainer").GetComponent<Animator>();

		// Opening the menu plays the button sound, and a tap on the board closes the menu again.
		StandInPlayer.Click("Canvas/Button_setting");
		Assert.True(menu.GetCurrentAnimatorStateInfo(0).IsName("ShowInGameSetting"));
		Assert.Contains("button", StandInPlayer.SoundsPlayed);
		StandInPlayer.Tap(Board.Screen(3, 3));
		Assert.False(menu.GetBool("isShow"));

		StandInPlayer.Click("Canvas/Button_setting");
		int heard = StandInPlayer.SoundsPlayed.Count;
		// Turning sound off clears the stored flag and swaps in the off sprite.
		StandInPlayer.Click("Canvas/SettingContainer/Button_sound");
		Assert.False(DBHandler.instance.soundOn);
		Assert.NotNull(StandInPlayer.Find("Canvas/SettingContainer/Button_sound").GetComponent<Button>().image.overrideSprite);

		StandInPlayer.Click("Canvas/SettingContainer/Button_quit");
		// With sound off, the quit button plays nothing and closes the menu.
		Assert.Equal(heard, StandInPlayer.SoundsPlayed.Count);
		Assert.False(menu.GetBool("isShow"));
		Assert.NotNull(Object.FindObjectOfType<QuitPanelScript>());
		// The panel's backdrop covers the board: a matching drag that starts above the panel does
		// nothing.
		Board.Swap(6, 4, 5, 4);
		StandInPlayer.Step(1f);
		Assert.Equal(1, map.m_nCurMoves);
		StandInPlayer.Click("Canvas/QuitPanel(Clone)/ResumeButton");
		StandInPlayer.Step(Config.PANEL_DESTROY_DELAY + 0.1f);
		Assert.Null(Object.FindObjectOfType<QuitPanelScript>());
		// Once the game resumes, the same line spends the last move.
		Board.Swap(5, 4, 6, 4);
		StandInPlayer.Step(1f);
		Assert.Equal(0, map.m_nCurMoves);

		// After a restart the sound choice is kept and music stays on, so the next click plays no
		// sound.
		Play.Restart();
		Assert.False(DBHandler.instance.soundOn);
		Assert.True(DBHandler.instance.musicOn);
		Play.Click("Canvas/GuestButton");
		Assert.Empty(StandInPlayer.SoundsPlayed);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ASwapWithoutAMatchSwapsBackForFree()
	{
		TileMap map = Board.Start(5);
		Board.WaitReady(map);
		Tile left = Board.Elem(0, 0);
		Tile right = Board.Elem(0, 1);

		// At 0.1 s the pieces have traded cells, and after a second more they are back.
		Board.Swap(0, 0, 0, 1);
		StandInPlayer.Step(0.1f);
		Assert.Same(right, Board.Elem(0, 0));
		StandInPlayer.Step(1f);

		Assert.Same(left, Board.Elem(0, 0));
		Assert.Same(right, Board.Elem(0, 1));
		Assert.Equal(SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(0, 0)), (Vector2)left.transform.position);
		// A swap that makes no line costs no move and no score, and the grid ends stable.
		Assert.Equal(1, map.m_nCurMoves);
		Assert.Equal(0, map.m_nScore);
		Assert.True(map.m_bGridStableFlag);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void AGuideLevelTakesNoMoveUntilTheGuideStarts()
	{
		// Level 1 opens in guide time, and the guide panel is up after a second.
		TileMap map = Board.Start(1);
		Assert.True(map.m_bGuidTime);
		StandInPlayer.Step(1f);
		Assert.NotNull(StandInPlayer.Find("Canvas/GuidInfoPanel(Clone)/guideEffects/guide_rabbit"));
		Tile tile1, tile2;
		Assert.True(SodaUtil.isMatch3Enable(out tile1, out tile2, false));
		int row1 = tile1.m_nRow, col1 = tile1.m_nCol, row2 = tile2.m_nRow, col2 = tile2.m_nCol;

		// A hint swap during the guide spends no move, so the count stays at 20.
		Board.Swap(row1, col1, row2, col2);
		StandInPlayer.Step(1f);
		Assert.Equal(20, map.m_nCurMoves);

		StandInPlayer.Click("Canvas/GuidInfoPanel(Clone)/StartButton");
		StandInPlayer.Step(0.5f);
		Assert.False(map.m_bGuidTime);
		Assert.Null(Object.FindObjectOfType<GuidInfoPanelScript>());
		// After the start button closes the guide, the same swap costs one move.
		Board.Swap(row1, col1, row2, col2);
		StandInPlayer.Step(1f);
		Assert.Equal(19, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}
}
