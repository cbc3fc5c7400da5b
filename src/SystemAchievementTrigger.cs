/*
 * Reports one unit of AchievementHelper.TutorialSecret progress when a body carrying
 * SystemAdventurerAI enters this trigger.
 */
using UnityEngine;
using Game.Progress;

public class SystemAchievementTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
		if(other.attachedRigidbody != null && other.attachedRigidbody.HasComponent<SystemAdventurerAI>())
		{
			AchievementHelper.ReportProgress(AchievementHelper.TutorialSecret, 1);	
		}
	}
}
