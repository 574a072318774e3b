using System.Collections.Generic;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Blockers, creatures, reshuffle and the end-of-level bonus through the controller. Levels 9-13
/// are laid out for these tests (rows count from the bottom, "row,col"):
/// 9: (1,2)-(2,2) makes lines on rows 1 and 2 over netTerrain, net and ice, beside cookie2, coc1
///    and blackcoc; (3,5)-(3,6) makes a line in column 6 beside trans2, coc2 and cookie1;
///    (6,2)-(5,2) makes a line on row 6 away from every blocker.
/// 10: soda on row 0, a nut at (2,1) above a row-1 line (1,1)-(1,3) with a bottle, made by
///    (0,3)-(1,3); nuts come in at (5,1).
/// 11: a bear under ice at (1,2) and (1,3); (3,3)-(3,4) clears (1,3), then (2,1)-(2,2) clears
///    (1,2); (0,3)-(1,3) clears both at once; a wheel on (6,5), (5,5), (6,6), (5,6); elemBear
///    blocks (0,6).
/// 12: a gingerman at (4,2), a spawn cell at (0,0); (4,4)-(4,5) and (0,3)-(1,3) are moves away
///    from it.
/// 13: a 5x5 board with no move.
/// </summary>
[Collection("engine")]
public class BlockerTests
{
	static Tile At(string layer, int row, int col)
	{
		// Layers are flat arrays in row-major order, with the row scaled by the map width; on a
		// 7-wide map, row 2 column 3 is index 7*2+3 = 17.
		return SodaUtil.getLayerByName(layer).Tiles[(int)(TileMap.GetInstance().MapSize.x * row + col)];
	}

	static string TagAt(string layer, int row, int col)
	{
		Tile tile = At(layer, row, col);
		return tile == null ? null : tile.tag;
	}

	static int Count(string layer, string tag)
	{
		int n = 0;
		// Matches by substring and skips empty cells, so "coc" also counts "coc1", "coc2" and
		// "blackcoc", and "nut" counts both nut kinds.
		foreach (Tile tile in SodaUtil.getLayerByName(layer).Tiles)
			if (tile != null && tile.tag.Contains(tag))
				n++;
		return n;
	}

	/// <summary>The HUD's count left for a target, "done" once it is met.</summary>
	static string Hud(TileMap map, string key)
	{
		GameObject target = map.m_GameSceneUI.getTargetGO(key);
		// Once a target is met, the HUD sets the Animator's Done flag, and that is reported in
		// place of the count text.
		if (target.GetComponent<Animator>().GetBool("Done"))
			return "done";
		return target.transform.Find("TargetCount").GetComponent<Text>().text;
	}

	static void Move(TileMap map, int row1, int col1, int row2, int col2)
	{
		Board.Swap(row1, col1, row2, col2);
		// Half a second of frames lets the swap begin before the wait, so the wait on the stable
		// flag covers the settling after this move.
		StandInPlayer.Step(0.5f);
		Board.Until(() => map.m_bGridStableFlag);
	}

