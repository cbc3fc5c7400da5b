using System;
using UnityEngine;

/// <summary>
/// A placed bomb: its fuse, explosion damage (a share of each target's max health) and visuals.
/// SystemBombActive burns the fuse and explodes it.
/// </summary>
public class BombActiveData : BaseComponent
{
    public float fuseDuration = 1f;
    public float fuseProgress;
    public bool fuseIsActive;
    public bool isExploding;
    public float explosionDamage = 0.5f;
    public Renderer animationRenderer;
    public SmoothMoves.BoneAnimation boneAnimation;
    public ParticleSystem explosionEffect;

    public event Action<BombActiveData> OnBombActivated;

    /// <summary>
    /// Lights the fuse from the start.
    /// </summary>
    public void ActivateBomb()
    {
        fuseProgress = 0f;
        fuseIsActive = true;
        if (OnBombActivated != null)
        {
            OnBombActivated(this);
        }
    }
}
