/*
 * Builds the client's game scene in code. Build makes each scene object with its components and
 * fills their fields with children created for them. The helpers below build templates through
 * PlayerLoop.CreatePrefab, and the components they return are stored as template fields on
 * UIController, PlayerListView, AdminPlayerListController and ClientGameBuilder. The menu tab
 * names are derived from the screen names, so renaming a screen also renames its tab.
 */
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Frontend;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneObjects;

namespace Host
{
    /// <summary>
    /// The "Client" scene: ClientApiTest, the EventSystem, the UI (UIController with the game's menu
    /// and notification templates; EndOfGameView), the camera object (GameViewController with
    /// ClientGameBuilder, its view templates, and CameraFollow), EmoteManager, the jumbotron, the
    /// referee and the weather.
    /// </summary>
    public static class ClientScene
    {
        /// <summary>
        /// The game's menu screens, by index; UIController opens the first, the menu's "<name>Tab"
        /// buttons each. Admin rows have Kick and Ban buttons, the Admin screen ClearBans.
        /// </summary>
        public const int Players = 0, Settings = 1, Admin = 2, Boxscore = 3;

        public static void Build()
        {
            new GameObject("ClientApiTest").AddComponent<ClientApiTest>();
            EventSystem();

            var ui = new GameObject("UI").AddComponent<UIController>();
            ui.UIRoot = ui.transform;
            ui.MenuPrefab = GameMenu();
            // The notification template is a separate prefab whose only wired field is its Text
            // child named Text.
            var notification = PlayerLoop.CreatePrefab("Notification").AddComponent<NotificationView>();
            notification.Notification = Add<Text>(notification, "Text");
            ui.NotificationView = notification;
            EndOfGame(ui);

            var camera = new GameObject("Camera").AddComponent<GameViewController>();
            camera.ViewSettings = camera.gameObject.AddComponent<ViewSettings>();
            camera.ViewSettings.Grey = Color.gray;
            // ClientGameBuilder is looked up, not added. Nothing here adds it, so it has to be on
            // the object already once GameViewController and ViewSettings are.
            var builder = camera.GetComponent<ClientGameBuilder>();
            builder.HockeyPlayerPrefab = Skater();
            builder.PuckPrefab = PlayerLoop.CreatePrefab("PuckView").AddComponent<PuckView>();
            // The puck's animator sits on the root of the puck prefab and is wired through its
            // m_Animator field.
            builder.PuckPrefab.m_Animator = builder.PuckPrefab.gameObject.AddComponent<Animator>();
            builder.NetPrefab = PlayerLoop.CreatePrefab("NetView").AddComponent<NetView>();
            builder.GoaliePrefab = Goalie();

            new GameObject("EmoteManager").AddComponent<EmoteManager>();
            Jumbotron();
            var referee = new GameObject("Referee").AddComponent<RefereeView>();
            // The referee's Sprite child is created inactive. Its three pose children, Up, Down
            // and Normal, hang under it, so they stay hidden until Sprite is activated.
            referee.SpriteRoot = Child(referee, "Sprite", false);
            referee.RefUp = Child(referee.SpriteRoot.transform, "Up");
            referee.RefDown = Child(referee.SpriteRoot.transform, "Down");
            referee.RefNormal = Child(referee.SpriteRoot.transform, "Normal");
            // The snow ParticleSystem is a separate root object, not a child of Weather.
            new GameObject("Weather").AddComponent<WeatherController>().snow = new GameObject("Snow").AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// Saved inactive: UIController instantiates it once the game is joined and opens it.
        /// </summary>
        private static MenuScreenManager GameMenu()
        {
            var root = PlayerLoop.CreatePrefab("GameMenu");
            // Deactivated before any component is added, so Unity does not run their Awake on the
            // template itself.
            root.SetActive(false);
            var sounds = root.AddComponent<MenuFXManager>();
            // Select and Cancel are two separate AudioSources on the same root, one each.
            sounds.Select = root.AddComponent<AudioSource>();
            sounds.Cancel = root.AddComponent<AudioSource>();
            var menu = root.AddComponent<MenuScreenManager>();

            // The Players screen, created inactive, carries the view and both controllers on one
            // object. Spectator, home and away rows go under three separate roots.
            var players = Add<PlayerListView>(menu, "Players", false);
            players.gameObject.AddComponent<PlayerListViewController>();
            players.gameObject.AddComponent<TeamSelectController>();
            players.PlayerListElementPrefab = PlayerListElement();
            players.PlayerListRoot = Child(players, "Spectators").transform;
            players.HomeRoot = Child(players, "Home").transform;
            players.AwayRoot = Child(players, "Away").transform;
            players.NeutralColor = Color.gray;
            players.HomeTeam = Add<Text>(players, "HomeTeam");
            players.AwayTeam = Add<Text>(players, "AwayTeam");

            var admin = Add<MenuScreen>(menu, "Admin", false);
            var list = admin.gameObject.AddComponent<AdminPlayerListController>();
            // m_ListRoot is assigned through Set by name, unlike the fields assigned directly
            // here.
            Set(list, "m_ListRoot", Child(admin, "List").transform);
            // The admin row is its own prefab. Each row's Kick and Ban buttons call that row's
            // methods, while ClearBans on the screen calls the list controller.
            var row = list.adminPlayerListElement = PlayerLoop.CreatePrefab("AdminPlayerListElement").AddComponent<AdminPlayerListElement>();
            row.PlayerName = Add<Text>(row, "Name");
            Button(row, "Kick", row.Kick);
            Button(row, "Ban", row.Ban);
            Button(admin, "ClearBans", list.ClearBans);

            var boxscore = Add<MenuScreen>(menu, "Boxscore", false);
            AddBoxscore(boxscore.gameObject);
            // The array order must match the index constants Players, Settings, Admin and
            // Boxscore. The tab loop then gives screen i a button that calls Transition(i), so the
            // Admin screen gets AdminTab, which calls Transition(2).
            menu.Screens = new[] { players, SceneObjects.Settings(menu), admin, boxscore };
            // A button a screen, over them all.
            for (int i = 0; i < menu.Screens.Length; i++)
                Add<Button>(menu, menu.Screens[i].name + "Tab").onClick.AddPersistentListener<int>(menu.Transition, i);
            return menu;
        }

        private static PlayerListElement PlayerListElement()
        {
            var element = PlayerLoop.CreatePrefab("PlayerListElement").AddComponent<PlayerListElement>();
            element.Name = Add<Text>(element, "Name");
            element.LeftArrow = Child(element, "LeftArrow");
            element.RightArrow = Child(element, "RightArrow");
            // The Background Image goes on the row's root rather than on a child.
            element.Background = element.gameObject.AddComponent<Image>();
            return element;
        }

        /// <summary>
        /// Goals a period, hits and four stat lines a team.
        /// </summary>
        private static void AddBoxscore(GameObject go)
        {
            var view = go.AddComponent<BoxscoreView>();
            // Range(1, 4) yields 1 through 4, so each team gets four period texts: HomePeriod1 to
            // HomePeriod4 and AwayPeriod1 to AwayPeriod4.
            view.HomePeriodTally = Enumerable.Range(1, 4).Select(x => Add<Text>(view, "HomePeriod" + x)).ToArray();
            view.AwayPeriodTally = Enumerable.Range(1, 4).Select(x => Add<Text>(view, "AwayPeriod" + x)).ToArray();
            view.HomeHits = Add<Text>(view, "HomeHits");
            view.AwayHits = Add<Text>(view, "AwayHits");
            view.HomeStatLines = StatLines(view, "Home");
            view.AwayStatLines = StatLines(view, "Away");
            // Added on the same object as BoxscoreView, after every view field is set.
            go.AddComponent<BoxscoreController>();
        }

        private static List<PlayerStatLineView> StatLines(Component parent, string team)
        {
            // Four lines a team, Line1 to Line4, each with Name, Goals, Assists and Points texts;
            // the list order is the line order.
            return Enumerable.Range(1, 4).Select(x =>
            {
                var line = Add<PlayerStatLineView>(parent, team + "Line" + x);
                line.Name = Add<Text>(line, "Name");
                line.Goals = Add<Text>(line, "Goals");
                line.Assists = Add<Text>(line, "Assists");
                line.Points = Add<Text>(line, "Points");
                return line;
            }).ToList();
        }

        private static void EndOfGame(Component ui)
        {
            var view = Add<EndOfGameView>(ui, "EndOfGame");
            // EndOfGameView's contents sit under a View child created inactive; the view object
            // itself stays active.
            view.ViewRoot = Child(view, "View", false);
            var root = view.ViewRoot.transform;
            view.Score = Add<Text>(root, "Score");
            view.Winner = Add<Text>(root, "Winner");
            view.homeTeamName = Add<Text>(root, "HomeTeamName");
            view.awayTeamName = Add<Text>(root, "AwayTeamName");
            view.homeStatsTitle = Add<Text>(root, "HomeStatsTitle");
            view.awayStatsTitle = Add<Text>(root, "AwayStatsTitle");
            // Each team color list holds one Image.
            view.HomeTeamPrimaryColors = new List<Image> { Add<Image>(root, "HomePrimary") };
            view.HomeTeamSecondarycolors = new List<Image> { Add<Image>(root, "HomeSecondary") };
            view.AwayTeamPrimaryColors = new List<Image> { Add<Image>(root, "AwayPrimary") };
            view.AwayTeamSecondarycolors = new List<Image> { Add<Image>(root, "AwaySecondary") };
            view.BackButton = Child(root, "Back");
            // A second boxscore, built like the menu's, sits under View, so it stays hidden while
            // View is inactive.
            AddBoxscore(Child(root, "Boxscore"));
        }

        private static void Jumbotron()
        {
            var view = new GameObject("Jumbotron").AddComponent<JumbotronView>();
            view.Clock = Add<Text>(view, "Clock");
            view.HomeScore = Add<Text>(view, "HomeScore");
            view.AwayScore = Add<Text>(view, "AwayScore");
            view.Period = Add<Text>(view, "Period");
            view.Beep = view.gameObject.AddComponent<AudioSource>();
            view.FaceoffTick = view.gameObject.AddComponent<AudioSource>();
            // The Goal and Faceoff roots start inactive. The scorer, assists and countdown texts
            // are their children, shown when a root is activated.
            view.GoalRoot = Child(view, "Goal", false);
            view.GoalScorer = Add<Text>(view.GoalRoot.transform, "Scorer");
            view.Assists = Add<Text>(view.GoalRoot.transform, "Assists");
            view.FaceoffRoot = Child(view, "Faceoff", false);
            view.FaceoffText = Add<Text>(view.FaceoffRoot.transform, "Count");
            view.gameObject.AddComponent<JumbotronViewController>();
        }

        private static HockeyPlayerView Skater()
        {
            var root = PlayerLoop.CreatePrefab("HockeyPlayerView");
            root.AddComponent<Animator>();
            var view = root.AddComponent<HockeyPlayerView>();
            view.ColorSwap = root.AddComponent<ColorSwapDemo>();
            view.Colors = Add<SpriteRenderer>(view, "Colors");
            view.Lines = Add<SpriteRenderer>(view, "Lines");
            // Sprites lists both skater renderers, Colors then Lines; the goalie's list has just
            // one.
            view.Sprites = new[] { view.Colors, view.Lines };
            view.PuckGraphic = Add<SpriteRenderer>(view, "Puck");
            // The puck sprite sits 0.3 units right of and 0.4 units below the skater's origin, in
            // local space.
            view.PuckGraphic.transform.localPosition = new Vector3(0.3f, -0.4f);
            view.PuckArrow = Child(view, "PuckArrow");
            view.Shadow = Child(view, "Shadow");
            view.SelectedText = Add<TextMesh>(view, "Name");
            view.SpeechBubble = Child(view, "SpeechBubble", false);
            view.SpeechText = Add<TextMesh>(view.SpeechBubble.transform, "Text");
            view.AimCircle = Add<Image>(view, "AimCircle");
            view.AimCircleBackground = Add<Image>(view, "AimCircleBackground");
            view.TargetIndicator = Add<TargetIndicator>(view, "TargetIndicator");
            view.TargetIndicator.IconImage = view.TargetIndicator.gameObject.AddComponent<Image>();
            // The stamina bar is a child of the Stamina object, and StaminaAnimator goes on that
            // object rather than on the root.
            view.m_StaminView = Add<StaminaView>(view, "Stamina");
            view.m_StaminView.Bar = Add<Image>(view.m_StaminView, "Bar");
            view.StaminaAnimator = view.m_StaminView.gameObject.AddComponent<Animator>();
            return view;
        }

        private static GoalieView Goalie()
        {
            var root = PlayerLoop.CreatePrefab("GoalieView");
            // An Animator on the root, like the skater's.
            root.AddComponent<Animator>();
            var view = root.AddComponent<GoalieView>();
            view.ColorSwap = root.AddComponent<ColorSwapDemo>();
            view.Sprites = new[] { Add<SpriteRenderer>(view, "Sprite") };
            return view;
        }
    }
}
