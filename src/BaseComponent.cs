using UnityEngine;

/// <summary>
/// Base of the game's components. It caches its GameObject and Transform and finds the scene root
/// (the BaseScene) it belongs to. It declares no Unity message (Awake, Start, OnDestroy, Reset), so
/// subclasses declare their own; the caches therefore fill on first use, even from a subclass's
/// Awake.
/// </summary>
public class BaseComponent : MonoBehaviour
{
    private GameObject localGameObject;
    private Transform localTransform;
    private BaseScene localScene;

    public GameObject LocalGameObject
    {
        get
        {
            if (localGameObject == null)
            {
                localGameObject = gameObject;
            }
            return localGameObject;
        }
    }

    public Transform LocalTransform
    {
        get
        {
            if (localTransform == null)
            {
                localTransform = transform;
            }
            return localTransform;
        }
    }

    /// <summary>
    /// The BaseScene at the root of this component's hierarchy. A modal still at the root of its
    /// own scene maps to the scene that loads it (MainEngine.FindParentScene). Null when the
    /// hierarchy holds no scene, e.g. in the editor.
    /// </summary>
    public BaseScene LocalScene
    {
        get
        {
            if (localScene == null)
            {
                localScene = MainEngine.FindParentScene(LocalTransform);
            }
            return localScene;
        }
    }
}
