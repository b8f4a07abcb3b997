/*
 * Builds the front-end menu scene in code: an event system, a FrontEndManager with a title
 * animator, and a Menu object that carries the MenuScreenManager, its menu sounds and a shared
 * team banner. Each screen is a child of Menu that starts inactive and is made by its own method,
 * which uses the SceneObjects helpers to wire the screen's controls to that screen's handlers.
 * Build then stores the screens in menu.Screens in an order that must match the index constants,
 * because buttons and screens move between screens by number. The banner is made once and handed
 * to both the CreateTeam and ManageTeams screens, so the two share one graphic.
 */
using Client.Frontend;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneObjects;

namespace Host
{
    /// <summary>
    /// The "Frontend" scene: FrontEndManager, the EventSystem, and the menu (MenuScreenManager) whose
    /// screens, its children, are at these indices. The main menu's buttons open the others; the
    /// others have a Back button and buttons for their actions, and their controls call their
    /// handlers.
    /// </summary>
    public static class FrontendScene
    {
        /// <summary>
        /// Each value is a position in the array built at menu.Screens. For example, Settings = 6
        /// is the seventh entry, SceneObjects.Settings(menu), so reordering either the constants or
        /// the array sends transitions to the wrong screen.
        /// </summary>
        public const int MainMenu = 0, CreateServer = 1, CreateLeagueGame = 2, CreateLeague = 3, CreateTeam = 4,
            ManageTeams = 5, Settings = 6, League = 7, ServerList = 8;

        public static void Build()
        {
            EventSystem();
            // The TitleSheen animator is on its own root object, not a child of FrontEndManager;
            // only the field links the two.
            new GameObject("FrontEndManager").AddComponent<FrontEndManager>().TitleSheen = new GameObject("TitleSheen").AddComponent<Animator>();

            var menu = new GameObject("Menu").AddComponent<MenuScreenManager>();
            var sounds = menu.gameObject.AddComponent<MenuFXManager>();
            // Select and Cancel are two separate AudioSources on the same object, so MenuFXManager
            // tells them apart only by which field holds which.
            sounds.Select = menu.gameObject.AddComponent<AudioSource>();
            sounds.Cancel = menu.gameObject.AddComponent<AudioSource>();
            // Shown with the team being edited; ManageTeamsScreen colours it.
            var banner = Add<ColorSwapDemo>(menu, "TeamBanner", false);
            // The order here must follow the constants above, from MainMenu = 0 to ServerList = 8.
            menu.Screens = new[]
            {
                Main(menu), CreateServerScreen(menu), CreateLeagueGameScreen(menu), CreateLeagueScreen(menu),
                CreateTeamScreen(menu, banner), ManageTeamsScreen(menu, banner), SceneObjects.Settings(menu), LeagueScreen(menu),
                ServerListScreen(menu)
            };
        }

        private static MenuScreen Main(MenuScreenManager menu)
        {
            var main = Add<MainMenuScreen>(menu, "MainMenu", false);
            // The QuickMatch button's object is what the menu selects first on this screen, and
            // the button opens CreateServer (1).
            main.FirstSelected = Button(main, "QuickMatch", () => menu.Transition(CreateServer)).gameObject;
            // The lambda reads CurrentLeague on each click, not at build time. With no current
            // league (null) it goes to CreateLeague (3), otherwise to League (7).
            Button(main, "League", () => menu.Transition(LeagueSaveData.CurrentLeague == null ? CreateLeague : League));
            Button(main, "NewLeague", () => menu.Transition(CreateLeague));
            Button(main, "Teams", () => menu.Transition(ManageTeams));
            Button(main, "Settings", () => menu.Transition(Settings));
            Button(main, "ServerList", () => menu.Transition(ServerList));
            return main;
        }

        private static MenuScreen CreateServerScreen(MenuScreenManager menu)
        {
            // Screen<T> has already added the Back button wired to menu.Back before the controls
            // below.
            var screen = Screen<CreateServerScreen>(menu, "CreateServer");
            screen.HomeIcon = Add<ColorSwapDemo>(screen, "HomeIcon");
            screen.AwayIcon = Add<ColorSwapDemo>(screen, "AwayIcon");
            // The team cycles get no options here, so their Options lists start empty, unlike the
            // AI and Visibility cycles.
            screen.HomeSelect = Cycle(screen, "HomeSelect", screen.OnSetHomeTeam);
            screen.AwaySelect = Cycle(screen, "AwaySelect", screen.OnSetAwayTeam);
            screen.AIToggle = Cycle(screen, "AI", screen.OnSetAIEnabled, "Enabled", "Disabled");
            screen.GameVisibility = Cycle(screen, "Visibility", screen.OnSetServerPublic, "Public", "Friends Only", "Private");
            // Adds two inactive animator objects, HomeGraphic and AwayGraphic, under this screen.
            screen.Graphics = Graphics(screen);
            // Every edit of the text calls OnSetServerName with the field's new string.
            screen.GameName = Field(screen, "GameName", screen.OnSetServerName);
            screen.HomeTeamName = Add<Text>(screen, "HomeTeamName");
            screen.AwayTeamName = Add<Text>(screen, "AwayTeamName");
            screen.FirstSelected = screen.HomeSelect.gameObject;
            Button(screen, "Start", screen.ClickStart);
            return screen;
        }

