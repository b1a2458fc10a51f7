// Stand-in for the FullSerializer library: the project imports its namespace and uses none of its members.
namespace FullSerializer
{
    internal static class NamespaceHolder { }
}
