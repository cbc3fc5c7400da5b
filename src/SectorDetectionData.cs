/*
 * Holds a circular-sector detector's settings and tests whether a transform lies inside it. The
 * sector points along viewAngle in degrees, spans detectionAngle and reaches detectionRange.
 * IsInSector checks distance and passes the bearing to IsAngleInRange. The two SetView methods
 * keep viewAngle and the cone sprite's Z rotation in step.
 */
using UnityEngine;

public class SectorDetectionData : MonoBehaviour
{
   
    #region Unity Editor Fields
    [SerializeField]
    protected float detectionRange;
    [SerializeField]
    protected float detectionAngle;
    [SerializeField]
    protected float leashRange;
    [SerializeField]
    protected float checkInterval;
    [SerializeField]
    protected tk2dSprite coneViewSprite;
    #endregion
    
    #region Protected Members
    protected float viewAngle;
    #endregion

    public float DetectionRange 
    {
        get { return detectionRange; }
    }

    public float DetectionAngle 
    {
        get { return detectionAngle; }
    }
     
    public float ViewAngle 
    {
        get { return viewAngle; } 
        // Writing here moves only the tested heading; the cone sprite turns only through the
        // SetView methods.
        set {  viewAngle = value; }  
    }

    public float LeashRange
    {
        get { return leashRange; }
    }

    public float CheckInterval
    {
        get { return checkInterval;}
    }

    public tk2dSprite ConeViewSprite 
    {
        get { return coneViewSprite; }
    }   

    public bool IsAngleInRange(float angleInDegree)
    {
        float halfRange = detectionAngle / 2f;
        // Measures the bearing from the sector's start edge, then wraps it into 0..360, because C#
        // % keeps the sign of a negative operand. Example: with viewAngle 90 and detectionAngle
        // 60, the sector starts at 60. An angle of 100 gives 40 and is inside; an angle of 30
        // gives -30, wraps to 330 and is outside.
        float reducedBearing = angleInDegree - (viewAngle - halfRange);
        float bearing = ((reducedBearing % 360.0f) + 360.0f) % 360.0f;
        return (bearing < detectionAngle);
    }

    public bool IsInSector(Vector2 center, Transform testTransform)
    {
        Vector2 relative = (Vector2)testTransform.position - center;
        float distance = relative.magnitude;
        // Mathf.Rad2Deg converts radians to degrees, so the angle matches the units of viewAngle.
        float angle = Mathf.Rad2Deg * Mathf.Atan2(relative.y, relative.x);
        return distance < detectionRange && IsAngleInRange(angle);
    }

    public void SetViewWithAngle(float angle)
    {
        viewAngle = angle;
        coneViewSprite.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public void SetViewFromDirection(Vector2 direction)
    {
        // A near-zero direction, with a length of about 0.32 or less, keeps the previous heading
        // instead of taking the angle of a meaningless vector.
        if (direction.sqrMagnitude > 0.1f)
        {
            viewAngle = Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x);
            coneViewSprite.transform.rotation = Quaternion.AngleAxis(viewAngle, Vector3.forward);
        }
    }
}
