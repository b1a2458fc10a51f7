// Stand-in for the FullInspector library: the project imports its namespace and uses none of its members.
namespace FullInspector
{
    internal static class NamespaceHolder { }
}
