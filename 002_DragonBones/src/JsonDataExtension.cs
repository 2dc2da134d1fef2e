using LitJson;

public static class JsonDataExtension
{
    /// <summary>
    /// The game's own LitJson had JsonData.Contains(key); LitJson 0.19.0 names it ContainsKey.
    /// </summary>
    public static bool Contains(this JsonData data, string key)
    {
        return data.ContainsKey(key);
    }
}
