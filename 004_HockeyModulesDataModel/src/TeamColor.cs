/*
 * Stores a colour as three float channels and converts it to and from JSON with Newtonsoft.Json.
 * Deserialization goes through the only constructor, matching its red, green and blue parameters
 * to the JSON keys by name.
 */
using Newtonsoft.Json;

namespace HockeyModules.DataModel
{
    public class TeamColor
    {
        public TeamColor(float red, float green, float blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public float Red { get; set; }
        public float Green { get; set; }
        public float Blue { get; set; }

        public static string Serialize(TeamColor color)
        {
            return JsonConvert.SerializeObject(color);
        }

        public static TeamColor Deserialize(string color)
        {
            return JsonConvert.DeserializeObject<TeamColor>(color);
        }

    }
}
