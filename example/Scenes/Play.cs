// The shared base of every play scene (game loop, tile map, camera, HUD, pause and vending UI, effects, player) and the player's projectile prefabs.
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.U2D;

namespace Example.Scenes
{
    /// <summary>
    /// Layers: GROUND 8 (the tile map), PLAYER 9 (the player and its boxes), ENEMY 10 (bodies that hurt and are
    /// hurt: enemies, crates, the exit), LOOT 11 (collectables), SHOTS 12 (the player's projectiles).
    /// PlayerController.doDamageMask and hitBoxes are ENEMY, ArcadeBody.groundMask is GROUND.
    /// The player's collision box is 12 x 16, smaller than a 16 unit tile.
    /// The loop steps at 0.02 s in frames of 1/60 s, so every sixth frame (frame 7, 13, ...) has no step. Input is
    /// read before each step (InControlManager.useFixedUpdate), so a press held for that one frame only is never seen.
    /// </summary>
    public static class Play
    {
        public const int GROUND = 8, PLAYER = 9, ENEMY = 10, LOOT = 11, SHOTS = 12;
        public static LayerMask GroundMask => 1 << GROUND;
        public static LayerMask EnemyMask => 1 << ENEMY;
        public const string SpiritPunch = "Projectiles/Player/SpiritPunch", GiantPunch = "Projectiles/Player/GiantPunch",
            ThrowAxes = "Projectiles/Player/ThrowAxes", SwordSwipe = "Projectiles/Player/SwordSwipe";

        /// <summary>Run at the end of Common (other groups add what their scenes all need).</summary>
        public static readonly List<Action> extras = new List<Action>();

        public static void Register()
        {
            Projectile(SpiritPunch, 3, false, false, 260f);
            Projectile(GiantPunch, 2, true, false, 220f);
            Projectile(ThrowAxes, 2, false, true, 160f);
            Engine.Prefab(SwordSwipe, go =>
            {
                go.AddComponent<SwordSwing>();
                Build.Add<BoxCollisionMask>("Box", new Vector3(10f, 0f), go.transform, b => b.size = new Vector2(28f, 20f));
                go.tag = "Passable";
                go.layer = SHOTS;
            });
        }

        /// <summary>A player shot: a weightless (or, with gravity, arcing) unkillable Passable body that skips the tiles.</summary>
        static void Projectile(string path, int hurtType, bool pierce, bool arcs, float speed)
        {
            Engine.Prefab(path, go =>
            {
                go.tag = "Passable";
                go.layer = SHOTS;
                var body = go.AddComponent<ArcadeBody>();
                body.gravity = arcs ? 400f : 0f;
                body.noCollideTilemap = true;
                body.unkillable = true;
                body.isConsumable = true;
                body.useNormalTimeStep = true;
                body.maxVelocity = new Vector3(400f, 400f);
                body.groundMask = GroundMask;
                body.hitBox = Build.Add<BoxCollisionMask>("HitBox", default, go.transform, b => b.size = new Vector2(14f, 12f));
                body.spriteGroup = Build.Obj("SpriteGroup", default, go.transform);
                Build.Add<tk2dSprite>("Sprite", default, body.spriteGroup.transform);
                var shot = go.AddComponent<LinearProjectile>();
                shot.fromPlayer = true;
                shot.hurtType = hurtType;
                shot.pierce = pierce;
                shot.speed = speed;
                shot.lifeTime = 1f;
            });
        }

        public static PlayerController Common(Vector3 playerPos)
        {
            // The loop first: its Awake starts the providers that the other objects' Awake read.
            var loop = Build.Add<GameLoop>("GameLoop");
            Build.Obj("ObjectsSortGroup").tag = "ObjectsSortGroup";
            var map = Build.Add<tk2dTileMap>("TileMap");
            map.gameObject.layer = GROUND;
            loop.tilemap = map;
            Build.Add<EffectsManager>("EffectsManager");
            Build.Add<HighScoreManagerLoader>("HighScoreManagerLoader");

            var follow = Build.Add<CameraFollow>("CameraRig", playerPos);
            var cam = Build.Add<tk2dCamera>("PlayCamera", playerPos, follow.transform);
            cam.gameObject.AddComponent<Camera>();

            var player = Player(playerPos, follow, cam);
            loop.playerController = player;
            follow.target = player.transform;
            Hud();

            foreach (var extra in extras) extra();
            return player;
        }

