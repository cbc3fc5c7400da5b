/*
 * Scene data for the team setup scene, naming it teamsetup and exposing its scene object cast to
 * TeamSetupScene.
 */
using UnityEngine;

public class TeamSetupSceneData : BaseSceneData
{
	public static readonly string		LoadSceneName = "teamsetup";

	public TeamSetupSceneData(MainEngine engine) : base(engine)
	{
	}

	public TeamSetupScene TeamSetupScene
	{
		get { return (TeamSetupScene)scene; }
	}

	public override string SceneName
	{
		get
		{
			return LoadSceneName;
		}
	}
}
