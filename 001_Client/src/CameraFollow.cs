using UnityEngine;

/// <summary>
/// Keeps this object, the camera, over its target: the puck, or the scorer after a goal.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Transform Target;

    void LateUpdate()
    {
        if (Target != null)
            transform.position = new Vector3(Target.position.x, Target.position.y, transform.position.z);
    }
}
