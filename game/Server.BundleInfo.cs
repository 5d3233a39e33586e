/// <summary>
/// Serializable asset bundle entry: file name, MD5 and version bounds, defaulting to -1.
/// </summary>
[System.Serializable]
public class BundleInfo {
    public string fileName;
    public string md5;
    public int minVersion = -1;
    public int specVersion = -1;
}
