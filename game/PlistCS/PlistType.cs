/*
 * Plist formats: auto, binary or XML, with Auto as the zero default.
 */
namespace PlistCS
{
	public enum plistType
	{
		Auto,
		Binary,
		Xml
	}
}
