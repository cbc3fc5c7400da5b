using System;
using UnityEngine;

/// <summary>
/// Inspector hint: draws a Vector2 field on one line (MovementData's collision box). It changes
/// nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CompactAttribute : PropertyAttribute
{
}
