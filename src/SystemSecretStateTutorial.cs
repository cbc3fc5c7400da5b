/*
 * Shows this object's TutorialData through the scene's tutorial manager when the SecretPassageData
 * on the same object raises OnOpened, then activates the objects in enableOnOpen and deactivates
 * those in disableOnOpen.
 */
using UnityEngine;

/// <summary>
/// Prompts the secret tutorial in the game scene.
/// It must be attached a gameobject with a secret passage data.
/// </summary>
public class SystemSecretStateTutorial : BaseSystem
{
	public GameObject[] enableOnOpen;
	
	public GameObject[] disableOnOpen;
	
	protected SecretPassageData secret;
	
    protected override void Awake ()
	{
        base.Awake();

        secret = GetComponent<SecretPassageData>();
    }

    protected override void RegisterDataEvents()
	{
        base.RegisterDataEvents();

        // Without SecretPassageData on this object nothing subscribes, so opening has no effect.
        if (this.secret == null)
			{
            return;
			}
        
        this.secret.OnOpened += OnSecretOpened;
    }

    protected override void UnregisterDataEvents()
	{

        if (this.secret != null)
			{
            this.secret.OnOpened -= OnSecretOpened;
			}

        base.UnregisterDataEvents();
    }
    
    void OnSecretOpened(SecretPassageData passage)
		{
		GameScene.Instance.FindTutorialManager().ShowTutorial((TutorialData)gameObject.GetComponent(typeof(TutorialData)));
        foreach(GameObject obj in enableOnOpen){
			obj.SetActive(true);
		}
		foreach(GameObject obj in disableOnOpen){
			obj.SetActive(false);
		}
    }
}
