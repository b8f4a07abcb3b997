namespace Client.Frontend
{
    /// <summary>
    /// The front end's first screen (EMenu.MainMenu): its buttons open the other screens. The games
    /// started from here are quick matches; LeagueScreen marks its own as league games.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        public override void OnTransitionIn()
        {
            ServerSettings.IsLeagueGame = false;
            base.OnTransitionIn();
        }
    }
}