        public static PlayerController Room(int widthTiles = 30)
        {
            var player = Common(new Vector3(3 * 16 + 8, 16 + 8));
            var map = UnityEngine.Object.FindObjectOfType<tk2dTileMap>();
            map.width = widthTiles;
            map.height = 16;
            for (int x = 0; x < widthTiles; x++) map.SetTile(x, 0, 0, 0);
            for (int y = 0; y < 12; y++) { map.SetTile(0, y, 0, 0); map.SetTile(widthTiles - 1, y, 0, 0); }
            map.Build();
            player.cameraFollow.hasWorldLimits = true;
            player.cameraFollow.worldLimitsWidth = widthTiles * 16;
            return player;
        }

        static PlayerController Player(Vector3 pos, CameraFollow follow, tk2dCamera cam)
        {
            var go = Build.Obj("Player", pos);
            go.tag = "Player";
            go.layer = PLAYER;
            var pc = go.AddComponent<PlayerController>();
            pc.horizontalAcceleration = 900f;
            pc.airControl = 600f;
            pc.terminalVelocity = 260f;
            pc.maxVelocity = new Vector2(220f, 320f);
            pc.jumpPower = 0.4f;
            pc.wallHoldSaveTime = 0.15f;
            pc.doDamageMask = EnemyMask;
            pc.hitBoxes = EnemyMask;
            pc.cameraFollow = follow;
            pc.playCamera = cam;

            var group = Build.Add<SpriteGroup>("SpriteGroup", pos, go.transform);
            var sprite = Build.Add<tk2dSprite>("Sprite", pos + new Vector3(0f, -0.3f), group.transform);
            sprite.gameObject.AddComponent<tk2dSpriteAnimator>().clipTable = "Player";
            sprite.gameObject.AddComponent<tk2dSpriteAttachPoint>();
            pc.spriteGroup = group;

            pc.collisionBox = Box("CollisionBox", go.transform, pos, new Vector2(12f, 16f));
            pc.hitbox = Box("HitBox", go.transform, pos, new Vector2(10f, 14f));
            pc.shoeBox = Box("ShoeBox", go.transform, pos + new Vector3(0f, -8f), new Vector2(12f, 6f));
            // Under the sprite group, so the facing mirror puts it on the side the player faces.
            pc.punchCollisionBox = Box("PunchBox", group.transform, pos + new Vector3(12f, 0f), new Vector2(20f, 16f));
            pc.punchCollisionBox.gameObject.SetActive(true);
            pc.spiritPunchLaunchSpot = Build.Obj("LaunchSpot", pos + new Vector3(10f, 0f), group.transform).transform;

            pc.spiritPunch = Resources.Load<LinearProjectile>(SpiritPunch);
            pc.giantPunch = Resources.Load<LinearProjectile>(GiantPunch);
            pc.throwAxes = Resources.Load<LinearProjectile>(ThrowAxes);
            return pc;
        }

        static BoxCollisionMask Box(string name, Transform parent, Vector3 pos, Vector2 size)
        {
            var b = Build.Add<BoxCollisionMask>(name, pos, parent, m => m.size = size);
            b.gameObject.layer = PLAYER;
            return b;
        }

