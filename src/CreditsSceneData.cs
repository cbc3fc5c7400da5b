/*
 * Scene data for the credits screen: it names the scene to load and casts the engine's scene to
 * CreditsScene.
 */
using UnityEngine;

public class CreditsSceneData : BaseSceneData
{
	public CreditsSceneData( MainEngine engine ) : base( engine )
	{
	}

	public static string LoadSceneName = "Credits";

	public CreditsScene CreditsScene { get { return (CreditsScene)scene; } }
	public override string SceneName { get { return LoadSceneName; } }
}
