namespace SODA
{
	/// <summary>
	/// Special piece kind of a tile. None and PropType_NULL are the same value: Tile starts at
	/// None, SodaUtil writes and tests PropType_NULL.
	/// </summary>
	public enum enumPROPTYPE
	{
		PropType_NULL = 0,
		None = PropType_NULL,
		PropType_FISH,
		PropType_4V,
		PropType_4H,
		PropType_T,
		PropType_2T,
		PropType_5
	}
}
