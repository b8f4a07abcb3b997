/*
 * Converts between the data model's Vector and Unity's Vector2 and Vector3, casting components to
 * float on the way in.
 */
using HockeyModules.DataModel;
using UnityEngine;

public static class UnityPhysicsExtensions
{
    public static Vector2 ToUnityVector(this Vector vector)
    {
        // The z component is dropped.
        return new Vector2((float)vector.x, (float)vector.y);
    }

    public static Vector3 ToUnityVector3(this Vector vector)
    {
        return new Vector3((float)vector.x, (float)vector.y, (float)vector.z);
    }

    public static Vector FromUnityVector(this Vector2 vector)
    {
        // A 2D vector becomes a model vector with z set to 0.
        return new Vector(vector.x, vector.y, 0);
    }

    public static Vector FromUnityVector(this Vector3 vector)
    {
        return new Vector(vector.x, vector.y, vector.z);
    }
}
