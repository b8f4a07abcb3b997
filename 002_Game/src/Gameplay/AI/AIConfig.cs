/*
 * Loads AI tuning from the "ai_config" JSON text asset in Resources into the static Instance. Load
 * must run before Instance is read, and if no asset matches, Resources.Load returns null and
 * reading its text throws.
 */
using System.Collections.Generic;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Gameplay.AI
{
    public class AIConfig
    {
        [JsonProperty("LeashDistance")] public readonly float LEASH_DISTANCE;
        [JsonProperty("WanderDistance")] public readonly float WANDER_DISTANCE;
        [JsonProperty("WanderPointTolerance")] public readonly float WANDER_POINT_TOLERANCE;
        /// <summary>
        /// A 2D point for each pair of AI state and role.
        /// </summary>
        public Dictionary<EAIState, Dictionary<ERole, Vector2>> Positions;

        public static AIConfig Instance;

        public static void Load()
        {
            TextAsset aiConfig = Resources.Load<TextAsset>("ai_config");
            Instance = JsonConvert.DeserializeObject<AIConfig>(aiConfig.text);
        }
    }
}
