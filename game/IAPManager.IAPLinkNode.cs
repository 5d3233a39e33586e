/// <summary>
/// Serializable record of an IAP item's id, index, interval and child link.
/// </summary>
[System.Serializable]
public class IAPLinkNode {
    public string id;
    public int index;
    public int interval;
    public string childId;
    public int childInterval;
}
