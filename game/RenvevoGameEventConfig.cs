/// <summary>
/// Serializable game event configuration: code, name and start/end time strings.
/// </summary>
[System.Serializable]
public class RenvevoGameEventConfig
{
    public string start_time;
    public string code;
    public string end_time;
    public string name;
}
