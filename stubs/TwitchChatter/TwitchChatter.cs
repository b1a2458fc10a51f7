// Stand-in for the TwitchChatter library: the project imports its namespace and uses none of its members.
namespace TwitchChatter
{
    internal static class NamespaceHolder { }
}
