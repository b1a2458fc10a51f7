// Stand-in for the XInputDotNetPure library: the project imports its namespace and uses none of its members.
namespace XInputDotNetPure
{
    internal static class NamespaceHolder { }
}
