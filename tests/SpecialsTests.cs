using System.Collections.Generic;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Special pieces, their combinations, boosters and the guide effects, through the board
/// controller. Level 7 (rows top to bottom: 1 3 2 4 5 6 X / 5 2 4 1 4 4 6 / 4 1 4 4 6 5 2 /
/// 4 4 5 2 4 3 5 / 5 5 6 5 5 3 1 / 2 3 1 4 3 2 3 / 1 1 2 1 6 3 4, X the colour bomb) has one swap
/// each for a line of four, a T, a square, a line of five, and a square one of whose pieces
/// stands in a line of four (the line wins). Level 8 places special pieces:
/// row 6 X X 1H 4 1 6 3bird, row 4 1 6T 6 5 5V 4 6, row 3 5 1 3 2F 2 1 4, row 2 4H 4 1 3F 6 2 5,
/// row 0 3 5 6 1 4 3H 2V (H, V: line blasters, T: bomb, F: bee).
/// </summary>
[Collection("engine")]
public class SpecialsTests
{
	/// <summary>The level loaded and settled; the random draws of the move (refills, targets)
	/// start from the seed whatever the idle board drew.</summary>
	static TileMap Ready(int level, int seed = 7)
	{
		TileMap map = Board.Start(level, seed);
		Board.WaitReady(map);
		Random.seed = seed;
		return map;
	}

	/// <summary>Every elem tile by its cell, as now.</summary>
	static Dictionary<int, Tile> Cells(TileMap map)
	{
		Dictionary<int, Tile> cells = new Dictionary<int, Tile>();
		for (int row = 0; row < map.MapSize.y; row++)
			for (int col = 0; col < map.MapSize.x; col++)
				cells[row * 10 + col] = Board.Elem(row, col);
		return cells;
	}

	static bool Gone(Tile tile)
	{
		return tile == null || tile.m_bIsNeedRemove;
	}

