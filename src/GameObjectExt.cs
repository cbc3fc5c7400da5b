// The game's extension classes live in Cerulean.ExtensionMethods, which SystemGamePreparationController
// names; every other file calls them without a using, so the namespace is imported for all of src.
global using Cerulean.ExtensionMethods;

using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class GameObjectExt
    {
        /// <summary>
        /// The T on the first GameObject with the given tag in root's hierarchy (root included,
        /// inactive objects too), or null.
        /// </summary>
        public static T FindComponentWithTag<T>(string tag, Transform root) where T : Component
        {
            if (root == null)
            {
                return null;
            }
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
            {
                if (child.gameObject.tag == tag)
                {
                    T component = child.GetComponent<T>();
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Activates the object and turns its renderers (its own and its children's) back on, so it
        /// shows even where a renderer was switched off directly.
        /// </summary>
        public static void Show(this GameObject gameObject)
        {
            gameObject.SetActive(true);
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = true;
            }
        }

        // Deactivates the object, hiding it with its children.
        public static void Hide(this GameObject gameObject)
        {
            gameObject.SetActive(false);
        }
    }
}
