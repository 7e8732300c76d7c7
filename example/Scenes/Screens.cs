// The screens and the stage flow: titles and data loader, intro and outro, announcers, mid hall, power-up picks, life loss, game over and results.
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.U2D;

namespace Example.Scenes
{
    /// <summary>
    /// The scenes after the title read the dispatcher's providers, which the title starts; each setup starts them too
    /// (StateDispatcher.Preload keeps what exists) so a scene can also be loaded on its own.
    /// </summary>
    public static class Screens
    {
        /// <summary>
        /// Each Build.Scene pairs a scene name with its setup. The mobile and desktop forms of a
        /// screen have separate names and setups. A few names share a setup: both intros use Story,
        /// and GameOver is registered only under its mobile name.
        /// </summary>
        public static void Register()
        {
            // InControlManager is added to the InControl prefab when it is built, while
            // DesktopPowerUp adds its own manager on a separate object.
            Engine.Prefab("UI/InControlUI/InControl", go => go.AddComponent<InControlManager>());
            Build.Scene("Mobile_TitleScreen", MobileTitle);
            // Of the setups after the title, only this one skips StateDispatcher.Preload and holds
            // nothing but the settings adapter.
            Build.Scene("Mobile_DataLoader", () => Build.Add<SettingsAdapter>("SettingsAdapter"));
            Build.Scene("TitleScreen", DesktopTitle);
            // The intro text is written twice, here and in IntroScene, so a change to one needs
            // the same change to the other.
            Build.Scene("Mobile_IntroScene", () => Story("Game", "The Peak Master has taken the city.\nOnly your fists can stop him."));
            Build.Scene("IntroScene", () => Story("Game", "The Peak Master has taken the city.\nOnly your fists can stop him."));
            Build.Scene("OutroScene", () => Story("GameOver", "The Peak Master is gone.\nThe city sleeps at last."));
            Build.Scene("Mobile_AreaAnnouncer", () =>
            {
                StateDispatcher.Preload();
                Build.Add<AreaAnnouncerUI>("AreaAnnouncer", set: a =>
                {
                    // Both texts start empty and are children of the announcer, with the area name
                    // 60 units above the tip (20 against -40).
                    a.areaName = Build.Text("AreaName", "", new Vector3(0f, 20f), a.transform);
                    a.messageDisplay = Build.Text("Tip", "", new Vector3(0f, -40f), a.transform);
                });
            });
            Build.Scene("HallAnnouncer", () =>
            {
                StateDispatcher.Preload();
                // HallAnnouncer, MobilePowerUp and GameOver each add their own
                // HighScoreManagerLoader.
                Build.Add<HighScoreManagerLoader>("HighScoreManagerLoader");
                Build.Text("HallTitle", "Stage Clear!");
                Build.Add<HallAnnouncerUI>("HallAnnouncer");
            });
            Build.Scene("MidHall", () =>
            {
                // Play.Room(20) runs first, then the exit prefab is placed at (88, 32) and the
                // sign at (120, 120) as fixed points, so reshaping the room means moving both.
                Play.Room(20);
                Object.Instantiate(Resources.Load<GameObject>(WorldObjectManifesto.EXIT), new Vector3(88f, 32f), Quaternion.identity);
                Build.Text("HallSign", "Punch the exit to go on", new Vector3(120f, 120f));
            });
            Build.Scene("Mobile_PowerUpScene", MobilePowerUp);
            Build.Scene("PowerUpScene", DesktopPowerUp);
            Build.Scene("LifeLossScene", LifeLoss);
            Build.Scene("Mobile_GameOverScene", GameOver);
            Build.Scene("Results", Results);
        }

        /// <summary>
        /// The camera's start point and r.titleScreen are the same (0, 300, -10) written twice, so
        /// they must change together.
        /// </summary>
        static void MobileTitle()
        {
            // The title card sits above the main screen; the first press slides the camera down to (0, 0, -10).
            var cam = Build.Add<tk2dCamera>("TitleCamera", new Vector3(0f, 300f, -10f));
            Build.Text("TitleCard", "Tap or press Start", new Vector3(0f, 260f));
            Build.Text("StartPrompt", "Press Z to play", new Vector3(0f, -60f));
            Build.Add<MobileTitleScreenRoot>("TitleScreenRoot", set: r =>
            {
                // The clip is a new object made each time this setup runs, separate from the clips
                // AudioManager keeps by name.
                r.titleScreenMusic = new AudioClip { name = "TitleScreen" };
                r.placeCamera = cam;
                r.titleScreen = new Vector3(0f, 300f, -10f);
                r.highscoreHolder = Build.Text("HighScore", "", new Vector3(0f, 40f));
            });
        }

