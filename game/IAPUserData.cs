/// <summary>
/// Serializable per-item purchase record: IAP id, purchase amount and last payment time.
/// </summary>
[System.Serializable]
public class IAPUserData {
    public string iapId;
    public int amount;
    public string lastPayTime;
}
