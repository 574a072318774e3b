/*
 * Names particle effect kinds; values run from zero in declaration order, so
 * EnumPSEffectType_BOMBT1 is the default.
 */
namespace SODA
{
	public enum enumParticleEffectType
	{
		EnumPSEffectType_BOMBT1 = 0,
		/// <summary>
		/// Each later member is one more than the one above, so inserting or reordering members
		/// renumbers all that follow.
		/// </summary>
		EnumPSEffectType_BOMBT2,
		EnumPSEffectType_CreateProp,
		EnumPSEffectType_DelElem,
		EnumPSEffectType_FLASHBG,
		EnumPSEffectType_EFFECT4H,
		EnumPSEffectType_EFFECT4V,
		EnumPSEffectType_EFFECT4HV,
		EnumPSEffectType_EFFECT4HV_T,
		EnumPSEffectType_EFFECTSWAPTWO5,
		EnumPSEffectType_FISHFLY,
		EnumPSEffectType_FISHFLY_HV,
		EnumPSEffectType_FISHFLY_T,
		EnumPSEffectType_FISH_PRECRUSH,
		EnumPSEffectType_FishSel,
		EnumPSEffectType_GROWBLACKCOC,
		EnumPSEffectType_GROWWHITECOC1,
		EnumPSEffectType_GROWWHITECOC2,
		EnumPSEffectType_GROWNETTERRAIN_L,
		EnumPSEffectType_GROWNETTERRAIN_R,
		EnumPSEffectType_GROWNETTERRAIN_B,
		EnumPSEffectType_GROWNETTERRAIN_T,
		EnumPSEffectType_MOVESTOPROP,
		EnumPSEffectType_PROP5_ENERGY
	}
}
