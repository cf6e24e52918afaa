/*
 * A MonoBehaviour that exposes a public array of Unity objects.
 */
using UnityEngine;

namespace Elravan.Resources
{
    public class LocalResourcesHolder : MonoBehaviour
    {
        public UnityEngine.Object[] resources;
    }
}
