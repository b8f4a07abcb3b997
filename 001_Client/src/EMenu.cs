/// <summary>
/// Screens of a menu by their index in MenuScreenManager.Screens; None is no screen.
/// </summary>
public enum EMenu
{
    None = -1,
    MainMenu = 0
}
