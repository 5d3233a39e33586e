/*
 * Declares loading an asset of a given type by path from a bundle.
 */
namespace I2.Loc
{
	public interface IResourceManager_Bundles
	{
		UnityEngine.Object LoadFromBundle( string path, System.Type assetType );
	}
}