        /// <summary>
        /// HUD with the pause menu and the vending UI under it, and the virtual controller. The HUD stands at the origin,
        /// apart from the camera. Taps (world units): the pause button at (150, 100); with the menu open, Powers (-50, -40),
        /// Settings (0, -40), Close (50, -40), and Back (0, -60) on the powers and settings screens; the shop's buy buttons
        /// at (0, 0), (40, 0) and (80, 0).
        /// </summary>
        static void Hud()
        {
            var vc = Build.Add<VirtualController>("VirtualController");
            // Play reads input in the fixed step (VirtualController.UseNormalUpdate turns this off for the shop).
            vc.gameObject.AddComponent<InControlManager>().useFixedUpdate = true;
            vc.gameObject.AddComponent<TouchManager>();
            Build.Add<Camera>("TouchCamera", default, vc.transform);
            vc.itemButton = Build.Add<tk2dSprite>("ItemButton", default, vc.transform).gameObject;
            vc.jumpButton = Build.Add<tk2dSprite>("JumpButton", default, vc.transform).gameObject;

            var ui = Build.Add<UIAdapter>("UI");
            ui.virtualController = vc;
            ui.lifeSprite = Build.Obj("LifeSprite", default, ui.transform);
            ui.lifeChunksInOrder = new List<LifeChunkUiHelper>();
            for (int i = 0; i < 11; i++)
            {
                var chunk = Build.Add<LifeChunkUiHelper>("HpChunk" + i, new Vector3(8f * i, 0f), ui.lifeSprite.transform);
                Build.Add<tk2dSprite>("Piece", chunk.transform.position, chunk.transform);
                ui.lifeChunksInOrder.Add(chunk);
            }
            ui.jumpChargesObjects = new GameObject[3];
            for (int i = 0; i < 3; i++) ui.jumpChargesObjects[i] = Build.Add<tk2dSprite>("JumpCharge" + i, default, ui.transform).gameObject;
            ui.gemCountSprite = Build.Add<tk2dSprite>("GemBar", default, ui.transform).gameObject;
            ui.itemIcon = Build.Add<tk2dSprite>("ItemIcon", default, ui.transform);
            ui.bossLife = Build.Add<SpriteRenderer>("BossLife", default, ui.transform);

            var atlas = new SpriteAtlas();
            var pause = Build.Add<Mobile_PauseUI>("PauseUI", default, ui.transform);
            pause.mainAtlas = atlas;
            pause.background = Build.Obj("Background", default, pause.transform);
            pause.mainScreen = Build.Obj("MainScreen", default, pause.transform);
            pause.powerScreen = Build.Obj("PowerScreen", default, pause.transform);
            pause.cashDisplay = Build.Text("PauseCash", "", default, pause.mainScreen.transform);
            pause.itemName = Build.Text("PauseItemName", "", default, pause.mainScreen.transform);
            pause.itemDescription = Build.Text("PauseItemDescription", "", default, pause.mainScreen.transform);
            pause.itemDisplayBox = Build.Add<SpriteRenderer>("PauseItemBox", default, pause.mainScreen.transform);
            pause.powerName = Build.Text("PausePowerName", "", default, pause.powerScreen.transform);
            pause.powerDescription = Build.Text("PausePowerDescription", "", default, pause.powerScreen.transform);
            pause.powerDisplayBox = Build.Add<SpriteRenderer>("PausePowerBox", default, pause.powerScreen.transform);
            pause.settingsScreen = Build.Add<SettingsScreen>("SettingsScreen", default, pause.transform);
            pause.settingsScreen.borderedText = Build.Text("BorderedText", "", default, pause.settingsScreen.transform);
            pause.borderlessPauseButton = Build.Button("PauseButton", new Vector3(150f, 100f), ui.transform, new Vector2(24f, 24f), pause.OpenWindow).gameObject;
            // The menu's own buttons (taps only): powers, settings and close on the main screen, back on the other two.
            Build.Button("PowersButton", new Vector3(-50f, -40f), pause.mainScreen.transform, new Vector2(40f, 20f), pause.ToPowersScreen);
            Build.Button("SettingsButton", new Vector3(0f, -40f), pause.mainScreen.transform, new Vector2(40f, 20f), pause.ToSettingsScreen);
            Build.Button("CloseButton", new Vector3(50f, -40f), pause.mainScreen.transform, new Vector2(40f, 20f), pause.CloseWindow);
            Build.Button("BackButton", new Vector3(0f, -60f), pause.powerScreen.transform, new Vector2(40f, 20f), pause.ToMainScreen);
            Build.Button("BackButton", new Vector3(0f, -60f), pause.settingsScreen.transform, new Vector2(40f, 20f), pause.ToMainScreen);
            pause.screenBlocker = Build.Obj("ScreenBlocker", default, pause.transform);
            ui.mobilePause = pause;
            ui.borderlessPauseButton = pause.borderlessPauseButton;

            var vend = Build.Add<Mobile_VendingMachineUI>("VendingUI", default, ui.transform);
            vend.mainAtlas = atlas;
            vend.playerCash = Build.Text("VendCash", "", default, vend.transform);
            vend.itemName = Build.Text("VendItemName", "", default, vend.transform);
            vend.itemDescription = Build.Text("VendItemDescription", "", default, vend.transform);
            vend.itemPrice = Build.Text("VendItemPrice", "", default, vend.transform);
            vend.buyButtons = new List<ButtonConfigure>();
            for (int i = 0; i < 3; i++)
            {
                var button = Build.Button("BuyButton" + i, new Vector3(40f * i, 0f), vend.transform, new Vector2(36f, 20f));
                vend.buyButtons.Add(new ButtonConfigure
                {
                    buttonAdapter = button,
                    itemLabel = Build.Text("Label" + i, "", default, button.transform),
                    itemPrice = Build.Text("Price" + i, "", default, button.transform),
                    displayBox = Build.Add<SpriteRenderer>("Box" + i, default, button.transform),
                });
            }
            vend.gameObject.SetActive(false);
        }
    }
}
