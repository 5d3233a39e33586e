/*
 * Library tabs, item kinds and icons; each enum starts with None, the zero default.
 */
namespace Game
{
	public enum LibraryTabs
	{
		None,
		History,
		Citizens,
		Tales
	}

	public enum LibraryItemTypes
	{
		None,
		Comics,
		Story
	}

	public enum LibraryItemIcons
	{
		None,
		Comics,
		Book,
		Scroll,
		Character
	}
}