        static void DesktopTitle()
        {
            var root = Build.Add<TitleScreenRoot>("TitleScreenRoot");
            root.titleScreenMusic = new AudioClip { name = "TitleScreen" };
            root.selector = Build.Add<SpriteRenderer>("Selector");
            // Page 0 holds one item and page 1 holds three, so page 1's rows sit at y 0, -20 and
            // -40 and make objects StartGame, Easy and Quit.
            root.menus = new List<TitleScreenMenu>
            {
                Menu(root, 0, ("Press Start", "openMainMenu")),
                Menu(root, 1, ("Start Game", "startGame"), ("Easy", "easy"), ("Quit", "quit")),
            };
        }

        /// <summary>A menu page: one item a row, its text mesh on the item's own object (named after its label without spaces).</summary>
        static TitleScreenMenu Menu(TitleScreenRoot root, int page, params (string label, string state)[] options)
        {
            // The page is a child of the root with the default position, and its items become its
            // children in turn.
            var menu = Build.Add<TitleScreenMenu>("Menu" + page, default, root.transform);
            menu.titleScreenRoot = root;
            menu.menuOptions = new List<TitleScreenMenuItem>();
            for (int i = 0; i < options.Length; i++)
            {
                // Each row sits 20 units below the last, so the third option (i = 2) goes to (0,
                // -40).
                var item = Build.Add<TitleScreenMenuItem>(options[i].label.Replace(" ", ""), new Vector3(0f, -20f * i), menu.transform);
                item.stateChanger = options[i].state;
                // The text mesh is added on the item's own object rather than looked up, and only
                // then gets its label.
                item.textMesh = item.gameObject.AddComponent<tk2dTextMesh>();
                item.textMesh.text = options[i].label;
                menu.menuOptions.Add(item);
            }
            return menu;
        }

        /// <summary>
        /// Every intro and outro shares this layout. The story text sits 40 above the centre and
        /// the continue prompt sits at -80 under the story root, with a 2-second delay and the
        /// caller's endType handed to StoryRootComponent.
        /// </summary>
        static void Story(string endType, string story)
        {
            StateDispatcher.Preload();
            Build.Text("Story", story, new Vector3(0f, 40f));
            Build.Add<StoryRootComponent>("StoryRoot", set: s =>
            {
                // The prompt is built inside the set callback because it needs s.transform as its
                // parent, which exists only once the component is added.
                s.continueButton = Build.Text("Continue", "Tap or press Start", new Vector3(0f, -80f), s.transform);
                s.delay = 2f;
                s.endType = endType;
            });
        }

        static void MobilePowerUp()
        {
            StateDispatcher.Preload();
            Build.Add<HighScoreManagerLoader>("HighScoreManagerLoader");
            var ui = Build.Add<Mobile_PowerUpUI>("PowerUpUI");
            ui.mainAtlas = new SpriteAtlas();
            // MainScreen and GotItemScreen are sibling objects under the UI, so either can be
            // switched off without hiding the other.
            ui.MainScreen = Build.Obj("MainScreen", default, ui.transform);
            ui.buyButtons = new List<ButtonConfigure>();
            for (int i = 0; i < 4; i++)
            {
                // Taps at (-90, 30), (-30, 30), (30, 30) and (90, 30): the screen's Start wires them to select the offer.
                var button = Build.Button("Offer" + i, new Vector3(-90f + 60f * i, 30f), ui.MainScreen.transform, new Vector2(50f, 40f));
                // Each box is made at its button's position and parented to it. Because boxes are
                // added in loop order, buyButtons[i] always holds Offer i.
                ui.buyButtons.Add(new ButtonConfigure { buttonAdapter = button, displayBox = Build.Add<SpriteRenderer>("Box" + i, button.transform.position, button.transform) });
            }
            ui.powerName = Build.Text("PowerName", "", new Vector3(0f, -20f), ui.MainScreen.transform);
            ui.powerDescription = Build.Text("PowerDescription", "", new Vector3(0f, -40f), ui.MainScreen.transform);
            ui.GotItemScreen = Build.Obj("GotItemScreen", default, ui.transform);
            ui.gotItemText = Build.Text("GotItem", "", default, ui.GotItemScreen.transform);
            ui.gotItemDisplay = Build.Add<SpriteRenderer>("GotItemBox", new Vector3(0f, 30f), ui.GotItemScreen.transform);
        }

