// Stand-in for the Unity engine (not the engine): the namespace UnityEngine.Assertions, imported but unused.
namespace UnityEngine.Assertions
{
    // Gives the namespace a type so that `using UnityEngine.Assertions;` binds; no member is called.
    internal static class Assert
    {
    }
}
