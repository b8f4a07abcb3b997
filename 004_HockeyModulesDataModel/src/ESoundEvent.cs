/*
 * SoundFXManager.Sounds holds one audio source per value, indexed by this order, so both must
 * change together.
 */
namespace HockeyModules.DataModel
{
    public enum ESoundEvent
    {
        Boards,
        Check,
        CheckImpact,
        Faceoff,
        Fall,
        Goal,
        Pass,
        PuckBounceHeadboard,
        PuckHitsPost,
        ReceivePuck,
        Shot,
        Skate,
        matchStop
    }
}
