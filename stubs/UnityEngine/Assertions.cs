// Stand-in for the Unity engine: the UnityEngine.Assertions namespace. The scripts import it and
// call none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
