/*
 * Converts between the game's Vector, which has double components, and Unity's float vectors, and
 * between TeamColor and Unity Color. Casting to float can lose precision. Converting to Vector2
 * drops z, and converting back from a Vector2 sets z to 0.
 */
using HockeyModules.DataModel;
using UnityEngine;

namespace Game
{
    public static class UnityExtensions
    {
        public static Vector2 ToUnityVector(this Vector vector)
        {
            return new Vector2((float)vector.x, (float)vector.y);
        }

        public static Vector3 ToUnityVector3(this Vector vector)
        {
            return new Vector3((float)vector.x, (float)vector.y, (float)vector.z);
        }
        
        public static Vector FromUnityVector(this Vector2 vector)
        {
            return new Vector(vector.x, vector.y, 0f);
        }

        public static Vector FromUnityVector(this Vector3 vector)
        {
            return new Vector(vector.x, vector.y, vector.z);
        }

        public static Color ToUnityColor(this TeamColor color)
        {
            return new Color(color.Red, color.Green, color.Blue);
        }

        public static TeamColor FromUnityColor(this Color color)
        {
            return new TeamColor(color.r, color.g, color.b);
        }
    }
}
