/// <summary>
/// HTTP method for a request, either GET or POST.
/// </summary>
public enum HttpRequestType
{
    Get = 0,
    Post = 1
}
