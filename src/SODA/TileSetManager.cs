using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
	/// <summary>
	/// The tile sets, read from Resources "levels/tilesets": [0] the elements (the six base
	/// elements first), special pieces and blockers, [1] the dir tiles, [2] the bear tiles.
	/// </summary>
	[System.Serializable]
	public class TileSetManager
	{
		public const string TILESETS_PATH = "levels/tilesets";
		public const string SPRITE_PATH = "sprites/blank";
		private const int BASE_ELEM_NUM = 6;

		public List<TileSet> TileSets = new List<TileSet>();

		public static TileSetManager Load()
		{
			TextAsset text = Resources.Load<TextAsset>(TILESETS_PATH);
			TileSetManager manager = JsonUtility.FromJson<TileSetManager>(text.text);
			Sprite sprite = Resources.Load<Sprite>(SPRITE_PATH);
			foreach (TileSet tileSet in manager.TileSets)
			{
				foreach (TileData data in tileSet.TileList)
				{
					data.Sprite = sprite;
				}
			}
			return manager;
		}

		/// <summary>
		/// A tile to drop in, drawn by the current level's drop weights; tags other than the base
		/// elements are special and only drawn when bAllowSpecial is true. Null when nothing can
		/// be drawn.
		/// </summary>
		public TileData getRandomDropTileData(bool bAllowSpecial)
		{
			LevelParam param = LevelDropParamLoader.getInstance().getLevelParam(TileMap.GetInstance().m_nLevelID);
			int nTotal = 0;
			for (int i = 0; i < param.listDropTags.Count; i++)
			{
				if (bAllowSpecial || isBaseElemTag(param.listDropTags[i]))
				{
					nTotal += param.listDropWeights[i];
				}
			}
			if (nTotal <= 0)
			{
				return null;
			}
			int nPick = Random.Range(0, nTotal);
			for (int i = 0; i < param.listDropTags.Count; i++)
			{
				if (!bAllowSpecial && !isBaseElemTag(param.listDropTags[i]))
				{
					continue;
				}
				if (nPick < param.listDropWeights[i])
				{
					return getTileData(param.listDropTags[i]);
				}
				nPick -= param.listDropWeights[i];
			}
			return null;
		}

		private bool isBaseElemTag(string strTag)
		{
			List<TileData> list = TileSets[0].TileList;
			for (int i = 0; i < BASE_ELEM_NUM && i < list.Count; i++)
			{
				if (list[i].Tag == strTag)
				{
					return true;
				}
			}
			return false;
		}

		private TileData getTileData(string strTag)
		{
			foreach (TileData data in TileSets[0].TileList)
			{
				if (data.Tag == strTag)
				{
					return data;
				}
			}
			return null;
		}
	}
}
