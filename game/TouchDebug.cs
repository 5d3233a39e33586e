/// <summary>
/// Holds a lock flag together with a diagnostic text.
/// </summary>
public struct TouchDebug
{
    public bool m_lock;
    public string m_diagnostic;
}
