using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class ComponentExt
    {
        // True when the component's GameObject also carries a T.
        public static bool HasComponent<T>(this Component component) where T : Component
        {
            return component.GetComponent<T>() != null;
        }
    }
}
