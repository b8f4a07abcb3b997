/*
 * Pairs a player id with the emote type that player used.
 */
using HockeyModules.DataModel;

namespace HockeyModules.ClientApi.CacheObjects
{
    public class Emote
    {
        public int PlayerId;
        public EEmote EmoteType;
    }
}
