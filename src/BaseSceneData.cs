using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tracks the loading state and activation of one additively loaded scene. The scene's BaseScene
/// reports in through OnSceneStarted.
/// </summary>
public abstract class BaseSceneData
{
    protected MainEngine engine;
    protected BaseScene scene;
    protected LoadingState loadingState;
    protected bool isSceneActive;

    // these flags should only be true for the very first time a scene is opened
    protected bool skipInitSceneOnFirstLoad;
    protected bool useSynchronizedLoading;

    public BaseSceneData(MainEngine engine)
    {
        this.engine = engine;
        scene = null;
        loadingState = LoadingState.Unloaded;
        isSceneActive = false;
        skipInitSceneOnFirstLoad = false;
        useSynchronizedLoading = false;
    }

    // scene name should be provided by each scene
    public abstract string SceneName { get; }

    public LoadingState LoadingState { get { return loadingState; } }

    public bool IsActive { get { return isSceneActive; } }
    public BaseScene Scene { get { return scene; } }

    // local functions
    internal BaseSceneData OnSceneStarted(BaseScene scene)
    {
        this.scene = scene;

        // Only a scene starting from Unloaded runs setup here. If it started through Load, it is
        // already Loading or Loaded and only the reference is updated.
        if (loadingState == LoadingState.Unloaded)
        {
            loadingState = LoadingState.Loading;

            // Either flag loads the scene immediately. The state is set to Loaded before
            // SetSceneActive so the activation callbacks fire.
            if (skipInitSceneOnFirstLoad || useSynchronizedLoading)
            {
                OnWillLoadAsFirstScene();
                loadingState = LoadingState.Loaded;
                scene.LocalGameObject.SetActive(true);
                SetSceneActive(true);
            }
            else
            {
                // Otherwise a loading screen is shown and initialisation waits for MainEngine.
                MainEngine.LoadingScene.StartLoading(this, false, false, false);

                // optionally load the init routine when the first scene is loaded and after MainEngine is fully initialized
                MainEngine.EngineComponent.StartCoroutine(FirstSceneLoadingCoroutine());
            }
        }

        MainEngine.OnSceneStarted(this);

        return this;
    }

    protected virtual void OnWillLoadAsFirstScene() { }
    protected virtual void OnWillLoadScene() { }

    public void Load()
    {
        // only load the level if it hasn't been loaded yet
        if (loadingState == LoadingState.Unloaded)
        {
            // The synchronous path marks the scene Loaded straight away and never runs
            // SceneInitializationCoroutine, so InitScene is not started from here.
            if (useSynchronizedLoading)
            {
                OnWillLoadScene();
                Application.LoadLevelAdditive(SceneName);
                loadingState = LoadingState.Loaded;
            }
            else {
                // Setting Loading first means another Load in the meantime is ignored, and Unload
                // refuses until loading finishes.
                loadingState = LoadingState.Loading;
                MainEngine.EngineComponent.StartCoroutine(SceneLoadingCoroutine());
            }
        }
    }

    public void Unload()
    {
        switch (loadingState)
        {
            case LoadingState.Loading:
                Debug.LogError("Does not support unloading a scene that's currently being loaded");
            break;

            case LoadingState.Loaded:
                // The scene is deactivated before it is destroyed so OnSceneDeactivated can still
                // reach it.
                SetSceneActive(false);

                if (scene != null)
                {
                    UnityEngine.Object.Destroy(scene.gameObject);
                    scene = null;
                }

                // Back to Unloaded, so Load can bring the scene in again.
                loadingState = LoadingState.Unloaded;
            break;

            case LoadingState.Unloaded:
            default:
                // do nothing
            break;
        }
    }

    private IEnumerator FirstSceneLoadingCoroutine()
    {
        // wait a frame for main engine init logic to finish running
        yield return null;

        // wait till main engine is fully initialized
        while (!MainEngine.IsInitialized)
        {
            yield return null;
        }

        OnWillLoadAsFirstScene();

        yield return MainEngine.EngineComponent.StartCoroutine(SceneInitializationCoroutine());
    }

    private IEnumerator SceneLoadingCoroutine()
    {
        // wait for scene to fully unload before loading a new scene
        yield return null;

        OnWillLoadScene();

        AsyncOperation loadingOperation = Application.LoadLevelAdditiveAsync(SceneName);

        // A null operation is treated as finished.
        while (loadingOperation != null && !loadingOperation.isDone)
        {
            yield return null;
        }

        yield return MainEngine.EngineComponent.StartCoroutine(SceneInitializationCoroutine());
    }

    /// <summary>
    /// Uses scene, which OnSceneStarted must have set by the time the level finishes loading.
    /// </summary>
    private IEnumerator SceneInitializationCoroutine()
    {
        // wait one frame after loaded (to allow for any resource loading logic)
        yield return null;

        // delay activating scene till next frame start
        MainEngine.EngineComponent.AddFrameStartCallbacks(EnableGameObjects);

        // wait one frame while the callback sets the active flag to true right at the start of the next frame
        yield return null;

        // disable any scene gameobjects while executing the initialization method
        scene.LocalGameObject.SetActive(false);

        // wait one frame for any pending scene operations to finish
        yield return null;

        // execute initialization method and wait for it to finish
        Coroutine initRoutine = MainEngine.EngineComponent.StartCoroutine(scene.InitScene());

        yield return initRoutine;

        yield return null;  // wait one more frame after initScene coroutine

        // show scene once it's done initializing
        MainEngine.EngineComponent.AddFrameStartCallbacks(EnableGameObjects);

        // wait one frame while the callback sets the active flag to true right at the start of the next frame
        yield return null;

        // The objects are left inactive here. They stay hidden until SetSceneActive(true) runs
        // OnSceneActivated.
        scene.LocalGameObject.SetActive(false);

        // wait one frame for any pending scene operations to finish
        yield return null;

        // From here on, SetSceneActive fires callbacks. A SetSceneActive(true) made during loading
        // only records the flag, so the scene is activated here.
        loadingState = LoadingState.Loaded;
        if (isSceneActive)
        {
            OnSceneActivated();
        }
    }

    protected void EnableGameObjects()
    {
        scene.LocalGameObject.SetActive(true);
    }

    public void SetSceneActive(bool isActive)
    {
        // Repeated calls with the current value are ignored.
        if (isSceneActive != isActive)
        {
            isSceneActive = isActive;

            // should only be triggered once loaded
            if (loadingState == LoadingState.Loaded)
            {
                if (isSceneActive)
                {
                    OnSceneActivated();
                }
                else
                {
                    OnSceneDeactivated();
                }
            }
        }
    }

    /// <summary>
    /// Overrides should call the base so the objects are enabled and the message is broadcast.
    /// </summary>
    public virtual void OnSceneActivated()
    {
        scene.LocalGameObject.SetActive(true);
        MainEngine.OnSceneActivated(this);
        scene.BroadcastMessage("OnSceneActivated", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void OnSceneDeactivated()
    {
        // The message goes out before deactivation so receivers are still active when it arrives.
        scene.BroadcastMessage("OnSceneDeactivated", SendMessageOptions.DontRequireReceiver);
        scene.LocalGameObject.SetActive(false);
    }
}
