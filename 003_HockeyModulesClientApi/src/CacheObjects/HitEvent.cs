/*
 * Immutable record of one hit: which hockey player hit which, and the result. The constructor only
 * copies its three arguments into readonly fields.
 */
using HockeyModules.DataModel;

namespace HockeyModules.ClientApi.CacheObjects
{
    public class HitEvent
    {
        public readonly HockeyPlayer Hitter;
        public readonly HockeyPlayer Victim;
        public readonly EHitResult Result;

        public HitEvent(HockeyPlayer hitter, HockeyPlayer victim, EHitResult result)
        {
            this.Hitter = hitter;
            this.Victim = victim;
            this.Result = result;
        }
    }
}
