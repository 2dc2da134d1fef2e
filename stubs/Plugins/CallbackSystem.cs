// Stand-in for the CallbackSystem plugin: onLineGift imports its namespace but calls none of its members.
namespace CallbackSystem
{
    internal static class CallbackSystemNamespace
    {
    }
}
