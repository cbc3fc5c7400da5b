/*
 * An empty marker component with no fields or behavior of its own.
 */
using UnityEngine;

public class TargetData : MonoBehaviour
{
}
