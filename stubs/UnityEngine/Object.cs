// Stand-in for the Unity engine: only the members that Elravan.Resources calls.
namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
    }
}
