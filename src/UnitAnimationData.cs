using UnityEngine;
using SmoothMoves;

/// <summary>
/// A unit's SmoothMoves bone animation, the names of its clips and the way it faces.
/// </summary>
public class UnitAnimationData : MonoBehaviour
{
    /// <summary>The unit's bone animation; found among its children when unset.</summary>
    public BoneAnimation boneAnimation;
    public string idleAnimationName = "Idle";
    public string walkAnimationName = "Walk";
    public string attackAnimationName = "Attack";
    public string hitAnimationName = "Hit";
    public string deathAnimationName = "Death";

    public BoneAnimation UnitBoneAnimation
    {
        get
        {
            if (boneAnimation == null)
            {
                boneAnimation = GetComponentInChildren<BoneAnimation>();
            }
            return boneAnimation;
        }
    }

    public Transform BoneAnimationTransform { get { return UnitBoneAnimation.transform; } }

    public string IdleAnimationName { get { return idleAnimationName; } }
    public string WalkAnimationName { get { return walkAnimationName; } }
    public string AttackAnimationName { get { return attackAnimationName; } }
    public string HitAnimationName { get { return hitAnimationName; } }
    public string DeathAnimationName { get { return deathAnimationName; } }

    /// <summary>The looping clip last started by the AI (idle or walk); empty when none.</summary>
    public string ActiveAnimationName { get; set; }

    public void SetFacingToTarget(Vector2 targetPos)
    {
        Face(targetPos.x - transform.position.x);
    }

    public void SetFacingFromMovement(Vector2 velocity)
    {
        Face(velocity.x);
    }

    /// <summary>
    /// Clips are drawn facing right; a negative x scale mirrors them to face left. A move or target
    /// (almost) straight up or down keeps the current facing.
    /// </summary>
    protected void Face(float deltaX)
    {
        if (Mathf.Abs(deltaX) < 1f)
        {
            return;
        }
        Transform animationTransform = BoneAnimationTransform;
        Vector3 scale = animationTransform.localScale;
        scale.x = deltaX > 0f ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
        animationTransform.localScale = scale;
    }

    /// <summary>
    /// Dresses the hero in its gear: in each slot the custom look wins over the active item.
    /// </summary>
    public void InitFromCharacterSave(CharacterSaveState charState)
    {
        for (int i = 0; i < charState.activeEquipment.Length; ++i)
        {
            EquipmentData equipment = charState.customEquipment[i] != null ? charState.customEquipment[i] : charState.activeEquipment[i];
            if (equipment != null)
            {
                equipment.ApplyTextureOnCharacter(UnitBoneAnimation);
            }
        }
    }
}