        private static MenuScreen CreateLeagueGameScreen(MenuScreenManager menu)
        {
            var screen = Screen<CreateLeagueGameScreen>(menu, "CreateLeagueGame");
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
            // This screen has no team selectors, so the visibility cycle gets the first selection.
            screen.FirstSelected = screen.GameVisibility.gameObject;
            Button(screen, "Start", screen.ClickStart);
            Button(screen, "Simulate", screen.SimulateGame);
            return screen;
        }

        private static MenuScreen CreateLeagueScreen(MenuScreenManager menu)
        {
            var screen = Screen<CreateLeagueScreen>(menu, "CreateLeague");
            screen.TeamIcon = Add<ColorSwapDemo>(screen, "TeamIcon");
            screen.Graphic = Add<Animator>(screen, "Graphic").gameObject;
            screen.TeamSelect = Cycle(screen, "Team", screen.SelectTeam);
            screen.NumTeams = Cycle(screen, "NumTeams", screen.SelectNumTeams);
            // The options are stored in the order given here, 10, 20 then 5 weeks, not sorted.
            screen.NumWeeks = Cycle(screen, "NumWeeks", screen.SetNumWeeks, "10 Weeks", "20 Weeks", "5 Weeks");
            screen.FirstSelected = screen.TeamSelect.gameObject;
            Button(screen, "Create", screen.CreateLeague);
            return screen;
        }

        private static MenuScreen CreateTeamScreen(MenuScreenManager menu, ColorSwapDemo banner)
        {
            var screen = Screen<CreateTeamScreen>(menu, "CreateTeam");
            screen.Pickers = new[] { Add<ColorPicker>(screen, "Primary"), Add<ColorPicker>(screen, "Secondary"), Add<ColorPicker>(screen, "Tertiary") };
            // No change listener is passed, so unlike the GameName fields, edits to TeamName call
            // nothing.
            screen.TeamName = Field(screen, "TeamName");
            // This is the banner's object from Build, the same one ManageTeams colours, not a new
            // graphic.
            screen.Graphic = banner.gameObject;
            screen.FirstSelected = screen.TeamName.gameObject;
            Button(screen, "Save", screen.OnSaveTeam);
            return screen;
        }

        private static MenuScreen ManageTeamsScreen(MenuScreenManager menu, ColorSwapDemo banner)
        {
            var screen = Screen<ManageTeamsScreen>(menu, "ManageTeams");
            screen.Banner = banner;
            screen.TeamSelect = Cycle(screen, "Team", screen.SelectTeam);
            // Gives ManageTeams the number 4 as its way to reach the create-team screen, so this
            // value must track the CreateTeam constant.
            screen.CreateTeamScreenIndex = CreateTeam;
            screen.FirstSelected = screen.TeamSelect.gameObject;
            Button(screen, "New", screen.NewTeam);
            Button(screen, "Edit", screen.EditTeam);
            Button(screen, "Delete", screen.DeleteTeam);
            Button(screen, "Restore", screen.RestoreDefaultTeams);
            return screen;
        }

        private static MenuScreen LeagueScreen(MenuScreenManager menu)
        {
            var screen = Screen<LeagueScreen>(menu, "League");
            screen.NextGameText = Add<Text>(screen, "NextGame");
            screen.Standings = Add<Text>(screen, "Standings");
            screen.Results = Add<Text>(screen, "Results");
            // NextGame opens CreateLeagueGame (2) and is also the first selection here.
            screen.FirstSelected = Button(screen, "NextGame", () => menu.Transition(CreateLeagueGame)).gameObject;
            return screen;
        }

        /// <summary>
        /// The listed games: a row template (a button with the host's name) and the list they go in.
        /// </summary>
        private static MenuScreen ServerListScreen(MenuScreenManager menu)
        {
            var screen = Screen<ServerListScreen>(menu, "ServerList");
            // The row template is made through PlayerLoop.CreatePrefab, not under the screen; the
            // Name text below becomes a child of that template.
            screen.HostPrefab = PlayerLoop.CreatePrefab("ServerListRow").AddComponent<Button>();
            Add<Text>(screen.HostPrefab, "Name");
            // List is an active child of the screen, and ListRoot keeps only its transform.
            screen.ListRoot = Child(screen, "List").transform;
            return screen;
        }

        /// <summary>
        /// A screen, hidden, with its Back button.
        /// </summary>
        private static T Screen<T>(MenuScreenManager menu, string name) where T : MenuScreen
        {
            // Starts inactive like every screen; the menu decides which one to show.
            var screen = Add<T>(menu, name, false);
            Button(screen, "Back", menu.Back);
            return screen;
        }

        /// <summary>
        /// The two team graphics, each animated.
        /// </summary>
        private static GameObject[] Graphics(Component screen)
        {
            // Both graphics start inactive; index 0 is home and 1 is away.
            return new[] { Add<Animator>(screen, "HomeGraphic", false).gameObject, Add<Animator>(screen, "AwayGraphic", false).gameObject };
        }
    }
}
