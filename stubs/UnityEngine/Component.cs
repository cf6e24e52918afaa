// Stand-in for the Unity engine: only the members that Elravan.Resources calls.
namespace UnityEngine
{
    public class Component : Object
    {
    }
}
