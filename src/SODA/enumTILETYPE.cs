namespace SODA
{
	/// <summary>
	/// Layer kind of a tile. TileType_NUL and ENUM_SOLIDTILE_NULL are TileType_NULL under other
	/// names.
	/// </summary>
	public enum enumTILETYPE
	{
		TileType_NULL = 0,
		TileType_NUL = TileType_NULL,
		ENUM_SOLIDTILE_NULL = TileType_NULL,
		TileType_ELEM,
		TileType_NET,
		TileType_NETTERRAIN,
		TileType_COC,
		TileType_COOKIE,
		TileType_ICE,
		TileType_TRANCE
	}
}
