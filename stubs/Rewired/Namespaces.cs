// Stand-in for the Rewired namespaces the project imports but takes no member from.
namespace Rewired.Data
{
    internal static class NamespaceHolder { }
}

namespace Rewired.Integration.UnityUI
{
    internal static class NamespaceHolder { }
}
