/*
 * Holds tutorial flags, an expedition counter and the best level index reached, and converts them
 * to and from a SimpleJSON object. PlayerProgress builds one in Init, passing the old instance so
 * a reset can keep the tutorial-rewards flag, then fills it in Load and writes it in Save.
 */
using System;
using SimpleJSON;

/// <summary>
/// Records tutorial completion states and other completion miscellaneous that don't fit elsewhere.
/// </summary>
[Serializable]
public class CompletionState
{
    public int expeditionCounter;
    public bool isTutorialCompleted;
    public bool isLevelPrepTutoItemCompleted;
    public bool isLevelPrepTutoHealCompleted;
    public bool isTeamSetupTutoCompleted;
    public bool didUnlockGear;
	public int  bestLevelIndex;
	public bool hasReceivedTutorialRewardsBefore;

    /// <summary>
    /// previousState is null on a first build; when it is given, only
    /// hasReceivedTutorialRewardsBefore is copied and every other field starts fresh.
    /// </summary>
    public CompletionState(CompletionState previousState)
    {
        isTutorialCompleted = false;
        isLevelPrepTutoItemCompleted = false;
        isTeamSetupTutoCompleted = false;
        didUnlockGear = false;
        expeditionCounter = 0;
        bestLevelIndex = -1;//-1 means never been played that level

		if (previousState != null)
		{
			// keep tutorial rewards flag in case of tutorial reset.
			hasReceivedTutorialRewardsBefore = previousState.hasReceivedTutorialRewardsBefore;
		}
		else
		{
			hasReceivedTutorialRewardsBefore = false;
		}
    }

    public string ReadableExpeditionCount
    {
        // The count as plain decimal text, used for the end-of-expedition stats in PlayerProgress.
        get { return expeditionCounter.ToString(); }
    }

    public void FromJSON(JSONNode node)
    {
        expeditionCounter = node["expeditionCounter"].AsInt;
        isTutorialCompleted = node["isTutorialCompleted"].AsBool;
        // The stored key is isLevelPrepTutoCompleted, not the field name; ToJSON writes the same
        // key, so the two must change together.
        isLevelPrepTutoItemCompleted = node["isLevelPrepTutoCompleted"].AsBool;
        isLevelPrepTutoHealCompleted = node["isLevelPrepTutoHealCompleted"].AsBool;
        isTeamSetupTutoCompleted = node["isTeamSetupTutoCompleted"].AsBool;
        didUnlockGear = node["didUnlockGear"].AsBool;
        // Unlike the other fields, bestLevelIndex is overwritten only when its key is present, so
        // a save without it keeps the -1 set by the constructor.
        if (node["bestLevelIndex"] != null)
        {
            bestLevelIndex = node["bestLevelIndex"].AsInt;
        }
		hasReceivedTutorialRewardsBefore = node["hasReceivedTutorialRewardsBefore"].AsBool;
    }
   
    public JSONNode ToJSON() 
    {
        JSONNode node = new JSONClass();
        node["expeditionCounter"] = new JSONData(expeditionCounter);
        node["isTutorialCompleted"] = new JSONData(isTutorialCompleted);
        node["isLevelPrepTutoCompleted"] = new JSONData(isLevelPrepTutoItemCompleted);
        node["isLevelPrepTutoHealCompleted"] = new JSONData(isLevelPrepTutoHealCompleted);
        node["isTeamSetupTutoCompleted"] = new JSONData(isTeamSetupTutoCompleted);
        node["didUnlockGear"] = new JSONData(didUnlockGear);
        node["bestLevelIndex"] = new JSONData(bestLevelIndex);
		node["hasReceivedTutorialRewardsBefore"] = new JSONData(hasReceivedTutorialRewardsBefore);
        return node;
    }

  
}
