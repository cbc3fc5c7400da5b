using UnityEngine;

/// <summary>
/// Requires LevelInfoData on the same object; adds nothing beyond BaseSystem.
/// </summary>
[RequireComponent(typeof(LevelInfoData))]
public class SystemLevelInfo : BaseSystem
{
    // Called to initialize the component.
    protected override void Start()
    {
        base.Start();
    }

    private void Update()
    {
    }
}
