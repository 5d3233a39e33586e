/// <summary>
/// Serializable pending payment: ReturnOrderNo fills order number, item id and standard time.
/// </summary>
[System.Serializable]
public class UncheckPayOrder {
    public string orderNo;
    public string iapID;
    public string time;
}
