/*
 * Defines single-bit byte flags marking a translation as normal or auto-translated.
 */
namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		Normal = (1 << 0),
		AutoTranslated = (1 << 1),
	}
}
