/// <summary>
/// Hashtable helper class.
/// </summary>
public static class HashtableExtensions
{
    #region Static Methods

    /// <summary>
    /// A missing key or a null value gives default(T), but a value of another type throws
    /// InvalidCastException.
    /// </summary>
    public static T Get<T>(this System.Collections.Hashtable data, string key)
    {
        var obj = data[key];
        return obj == null ? default(T) : (T)obj;
    }


    public static T Get<T>(this System.Collections.Hashtable data, string key, T defaultValue)
    {
        var obj = data[key];
        // A missing key, null, or a value that is not a T all give defaultValue, so the cast
        // cannot fail.
        return  obj == null || !(obj is T) ? defaultValue : (T)obj;
    }

    #endregion

}
