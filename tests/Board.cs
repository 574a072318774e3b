using System.Collections.Generic;
using SODA;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts a level as the level select would: the player with its managers, RamData.level set,
/// then GameScene; and plays the finger on the board's cells.
/// </summary>
static class Board
{
	public static TileMap Start(int level, int seed = 7)
	{
		Play.Start();
		RamData.level = level;
		Random.seed = seed;
		StandInPlayer.LoadScene("GameScene");
		StandInPlayer.Frame();
		return TileMap.GetInstance();
	}

	/// <summary>Runs frames until the loading cover and the preview are gone and the board has
	/// settled.</summary>
	public static void WaitReady(TileMap map)
	{
		StandInPlayer.Step(3.5f);
		Assert.True(map.m_bGridStableFlag);
	}

	/// <summary>Runs frames until the condition holds.</summary>
	public static void Until(System.Func<bool> condition)
	{
		for (int i = 0; i < 3000 && !condition(); i++)
			StandInPlayer.Frame();
		Assert.True(condition());
	}

	/// <summary>Wins level 5 (seeded board, one winning swap).</summary>
	public static TileMap WinLevel5(TileMap map)
	{
		WaitReady(map);
		Swap(6, 2, 5, 2);
		StandInPlayer.Step(2f);
		Assert.NotNull(StandInPlayer.Find("Canvas/LevelCompletePanel(Clone)"));
		return map;
	}

	public static Vector2 Screen(int row, int col)
	{
		Vector3 world = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));
		return Camera.main.WorldToScreenPoint(world);
	}

	public static void Swap(int row1, int col1, int row2, int col2)
	{
		StandInPlayer.Drag(Screen(row1, col1), Screen(row2, col2));
	}

	public static Tile Elem(int row, int col)
	{
		TileMap map = TileMap.GetInstance();
		return SodaUtil.getLayerByName("elem").Tiles[(int)(map.MapSize.x * row + col)];
	}

	/// <summary>The elem tiles with this tag.</summary>
	public static List<Tile> Tagged(string tag)
	{
		List<Tile> tiles = new List<Tile>();
		foreach (Tile tile in SodaUtil.getLayerByName("elem").Tiles)
			if (tile != null && tile.tag == tag)
				tiles.Add(tile);
		return tiles;
	}

	/// <summary>Every cell holds an elem tile and none stands in a line of three.</summary>
	public static void AssertFullAndQuiet(TileMap map)
	{
		for (int row = 0; row < map.MapSize.y; row++)
			for (int col = 0; col < map.MapSize.x; col++)
			{
				Tile tile = Elem(row, col);
				Assert.NotNull(tile);
				Assert.False(SodaUtil.checkSelfMatch(tile), "a ready match at " + row + "," + col);
			}
	}
}