	[Theory]
	[InlineData(1, 2, 0, 2, 0, 0, "elem1_4V", enumPROPTYPE.PropType_4V)]
	[InlineData(0, 5, 1, 5, 1, 5, "elem3_T", enumPROPTYPE.PropType_T)]
	[InlineData(4, 2, 4, 1, 3, 0, "elem4_fish", enumPROPTYPE.PropType_FISH)]
	[InlineData(3, 2, 2, 2, 2, 0, "elem_5", enumPROPTYPE.PropType_5)]
	[InlineData(6, 3, 5, 3, 5, 2, "elem4_4V", enumPROPTYPE.PropType_4V)]
	public void LinesTsAndSquaresMakeTheirSpecialPieces(int row1, int col1, int row2, int col2, int row, int col, string tag, enumPROPTYPE type)
	{
		TileMap map = Ready(7);

		Board.Swap(row1, col1, row2, col2);
		StandInPlayer.Step(0.3f);

		Tile special = Board.Elem(row, col);
		Assert.Equal(tag, special.tag);
		Assert.Equal(type, special.m_enumPropType);
		Assert.True(special.m_bHasRewardProp);
		Assert.Equal(19, map.m_nCurMoves);
		Board.Until(() => map.m_bGridStableFlag);
		Board.AssertFullAndQuiet(map);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	/// <summary>A matched special fires: a 4H its row, a 4V its column, a T the 3x3 around it
	/// (all matched pieces go too); everything else stays.</summary>
	[Theory]
	[InlineData(1, 2, 2, 2, 2, 0, 2, 2, 0, 6)]
	[InlineData(5, 5, 4, 5, 4, 4, 0, 6, 4, 4)]
	[InlineData(5, 0, 4, 0, 4, 1, 3, 5, 0, 2)]
	public void AMatchedSpecialClearsWhatItsRuleSays(int row1, int col1, int row2, int col2, int row, int col, int rowMin, int rowMax, int colMin, int colMax)
	{
		TileMap map = Ready(8);
		Tile special = Board.Elem(row, col);

		Board.Swap(row1, col1, row2, col2);
		Dictionary<int, Tile> cells = Cells(map);
		Board.Until(() => special == null);

		foreach (KeyValuePair<int, Tile> cell in cells)
		{
			int r = cell.Key / 10, c = cell.Key % 10;
			bool hit = (r >= rowMin && r <= rowMax && c >= colMin && c <= colMax) || (r == row && System.Math.Abs(c - col) <= 1);
			Assert.True(hit == Gone(cell.Value), "cell " + r + "," + c);
		}
		Board.Until(() => map.m_bGridStableFlag);
		Assert.Equal(19, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void TwoColourBombsSwappedClearTheBoardRingByRing()
	{
		TileMap map = Ready(8);
		Dictionary<int, Tile> cells = Cells(map);

		Board.Swap(6, 0, 6, 1);
		Assert.True(map.m_bTwoProp5Time);
		Assert.True(Gone(cells[60]) && Gone(cells[61]));
		StandInPlayer.Step(0.4f);
		Assert.False(Gone(cells[50]) || Gone(cells[51]) || Gone(cells[52]) || Gone(cells[62]));
		StandInPlayer.Step(0.3f);
		Assert.True(Gone(cells[50]) && Gone(cells[51]) && Gone(cells[52]) && Gone(cells[62]));
		Assert.False(Gone(cells[40]) || Gone(cells[43]) || Gone(cells[53]) || Gone(cells[63]));
		StandInPlayer.Step(0.15f);
		Assert.True(Gone(cells[40]) && Gone(cells[43]) && Gone(cells[53]) && Gone(cells[63]));
		Assert.False(Gone(cells[30]) || Gone(cells[66]));

		Board.Until(() => map.m_bGridStableFlag);
		foreach (Tile tile in cells.Values)
			Assert.True(tile == null);
		Assert.False(map.m_bTwoProp5Time);
		Assert.Equal(19, map.m_nCurMoves);
		Board.AssertFullAndQuiet(map);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void AGuideAnimationPlaysItsEffectsAtTheSlots()
	{
		TileMap map = Board.Start(1);
		StandInPlayer.Step(1f);
		GameObject guide = StandInPlayer.Find("Canvas/GuidInfoPanel(Clone)/guideEffects/guide_rabbit");
		Assert.Empty(guide.GetComponentsInChildren<ParticleEffectObj>());

		// The clip's events at 1.0 s and 1.2 s: "elem_crush:0,1,2", then "ice_crush:0,1,2".
		StandInPlayer.Step(1.3f);
		ParticleEffectObj[] effects = guide.GetComponentsInChildren<ParticleEffectObj>();
		Assert.Equal(6, effects.Length);
		Assert.Equal("elem_crush(Clone)", effects[0].name);
		Assert.Equal("ice_crush(Clone)", effects[5].name);
		for (int i = 0; i < 3; i++)
			Assert.Equal(guide.transform.Find("slot" + i).localPosition, effects[3 + i].transform.localPosition);
		// They last the 2 s the script asks for.
		StandInPlayer.Step(0.9f);
		Assert.All(effects, e => Assert.True(e.gameObject.activeSelf));
		StandInPlayer.Step(1.1f);
		Assert.Empty(guide.GetComponentsInChildren<ParticleEffectObj>());
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void ABoosterSmashesThePressedPieceAndAnEmptyOneOffersMore()
	{
		TileMap map = Ready(5);
		Tile tile = Board.Elem(3, 3);
		GameObject gray = StandInPlayer.Find("Canvas/GameItems").transform.parent.Find("UseItemGray").gameObject;

		StandInPlayer.Click("Canvas/GameItems/Item1");
		Assert.True(gray.activeSelf);
		Assert.Equal("hammer", map.m_GameSceneUI.getCurGameItemKey());
		StandInPlayer.Tap(Board.Screen(3, 3));

		Assert.True(tile == null || tile.m_bHasRemoved);
		Assert.NotNull(Object.FindObjectOfType<BoosterEffectObj>());
		Assert.Equal(2, DBHandler.instance.GetGameItemCount("hammer"));
		Assert.Equal("2", Play.Text("Canvas/GameItems/Item1/CountText"));
		Assert.False(gray.activeSelf);
		Assert.Equal("", map.m_GameSceneUI.getCurGameItemKey());
		StandInPlayer.Step(2f);
		Assert.Null(Object.FindObjectOfType<BoosterEffectObj>());
		Assert.Equal(1, map.m_nCurMoves);
		Board.AssertFullAndQuiet(map);

		DBHandler.instance.useGameItem("hammer");
		DBHandler.instance.useGameItem("hammer");
		DBHandler.instance.AddGem(Config.GAMEITEMS["hammer"].cost - 1 - DBHandler.instance.GetGemCount());
		StandInPlayer.Click("Canvas/GameItems/Item1");
		Assert.Equal("", map.m_GameSceneUI.getCurGameItemKey());
		StandInPlayer.Click("Canvas/PurchaseItemPanel(Clone)/BuyButton");
		Assert.NotNull(StandInPlayer.Find("Canvas/ShopPanel(Clone)"));
		Assert.NotNull(StandInPlayer.Find("Canvas/PurchaseItemPanel(Clone)"));
		Assert.Equal(0, DBHandler.instance.GetGameItemCount("hammer"));
		Assert.Equal(Config.GAMEITEMS["hammer"].cost - 1, DBHandler.instance.GetGemCount());
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void AMatchedBeeFliesToABirdTargetAndCollectsIt()
	{
		TileMap map = Ready(8);
		Tile bee = Board.Elem(3, 3);
		Tile bird = Board.Elem(6, 6);

		Board.Swap(2, 5, 3, 5);
		Board.Until(() => bee == null);
		Assert.True(map.m_bUseFishPropTime);
		Assert.True(bird.m_bFishTarget);
		StandInPlayer.Step(1f);
		Assert.False(bird == null);

		StandInPlayer.Step(0.6f);
		Assert.True(bird == null);
		Assert.False(map.m_bUseFishPropTime);
		Assert.Equal(2, map.getRestTargetNum("elemBird"));
		Assert.Equal("2", Play.Text("Canvas/Targets/GameTarget(Clone)/TargetCount"));
		Board.Until(() => map.m_bGridStableFlag);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void AColourBombSwappedWithAPieceStrikesThatColourWhenItsBoltsLand()
	{
		TileMap map = Ready(7);
		List<Tile> struck = Board.Tagged("elem6");
		Tile bomb = Board.Elem(6, 6);

		Board.Swap(6, 6, 5, 6);
		Assert.Equal(struck.Count, Object.FindObjectsOfType<LightningBolt>().Length);
		StandInPlayer.Step(1.5f);
		Assert.True(map.m_bCheckUseProp5 && !map.m_bGridStableFlag);
		foreach (Tile tile in struck)
			Assert.False(Gone(tile));

		StandInPlayer.Step(0.5f);
		foreach (Tile tile in struck)
			Assert.True(tile == null);
		Assert.True(bomb == null);
		Assert.False(map.m_bCheckUseProp5);
		Assert.Empty(Object.FindObjectsOfType<LightningBolt>());
		Board.Until(() => map.m_bGridStableFlag);
		Assert.Equal(19, map.m_nCurMoves);
		foreach (CACHEEFFECT effect in EffectCache.m_dictCacheEffects["5_swap"])
			Assert.False(effect.m_effectObj.m_bUsed);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void TwoLineBlastersSwappedClearARowAndAColumnAtOnce()
	{
		TileMap map = Ready(8);
		Dictionary<int, Tile> cells = Cells(map);

		Board.Swap(0, 5, 0, 6);

		foreach (KeyValuePair<int, Tile> cell in cells)
			Assert.True((cell.Key / 10 == 0 || cell.Key % 10 == 6) == Gone(cell.Value), "cell " + cell.Key);
		Board.Until(() => map.m_bGridStableFlag);
		Assert.Equal(19, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	[Fact]
	public void AColourBombSwappedWithABlasterTurnsThatColourIntoBlastersThatFire()
	{
		TileMap map = Ready(8);
		List<Tile> ones = Board.Tagged("elem1");
		Tile blaster = Board.Elem(6, 2);

		Board.Swap(6, 2, 6, 1);
		// Each plain piece of the blaster's colour gets a 4H or 4V, swapped in when its bolt lands.
		List<Tile> made = new List<Tile>();
		foreach (Tile tile in Object.FindObjectsOfType<Tile>())
			if (tile.tag.StartsWith("elem1_4") && tile != blaster)
				made.Add(tile);
		Assert.Equal(ones.Count, made.Count);
		foreach (Tile tile in made)
			Assert.NotEqual(enumPROPTYPE.PropType_NULL, tile.m_enumPropType);
		StandInPlayer.Step(1.5f);
		foreach (Tile tile in ones)
			Assert.False(Gone(tile));

		Board.Until(() => map.m_bGridStableFlag);
		foreach (Tile tile in ones)
			Assert.True(tile == null);
		foreach (Tile tile in made)
			Assert.True(tile == null);
		Assert.True(blaster == null);
		Assert.False(map.m_bCheckUseProp5);
		Board.AssertFullAndQuiet(map);
		Assert.Empty(StandInPlayer.Exceptions);
	}

	/// <summary>Two bees swapped send three bees (a bonus one) to three other pieces; neither
	/// swapped bee, which leaves its cell, is a target (SodaUtil.AutoMatchAndRefill.cs useFish;
	/// with this seed a random pick would fall on one).</summary>
	[Fact]
	public void TwoBeesSwappedSendThreeBeesToThreeOtherPieces()
	{
		TileMap map = Ready(8, 14);
		Tile bee1 = Board.Elem(3, 3), bee2 = Board.Elem(2, 3);

		Board.Swap(3, 3, 2, 3);
		StandInPlayer.Step(0.3f);
		List<Tile> targets = new List<Tile>();
		foreach (Tile tile in Object.FindObjectsOfType<Tile>())
			if (tile.m_bFishTarget)
				targets.Add(tile);
		Assert.True(bee1 == null && bee2 == null);
		Assert.Equal(3, targets.Count);
		Assert.True(map.m_bUseFishPropTime);

		StandInPlayer.Step(1.5f);
		foreach (Tile tile in targets)
			Assert.True(Gone(tile));
		Board.Until(() => map.m_bGridStableFlag);
		Assert.False(map.m_bUseFishPropTime);
		Assert.Equal(19, map.m_nCurMoves);
		Assert.Empty(StandInPlayer.Exceptions);
	}
}
