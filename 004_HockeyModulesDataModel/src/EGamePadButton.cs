namespace HockeyModules.DataModel
{
    /// <summary>
    /// The eleven buttons that IGamePad's down, pressed and released checks take.
    /// </summary>
    public enum EGamePadButton
    {
        A,
        B,
        X,
        Y,
        Start,
        Select,
        LeftTrigger,
        DUp,
        DDown,
        DLeft,
        DRight
    }
}