        static void DesktopPowerUp()
        {
            // DesktopPowerUp adds an InControlManager of its own here, unlike the mobile screen.
            StateDispatcher.Preload();
            Build.Add<InControlManager>("InControl");
            var ui = Build.Add<PowerUpUI>("PowerUpUI");
            ui.itemDescriptionLabel = Build.Text("Description", "", new Vector3(0f, -60f), ui.transform);
            ui.selectSquare = Build.Obj("SelectSquare", default, ui.transform);
            ui.items = new List<tk2dUIItem>();
            ui.powersName = new List<tk2dTextMesh>();
            for (int i = 0; i < 4; i++)
            {
                // The offers form a column at y = 60 - 25i, so Offer0 is at 60 and Offer3 at -15,
                // above the description at -60.
                var item = Build.Add<tk2dUIItem>("Offer" + i, new Vector3(0f, 60f - 25f * i), ui.transform);
                ui.items.Add(item);
                // items and powersName grow in the same pass, so index i names the same offer in
                // both lists.
                ui.powersName.Add(Build.Text("PowerName" + i, "", item.transform.position, item.transform));
            }
        }

        static void LifeLoss()
        {
            StateDispatcher.Preload();
            Build.Add<LifeLossRoot>("LifeLossRoot", set: r =>
            {
                r.livesLeft = Build.Text("LivesLeft", "", new Vector3(0f, 20f), r.transform);
                // A tap at (0, -60) once it shows resumes play.
                r.continueButton = Build.Button("ContinueButton", new Vector3(0f, -60f), r.transform, new Vector2(80f, 20f), r.Resume);
                // The label is a child of the button and shares its position, so it moves and
                // hides with it.
                Build.Text("ContinueLabel", "Continue", r.continueButton.transform.position, r.continueButton.transform);
            });
        }

        static void GameOver()
        {
            StateDispatcher.Preload();
            Build.Add<HighScoreManagerLoader>("HighScoreManagerLoader");
            Build.Text("GameOverTitle", "GAME OVER", new Vector3(0f, 100f));
            // Only the prompt names the keys. The handling of Z and X lies with GameOverRoot.
            Build.Text("GameOverPrompt", "Z try again   X title", new Vector3(0f, -120f));
            Build.Add<GameOverRoot>("GameOverRoot", set: g =>
            {
                // The values line up at x 60, running from coins at y 60 down in steps of 20 to
                // time at -40. The final score sits 30 lower at -70, and only the clear bonus has
                // its own label, at x -60.
                g.coinNumber = Build.Text("Coins", "", new Vector3(60f, 60f), g.transform);
                g.enemiesNumber = Build.Text("Kills", "", new Vector3(60f, 40f), g.transform);
                g.powerUpNumber = Build.Text("PowerUps", "", new Vector3(60f, 20f), g.transform);
                g.clearBonusLabel = Build.Text("ClearBonusLabel", "Clear Bonus", new Vector3(-60f, 0f), g.transform);
                g.clearBonusNumber = Build.Text("ClearBonus", "", new Vector3(60f, 0f), g.transform);
                g.stagesNumber = Build.Text("Stages", "", new Vector3(60f, -20f), g.transform);
                g.totalTime = Build.Text("Time", "", new Vector3(60f, -40f), g.transform);
                g.finalScore = Build.Text("FinalScore", "", new Vector3(60f, -70f), g.transform);
            });
        }

        static void Results()
        {
            StateDispatcher.Preload();
            Build.Add<ResultsUI>("Results", set: r =>
            {
                // The tag is set as soon as the object exists. Unity throws if "ResultRenderer" is
                // not in the project's tag list.
                r.gameObject.tag = "ResultRenderer";
                // The labels are a single text split by line breaks: three bonus rows, three rows
                // holding one space, then Skill total as the seventh row, opposite resultsNumbers
                // at x 60.
                Build.Text("ResultsLabels", "Stage bonus\nRegular bonus\nCash bonus\n \n \n \nSkill total", new Vector3(-60f, 0f), r.transform);
                r.resultsNumbers = Build.Text("ResultsNumbers", "", new Vector3(60f, 0f), r.transform);
                r.pressEnterContinue = Build.Text("PressContinue", "Jump or Fire to go on", new Vector3(0f, -100f), r.transform);
                // The prompt is built active and switched off here, so it stays hidden until
                // something calls SetActive(true) on it.
                r.pressEnterContinue.gameObject.SetActive(false);
            });
        }
    }
}
