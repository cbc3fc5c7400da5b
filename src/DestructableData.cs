using System;
using UnityEngine;

/// <summary>
/// A crate that SystemDestructable breaks after hitsRequired hits: its hit effect and its broken
/// sprite and depth. It breaks once.
/// </summary>
public class DestructableData : MonoBehaviour
{
    public int hitsRequired = 3;
    public int hitsTaken;
    public ParticleSystem damageEffect;
    public string destroyedStateSpriteName;
    public float destroyedDepth;

    protected bool isBroken;

    public event Action<DestructableData> OnBreak;

    public void Break()
    {
        if (isBroken)
        {
            return;
        }
        isBroken = true;
        if (OnBreak != null)
        {
            OnBreak(this);
        }
    }
}
