/*
 * Effect kinds numbered from zero; a default value means Jump.
 */
namespace SODA
{
	public enum enumGingermanEffectType
	{
		EnumGingermanEffectType_Jump = 0,
		EnumGingermanEffectType_Blink,
		EnumGingermanEffectType_Blink_1
	}
}
