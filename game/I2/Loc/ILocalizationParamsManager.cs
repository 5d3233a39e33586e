/*
 * Declares a way to resolve a named parameter to its string value.
 */
namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue( string Param );
	}
}
