/*
 * Lists plural categories, from Zero through Few and Many to general Plural.
 */
namespace I2.Loc
{
	public enum ePluralType
	{
		Zero,
		One,
		Two,
		Few,
		Many,
		Plural
	}
}
