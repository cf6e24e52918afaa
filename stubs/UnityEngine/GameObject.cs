// Stand-in for the Unity engine: only the members that Elravan.Resources calls.
namespace UnityEngine
{
    public class GameObject : Object
    {
        public GameObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Makes a new component named after this object; the stand-in keeps no list of them.
        /// </summary>
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            component.name = name;
            return component;
        }
    }
}
