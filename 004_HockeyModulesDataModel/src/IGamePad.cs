namespace HockeyModules.DataModel
{
    public delegate void OnInputReceivedHandler();

    /// <summary>
    /// A pad, local or sent over the network: sticks, and buttons by press, hold and release.
    /// </summary>
    public interface IGamePad
    {
        event OnInputReceivedHandler OnInputReceived;

        Vector GetLeftStick();
        Vector GetRightStick();

        bool IsButtonDown(EGamePadButton button);
        bool IsButtonPressed(EGamePadButton button);
        bool IsButtonReleased(EGamePadButton button);
    }
}
