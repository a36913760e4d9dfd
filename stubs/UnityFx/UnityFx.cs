// Stand-in for UnityFx.Async: the game imports its promise namespace and uses none of its types.
namespace UnityFx.Async.Promises
{
    internal static class NamespaceHolder { }
}
