/*
 * Base class for scene root components. It gives each scene cameras, floating text and an input
 * manager, each found or created on first use, plus a modal state built on that input manager and
 * a store opener that logs analytics. Modal scenes are loaded additively by LoadModal, which
 * records this scene as the pending parent. InitLastLoadedModal then reparents the loaded modal
 * under this scene and clears both shared MainEngine slots. While the scene data reports Loading,
 * Update and FixedUpdate keep the scene object inactive.
 */
using UnityEngine;

public abstract class BaseScene : BaseComponent
{
    /// <summary>
    /// Tags searched for under this scene's transform by the camera and floating text lookups.
    /// </summary>
    private const string UICameraTag = "UI Camera";
    private const string GameCameraTag = "Game Camera";
    private const string FloatingTextTag = "Floating Text";
    
    protected BaseSceneData sceneData;
    protected SceneModalState sceneModalState;
    protected ModalData storeModal;

    protected Camera UICamera;
    protected Camera gameCamera;
    protected tk2dCamera tkCamera;
    private GlobalFloatingText floatingText;
    private GlobalInputManager inputManager;

    // function to init the scene once it's finished loading and initialized
    public abstract System.Collections.IEnumerator InitScene();

    public ModalData StoreModal { get { return storeModal; } }

    public void OpenStoreModal(StoreTabs tabToOpen = StoreTabs.Specials, string pointOfEntry = "")
    {
        // The point of entry is stored as a variable and also sent as an event parameter before
        // the modal opens on the tab named by the enum value.
        GlobalFlurryManager.SetVar("StorePointOfEntry", pointOfEntry);
        GlobalFlurryManager.logEventWithParameters(AnalyticsEvents.StoreEntryPoint, false, new string[] { "Point of Entry", pointOfEntry });
        storeModal.OpenModal(tabToOpen.ToString());
    }

    public SceneModalState SceneModalState {
        get {
            if (sceneModalState == null) {
                // Built on first access; reading InputManager here adds a GlobalInputManager if
                // none is cached yet.
                sceneModalState = new SceneModalState(tk2dUIManager.Instance, InputManager);
            }
            return sceneModalState;
        }
    }


	// Use this for initialization
    protected virtual void Awake()
    {
        storeModal = null;

        MainEngine.Instance.Touch();
    }

    protected virtual void Start()
    {

    }

    // sets next modal parent to itself, to use once the LoadedModal method is called from a modal scene
    public AsyncOperation LoadModal(ModalId modalId) {
        // Only one pending parent is held: a second call before InitLastLoadedModal logs an error,
        // keeps the first parent, and still starts the load.
        if (MainEngine.NextModalParent == null) {
            MainEngine.NextModalParent = this;
        } else {
            Debug.LogError("Not supported yet");
        }

        string sceneName = ModalLoader.GetSceneNameFor(modalId);
        return Application.LoadLevelAdditiveAsync(sceneName);
    }

    // gets the last loaded modal, returns it, and resets last loaded modal and next modal parent
    public ModalData InitLastLoadedModal()
    {
        ModalLoader modalLoader = MainEngine.LastLoadedModal;

        if (modalLoader != null) {
            // Parenting under this scene's transform makes the modal move with the scene and be
            // destroyed along with the scene's object.
            modalLoader.LocalTransform.parent = LocalTransform;
        } else {
            Debug.Log("Unexpected error loading modal");
        }

        // Both slots are cleared even when no modal was found, so the next LoadModal can set a
        // parent again.
        MainEngine.LastLoadedModal = null;
        MainEngine.NextModalParent = null;

        return modalLoader != null ? modalLoader.Modal : null;
    }

    public virtual void FixedUpdate()
    {
        // Runs on every physics step as well as every frame, so the scene object is switched off
        // whenever it becomes active while its data still reports Loading.
        if (sceneData.LoadingState == LoadingState.Loading)
        {
            LocalGameObject.SetActive(false);
        }
    }

    public virtual void Update()
    {
        if (sceneData.LoadingState == LoadingState.Loading)
        {
            LocalGameObject.SetActive(false);
        }
    }

    public Camera FindUICamera()
    {
        // Cached after the first search; a null or destroyed camera compares equal to null and
        // triggers a new search.
        if (UICamera == null)
        {
            UICamera = GameObjectExt.FindComponentWithTag<Camera>(UICameraTag, LocalTransform);
        }

        return UICamera;
    }

    public tk2dCamera FindTkCameraUI()
    {
        if (tkCamera == null)
        {
            // Same tag as FindUICamera but a different component type, cached in its own field.
            tkCamera = GameObjectExt.FindComponentWithTag<tk2dCamera>(UICameraTag, LocalTransform);
        }

        return tkCamera;
    }

    public Camera FindGameCamera() {
        if (gameCamera == null) {
            gameCamera = GameObjectExt.FindComponentWithTag<Camera>(GameCameraTag, LocalTransform);
        }
        
        return gameCamera;
    }

    public GlobalFloatingText FloatingText {
        get {
            if (floatingText == null) {
                floatingText = GameObjectExt.FindComponentWithTag<GlobalFloatingText>(FloatingTextTag, transform);
            }

            return floatingText;
        }
    }

    public void RequireInputManager()
    {
        if (inputManager == null)
        {
            // Adds the component only when none is cached, so repeated calls reuse the same
            // instance.
            inputManager = gameObject.AddComponent<GlobalInputManager>();
        }
    }

    public GlobalInputManager InputManager {
        get {
            if (inputManager == null)
            {
                inputManager = gameObject.AddComponent<GlobalInputManager>();
            }

            return inputManager;
        }
    }
}