	[Fact]
	public void BlockersLoseOneLevelPerHitAndCountOnTheHud()
	{
		TileMap map = Board.Start(9);
		Board.WaitReady(map);

		Move(map, 1, 2, 2, 2);
		Assert.Null(At("netTerrain", 1, 1));
		Assert.Null(At("net", 1, 3));
		Assert.NotNull(At("elem", 1, 3));
		Assert.Equal("ice1", TagAt("ice", 2, 1));
		Assert.Null(At("ice", 2, 3));
		Assert.Equal("cookie1", TagAt("cookie", 2, 0));
		Assert.Null(At("coc", 2, 4));
		Assert.Null(At("coc", 0, 2));
		Assert.Equal("done", Hud(map, "netTerrain"));
		Assert.Equal("done", Hud(map, "net"));
		Assert.Equal("done", Hud(map, "blackcoc"));
		Assert.Equal("1", Hud(map, "ice"));
		Assert.Equal("1", Hud(map, "coc"));
		Assert.Equal("2", Hud(map, "cookie"));
		// Each kind of growing blocker was hit during the move, so none grew.
		Assert.Equal(0, Count("netTerrain", "netTerrain") + Count("coc", "blackcoc"));
		// With no blackcoc left, this substring count of 1 is a single plain chocolate tile that
		// survived.
		Assert.Equal(1, Count("coc", "coc"));

		// The column-6 line drops trans2 and a chocolate one level each and clears cookie1, so the
		// cookie count on the HUD falls from 2 to 1.
		Move(map, 3, 5, 3, 6);
		Assert.Equal("trans1", TagAt("trans", 2, 5));
		Assert.Equal("coc1", TagAt("coc", 1, 6));
		Assert.Null(At("cookie", 4, 5));
		Assert.Equal("1", Hud(map, "cookie"));
		Assert.Equal("1", Hud(map, "coc"));
		// Two moves spent leave 18, so level 9 starts with 20.
		Assert.Equal(18, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	static bool Shown(string effect)
	{
		// An effect counts as on show when any pooled instance has a live object marked used.
		return EffectCache.m_dictCacheEffects[effect].Exists(e => e.m_effectObj != null && e.m_effectObj.m_bUsed);
	}

	[Fact]
	public void ABlockerBreaksWithItsOwnEffectAndItsGoalFliesToTheHud()
	{
		TileMap map = Board.Start(9);
		Board.WaitReady(map);

		// Swap without Move, so the effects can be checked while they play rather than after the
		// board settles.
		Board.Swap(1, 2, 2, 2);
		Board.Until(() => Shown("target_collect_ice"));
		// cookie2 lost a level; the ice and the chocolate went, none as a green piece.
		Assert.True(Shown("cookiebox_2_crush") && Shown("ice_crush") && Shown("chocolatejelly_crush"));
		Assert.False(Shown("gre_crush"));
		// The goal effect must end on the ice target's HUD icon, compared by exact world position.
		Board.Until(() => Shown("hit_ui_target"));
		Vector3 icon = map.m_GameSceneUI.getTargetGO("ice").transform.position;
		Assert.Contains(EffectCache.m_dictCacheEffects["hit_ui_target"], e => e.m_effectObj.m_bUsed && e.m_effectObj.transform.position == icon);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ChocolateAndSlimeGrowAfterAMoveThatMissedThem()
	{
		TileMap map = Board.Start(9);
		Board.WaitReady(map);
		Assert.Equal(1, Count("netTerrain", "netTerrain"));

		// This line on row 6 touches no blocker, and that lets the chocolate and the slime grow.
		Move(map, 6, 2, 5, 2);

		// coc1 thickens to coc2; with one thickened, one new coc1 grows beside the chocolate.
		Assert.Equal("coc2", TagAt("coc", 2, 4));
		Assert.Equal(1, Count("coc", "coc1"));
		Assert.Equal(2, Count("coc", "blackcoc"));
		Assert.Equal(2, Count("netTerrain", "netTerrain"));
		// Chocolate takes its cell whole, so no piece may sit under any chocolate tile.
		foreach (Tile tile in SodaUtil.getLayerByName("coc").Tiles)
			if (tile != null)
				Assert.Null(At("elem", tile.m_nRow, tile.m_nCol));
		Assert.Equal(3, map.getRestTargetNum("coc"));
		Assert.Equal("2", Hud(map, "blackcoc"));
		Assert.Equal("2", Hud(map, "netTerrain"));
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ABottleRaisesTheSodaANutIsCollectedAboveItAndANewOneComesIn()
	{
		TileMap map = Board.Start(10);
		Board.WaitReady(map);
		Tile nut = At("elem", 2, 1);
		Assert.Equal("nut1", nut.tag);
		Assert.Equal(1, map.getCurLevelNuts("nut1"));

		Move(map, 0, 3, 1, 3);

		// The bottle lifts the soda from row 0 to row 1 across columns 0 to 5, and both rows stay
		// filled with pieces.
		for (int col = 0; col < 6; col++)
		{
			Assert.NotNull(At("soda", 1, col));
			Assert.NotNull(At("elem", 1, col));
			Assert.NotNull(At("elem", 0, col));
		}
		// Unity's overloaded equality makes a destroyed tile compare equal to null; Assert.Null on
		// the still-set reference would not see this.
		Assert.True(nut == null);
		Assert.Equal("1", Hud(map, "nut1"));
		Tile newNut = null;
		// Searches rows 2 to 5 of column 1, where nuts enter from (5,1), and keeps the last nut
		// found.
		for (int row = 2; row < 6; row++)
			if (At("elem", row, 1).tag.Contains("nut"))
				newNut = At("elem", row, 1);
		Assert.NotNull(newNut);
		Assert.Equal(1, map.getCurLevelNuts("nut1") + map.getCurLevelNuts("nut2"));
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void GingermenClimbAfterEachMoveAndOneEscapingLosesTheLevel()
	{
		TileMap map = Board.Start(12);
		Board.WaitReady(map);
		Tile man = At("elem", 4, 2);
		Assert.True(man.isGingerman());
		// The gingerman's own object is hidden, and a single GingermanEffectObj draws it.
		Assert.False(man.gameObject.activeSelf);
		Assert.Single(Object.FindObjectsOfType<GingermanEffectObj>());

		Move(map, 4, 4, 4, 5);
		// After one move the same tile sits a row higher, at (5,2), and a new gingerman appears at
		// the spawn cell (0,0).
		Assert.Same(man, At("elem", 5, 2));
		Assert.True(At("elem", 0, 0).isGingerman());
		Assert.Equal(2, Object.FindObjectsOfType<GingermanEffectObj>().Length);
		// GetGridIndexPosInWorldSpace takes (column, row), so Vector2(2, 5) is row 5 column 2,
		// where the effect must follow its gingerman.
		Assert.Equal(SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(2, 5)),
			(Vector2)man.transform.parent.GetComponentsInChildren<GingermanEffectObj>()[0].transform.position);
		Assert.Null(Object.FindObjectOfType<OutMoveScript>());

		// This move takes the gingerman off the top. It is destroyed, and the level ends lost with
		// its own panel rather than the out-of-moves one.
		Move(map, 0, 3, 1, 3);
		Assert.True(man == null);
		Assert.Equal(enumGameStatus.STATUS_OVER_MICERUNAWAY, map.m_enumGameStatus);
		Assert.NotNull(StandInPlayer.Find("Canvas/MiceRanawayPanel(Clone)"));
		Assert.Equal("2", Hud(map, "elemMan"));
		// The level is over: the board takes no more moves, unless five more are bought.
		Tile hint1, hint2;
		// A valid hint swap played while the level is over must leave the move count at 18.
		Assert.True(SodaUtil.isMatch3Enable(out hint1, out hint2, false));
		Board.Swap(hint1.m_nRow, hint1.m_nCol, hint2.m_nRow, hint2.m_nCol);
		StandInPlayer.Step(1f);
		Assert.Equal(18, map.m_nCurMoves);
		// Tops up exactly the gems that the five-move purchase costs.
		DBHandler.instance.AddGem(Config.ADD5MOVES_GEM);
		StandInPlayer.Click("Canvas/MiceRanawayPanel(Clone)/BuyButton");
		StandInPlayer.Step(Config.PANEL_DESTROY_DELAY + 0.1f);
		Assert.Equal(enumGameStatus.STATUS_RUNNING, map.m_enumGameStatus);
		Move(map, hint1.m_nRow, hint1.m_nCol, hint2.m_nRow, hint2.m_nCol);
		// 18 plus the 5 bought, less the one move played, gives 22.
		Assert.Equal(22, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void WheelsTurnTheirPiecesAndABearIsFoundOnceAllItsCellsAreClear()
	{
		TileMap map = Board.Start(11);
		Board.WaitReady(map);
		Assert.Single(map.m_wheels);
		Assert.Single(map.m_bears);
		// The bear spans two cells, (1,2) and (1,3), both under ice.
		Assert.Equal(2, map.m_bears[0].useGrids.Count);
		Assert.Equal("elemBear", TagAt("elemBear", 0, 6));
		Assert.Null(At("elem", 0, 6));
		// Holds the four wheel pieces by corner before the move: tl at (6,5), bl at (5,5), tr at
		// (6,6), br at (5,6).
		Tile tl = At("elem", 6, 5), bl = At("elem", 5, 5), tr = At("elem", 6, 6), br = At("elem", 5, 6);

		Move(map, 3, 3, 3, 4);
		// Anticlockwise: top-left to bottom-left, bottom-left to bottom-right and so on.
		Assert.Same(tr, At("elem", 6, 5));
		Assert.Same(tl, At("elem", 5, 5));
		Assert.Same(bl, At("elem", 5, 6));
		Assert.Same(br, At("elem", 6, 6));
		// The moved piece is animated to its new cell with its scale restored and its row updated,
		// not just reassigned in the layer.
		Assert.Equal(SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(5, 5)), (Vector2)tl.transform.position);
		Assert.Equal(new Vector3(1f, 1f, 1f), tl.transform.localScale);
		Assert.Equal(5, tl.m_nRow);
		// Clearing the ice on (1,3) alone does not find the bear: its tile stays while (1,2) is
		// covered, so the HUD still shows 1.
		Assert.Null(At("ice", 1, 3));
		Assert.False(map.m_bears[0].bFindFlag);
		Assert.NotNull(At("bear", 1, 3));
		Assert.Equal("1", Hud(map, "bear"));

		// Clearing (1,2) uncovers the bear's last cell, so the bear is found and both its tiles
		// go.
		Board.Swap(2, 1, 2, 2);
		StandInPlayer.Step(1f);
		Assert.True(map.m_bears[0].bFindFlag);
		Assert.Null(At("bear", 1, 2));
		Assert.Null(At("bear", 1, 3));
		Assert.Equal("done", Hud(map, "bear"));
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ABoardWithNoMoveReshuffles()
	{
		// The board is read before WaitReady, while level 13 still holds its layout with no move.
		TileMap map = Board.Start(13);
		Tile hint1, hint2;
		Assert.False(SodaUtil.isMatch3Enable(out hint1, out hint2, false));
		List<string> before = new List<string>();
		List<Tile> tiles = new List<Tile>();
		foreach (Tile tile in SodaUtil.getLayerByName("elem").Tiles)
		{
			before.Add(tile.tag);
			tiles.Add(tile);
		}

		Board.WaitReady(map);

		Assert.True(SodaUtil.isMatch3Enable(out hint1, out hint2, false));
		Board.AssertFullAndQuiet(map);
		List<string> after = new List<string>();
		int moved = 0;
		// Each cell must hold one of the original objects, so the reshuffle moves pieces rather
		// than making new ones.
		for (int i = 0; i < 25; i++)
		{
			Tile tile = SodaUtil.getLayerByName("elem").Tiles[i];
			after.Add(tile.tag);
			Assert.Contains(tile, tiles);
			if (tile != tiles[i])
				moved++;
			// Index i maps to column i % 5 and row i / 5; for i = 7 that is column 2, row 1, where
			// the piece must be drawn.
			Assert.Equal(SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(i % 5, i / 5)), (Vector2)tile.transform.position);
			Assert.Equal("elem", tile.GetComponent<SpriteRenderer>().sortingLayerName);
		}
		Assert.True(moved >= 20);
		// Sorting both tag lists checks that the same multiset of colours is now in new places.
		before.Sort();
		after.Sort();
		Assert.Equal(before, after);
		Assert.Equal(15, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ABoardWhoseOnlyMoveIsAColourBombSwapStays()
	{
		TileMap map = Board.Start(13);
		// Turns an elem_5 piece into a colour bomb at (2,2), so that swapping it is the board's
		// only move.
		Tile bomb = SodaUtil.getTileByTag("elem_5");
		bomb.m_enumPropType = enumPROPTYPE.PropType_5;
		SodaUtil.replaceTileSrcToDes(Board.Elem(2, 2), ref bomb);
		List<Tile> before = new List<Tile>(SodaUtil.getLayerByName("elem").Tiles);

		Board.WaitReady(map);

		// List equality compares references cell by cell, so every piece must still be where it
		// was.
		Assert.Equal(before, new List<Tile>(SodaUtil.getLayerByName("elem").Tiles));
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void LeftoverMovesBecomeLinePiecesThatAllFireBeforeTheWinPanel()
	{
		TileMap map = Board.Start(11);
		Board.WaitReady(map);

		// This one swap clears both of the bear's cells, which meets the goal and starts the
		// bonus.
		Board.Swap(0, 3, 1, 3);
		Board.Until(() => map.getRestTargetNum("bear") == 0);
		int score = map.m_nScore;
		// Nine moves are left when the bonus begins, and the panel must not show while they are
		// spent or right after the last one.
		Board.Until(() => map.m_nCurMoves < 9);
		Assert.Null(Object.FindObjectOfType<LevelCompleteScript>());
		Board.Until(() => map.m_nCurMoves == 0);
		Assert.Null(Object.FindObjectOfType<LevelCompleteScript>());
		Board.Until(() => Object.FindObjectOfType<LevelCompleteScript>() != null);

		LevelCompleteScript panel = Object.FindObjectOfType<LevelCompleteScript>();
		Assert.Equal("0", Play.Text("Canvas/MoveCount"));
		// Nine leftover moves must add at least 9*80 + 9*8 = 792 points over the score held when
		// the goal was met.
		Assert.True(map.m_nScore >= score + 9 * 80 + 9 * 8);
		Assert.Equal(map.m_nScore.ToString(), panel.scoreText.text);
		// Every line piece the bonus made has fired, so no piece on the board keeps a prop type.
		foreach (Tile tile in SodaUtil.getLayerByName("elem").Tiles)
			Assert.True(tile == null || tile.m_enumPropType == enumPROPTYPE.PropType_NULL);
		Assert.True(map.m_bUseAutoPropFinished);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ABonusWithMoreMovesThanPlainPiecesStillEnds()
	{
		TileMap map = Board.Start(11);
		Board.WaitReady(map);
		map.m_nCurMoves = 60;

		Board.Swap(0, 3, 1, 3);
		// Waits until the bonus has taken a move beyond the swap's, then lists the plain pieces
		// the bonus can still turn.
		Board.Until(() => map.m_nCurMoves < 59);
		List<Tile> plain = new List<Tile>();
		map.getAllBasicTiles(ref plain);
		Board.Until(() => Object.FindObjectOfType<LevelCompleteScript>() != null);

		// Every plain piece took a move, the last one in the list too.
		Assert.Equal(59 - plain.Count, map.m_nCurMoves);
		// The range needs at least 30 plain pieces and at least one move unspent; with 40 pieces,
		// 19 moves would remain.
		Assert.InRange(map.m_nCurMoves, 1, 59 - 30);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void NutsOnTheBoardStayWithinTheLimitAndTheGoal()
	{
		TileMap map = Board.Start(10);
		Board.WaitReady(map);
		// Plays up to 12 hint moves and stops early if moves run out or the grid has not settled.
		for (int move = 0; move < 12 && map.m_nCurMoves > 0 && map.m_bGridStableFlag; move++)
		{
			Tile hint1, hint2;
			Assert.True(SodaUtil.isMatch3Enable(out hint1, out hint2, false));
			Move(map, hint1.m_nRow, hint1.m_nCol, hint2.m_nRow, hint2.m_nCol);
			foreach (string nut in new[] { "nut1", "nut2" })
			{
				int onBoard = Count("elem", nut);
				// After every move the controller's nut count matches the board, with at most one
				// nut of each kind and never more than that kind's goal still needs.
				Assert.Equal(onBoard, map.getCurLevelNuts(nut));
				Assert.True(onBoard <= 1);
				Assert.True(onBoard <= map.getRestTargetNum(nut));
			}
		}
		Assert.Empty(StandInPlayer.Exceptions);
	}
}
