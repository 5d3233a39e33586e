/*
 * Defines separate bit flags for a language being disabled, kept loaded or not loaded.
 */
namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED = 1 << 0,
		KEEP_LOADED = 1 << 1,
		NOT_LOADED = 1 << 2,
	}
}
