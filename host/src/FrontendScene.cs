using Client.Frontend;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneObjects;

namespace Host
{
    /// <summary>
    /// The "Frontend" scene: FrontEndManager, the EventSystem, and the menu (MenuScreenManager) whose
    /// screens, its children, are at these indices. The main menu's buttons open the others; each
    /// screen's controls call its handlers.
    /// </summary>
    public static class FrontendScene
    {
        public const int MainMenu = 0, CreateServer = 1, CreateLeagueGame = 2, CreateLeague = 3, CreateTeam = 4,
            ManageTeams = 5, Settings = 6, League = 7;

        public static void Build()
        {
            EventSystem();
            new GameObject("FrontEndManager").AddComponent<FrontEndManager>().TitleSheen = new GameObject("TitleSheen").AddComponent<Animator>();

            var menu = new GameObject("Menu").AddComponent<MenuScreenManager>();
            var sounds = menu.gameObject.AddComponent<MenuFXManager>();
            sounds.Select = menu.gameObject.AddComponent<AudioSource>();
            sounds.Cancel = menu.gameObject.AddComponent<AudioSource>();
            // Shown with the team being edited; ManageTeamsScreen colours it.
            var banner = Add<ColorSwapDemo>(menu, "TeamBanner", false);
            menu.Screens = new[]
            {
                Main(menu), CreateServerScreen(menu), CreateLeagueGameScreen(menu), CreateLeagueScreen(menu),
                CreateTeamScreen(menu, banner), ManageTeamsScreen(menu, banner), SceneObjects.Settings(menu), LeagueScreen(menu)
            };
        }

        private static MenuScreen Main(MenuScreenManager menu)
        {
            var main = Add<MainMenuScreen>(menu, "MainMenu", false);
            main.FirstSelected = Button(main, "QuickMatch", () => menu.Transition(CreateServer)).gameObject;
            Button(main, "League", () => menu.Transition(League));
            Button(main, "NewLeague", () => menu.Transition(CreateLeague));
            Button(main, "Teams", () => menu.Transition(ManageTeams));
            Button(main, "Settings", () => menu.Transition(Settings));
            return main;
        }

        private static MenuScreen CreateServerScreen(MenuScreenManager menu)
        {
            var screen = Add<CreateServerScreen>(menu, "CreateServer", false);
            screen.HomeIcon = Add<ColorSwapDemo>(screen, "HomeIcon");
            screen.AwayIcon = Add<ColorSwapDemo>(screen, "AwayIcon");
            screen.HomeSelect = Cycle(screen, "HomeSelect", screen.OnSetHomeTeam);
            screen.AwaySelect = Cycle(screen, "AwaySelect", screen.OnSetAwayTeam);
            screen.AIToggle = Cycle(screen, "AI", screen.OnSetAIEnabled, "Enabled", "Disabled");
            screen.GameVisibility = Cycle(screen, "Visibility", screen.OnSetServerPublic, "Public", "Friends Only", "Private");
            screen.Graphics = Graphics(screen);
            screen.GameName = Field(screen, "GameName", screen.OnSetServerName);
            screen.HomeTeamName = Add<Text>(screen, "HomeTeamName");
            screen.AwayTeamName = Add<Text>(screen, "AwayTeamName");
            screen.FirstSelected = screen.HomeSelect.gameObject;
            return screen;
        }

        private static MenuScreen CreateLeagueGameScreen(MenuScreenManager menu)
        {
            var screen = Add<CreateLeagueGameScreen>(menu, "CreateLeagueGame", false);
            screen.HomeIcon = Add<ColorSwapDemo>(screen, "HomeIcon");
            screen.AwayIcon = Add<ColorSwapDemo>(screen, "AwayIcon");
            screen.GameVisibility = Cycle(screen, "Visibility", screen.OnSetServerPublic, "Public", "Friends Only", "Private");
            screen.Difficulty = Cycle(screen, "Difficulty", screen.OnSetDifficulty, "Easy", "Normal");
            screen.Graphics = Graphics(screen);
            screen.GameName = Field(screen, "GameName", screen.OnSetServerName);
            screen.HomeTeamName = Add<Text>(screen, "HomeTeamName");
            screen.AwayTeamName = Add<Text>(screen, "AwayTeamName");
            screen.HomeTeamRecord = Add<Text>(screen, "HomeTeamRecord");
            screen.AwayTeamRecord = Add<Text>(screen, "AwayTeamRecord");
            screen.FirstSelected = screen.GameVisibility.gameObject;
            return screen;
        }

        private static MenuScreen CreateLeagueScreen(MenuScreenManager menu)
        {
            var screen = Add<CreateLeagueScreen>(menu, "CreateLeague", false);
            screen.TeamIcon = Add<ColorSwapDemo>(screen, "TeamIcon");
            screen.Graphic = Add<Animator>(screen, "Graphic").gameObject;
            screen.TeamSelect = Cycle(screen, "Team", screen.SelectTeam);
            screen.NumTeams = Cycle(screen, "NumTeams", screen.SelectNumTeams);
            screen.NumWeeks = Cycle(screen, "NumWeeks", screen.SetNumWeeks, "10 Weeks", "20 Weeks", "5 Weeks");
            screen.FirstSelected = screen.TeamSelect.gameObject;
            return screen;
        }

        private static MenuScreen CreateTeamScreen(MenuScreenManager menu, ColorSwapDemo banner)
        {
            var screen = Add<CreateTeamScreen>(menu, "CreateTeam", false);
            screen.Pickers = new[] { Add<ColorPicker>(screen, "Primary"), Add<ColorPicker>(screen, "Secondary"), Add<ColorPicker>(screen, "Tertiary") };
            screen.TeamName = Field(screen, "TeamName");
            screen.Graphic = banner.gameObject;
            screen.FirstSelected = screen.TeamName.gameObject;
            return screen;
        }

        private static MenuScreen ManageTeamsScreen(MenuScreenManager menu, ColorSwapDemo banner)
        {
            var screen = Add<ManageTeamsScreen>(menu, "ManageTeams", false);
            screen.Banner = banner;
            screen.TeamSelect = Cycle(screen, "Team", screen.SelectTeam);
            screen.CreateTeamScreenIndex = CreateTeam;
            screen.FirstSelected = screen.TeamSelect.gameObject;
            return screen;
        }

        private static MenuScreen LeagueScreen(MenuScreenManager menu)
        {
            var screen = Add<LeagueScreen>(menu, "League", false);
            screen.NextGameText = Add<Text>(screen, "NextGame");
            screen.Standings = Add<Text>(screen, "Standings");
            screen.Results = Add<Text>(screen, "Results");
            return screen;
        }

        /// <summary>
        /// The two team graphics, each animated.
        /// </summary>
        private static GameObject[] Graphics(Component screen)
        {
            return new[] { Add<Animator>(screen, "HomeGraphic", false).gameObject, Add<Animator>(screen, "AwayGraphic", false).gameObject };
        }
    }
}
