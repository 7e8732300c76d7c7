// The boss scenes (Jaco, Birdro, Hiron, Peak Master) and the final area (zones, teleporter, Eternity Knight), with the bosses' projectile prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace Example.Scenes
{
    /// <summary>
    /// Each boss stands in a walled room (Play.Room, 30 tiles: floor top at y 16, walls at x 0..16 and 464..480) with
    /// the stage points and limits its script reads. The Peak Master's room is raised (floor top at y 320), since
    /// everything below y 290 hurts the player there. The final area holds two zones of 20 x 12 tiles: zone A
    /// (x 0..320) with a teleporter to zone B (x 400..720, final act music) where the Eternity Knight waits.
    /// </summary>
    public static class Bosses
    {
        /// <summary>
        /// Each path both names a registered prefab and is passed to Resources.Load by the scenes
        /// below, so one constant must serve both.
        /// </summary>
        public const string Rock = "Projectiles/Bosses/JacoRock", Feather = "Projectiles/Bosses/BirdroFeather",
            OmegaBlast = "Projectiles/Bosses/HironOmegaBlast", PeakBlast = "Projectiles/Bosses/PeakMasterBlast",
            ShadowBall = "Projectiles/Bosses/ShadowBall", ShadowShot = "Projectiles/Bosses/ShadowShot";

        public static void Register()
        {
            // Of the five shots, only the rock gets gravity (300), so it falls as it flies; the
            // others get 0.
            Shot(Rock, 120f, 300f);
            Shot(Feather, 1f, 0f);
            Shot(OmegaBlast, 1f, 0f);
            Shot(PeakBlast, 1f, 0f);
            Shot(ShadowShot, 120f, 0f);
            // Unlike Shot, this prefab gets no LinearProjectile, keeps tilemap collision and the
            // default gravity of 450, and loads ShadowShot as its small ball.
            Engine.Prefab(ShadowBall, go =>
            {
                var body = Body(go, "Effects", new Vector2(10f, 10f), 1f, 450f);
                body.unkillable = true;
                body.isConsumable = true;
                go.AddComponent<ShadowBallMainProjectile>().smallBall = Resources.Load<LinearProjectile>(ShadowShot);
            });
            // Each scene name maps to a method that fills the scene when Build loads it.
            Build.Scene("JacoBossScene", Jaco);
            Build.Scene("BirdroBossScene", Birdro);
            Build.Scene("HironBossScene", Hiron);
            Build.Scene("PeakMasterBossScene", PeakMaster);
            Build.Scene("FinalArea", FinalArea);
        }

        /// <summary>An enemy shot: a weightless (or arcing) body that hurts the player on contact.</summary>
        static void Shot(string path, float speed, float gravity)
        {
            // Every shot is unkillable and consumable with a 3 lifeTime, and it passes through the
            // tilemap, so walls do not stop it.
            Engine.Prefab(path, go =>
            {
                var body = Body(go, "Effects", new Vector2(8f, 8f), 1f, gravity);
                body.unkillable = true;
                body.noCollideTilemap = true;
                body.isConsumable = true;
                var shot = go.AddComponent<LinearProjectile>();
                shot.speed = speed;
                shot.lifeTime = 3f;
            });
        }

        /// <summary>An ArcadeBody on go: a sprite group with the animated sprite, and one box for tiles and hits.</summary>
        static ArcadeBody Body(GameObject go, string clips, Vector2 size, float life, float gravity = 450f)
        {
            // All bodies made here go on the enemy layer, including the shots and the teleporter.
            go.layer = Play.ENEMY;
            var body = Build.Body(go, size, gravity, clips);
            body.life = life;
            // Speed is capped at 400 on both axes.
            body.maxVelocity = new Vector3(400f, 400f);
            body.useNormalTimeStep = true;
            body.explosion = "MainExplosion";
            return body;
        }

        /// <summary>
        /// Every boss gets the "Boss" tag, a 24 x 28 box and default gravity 450; Birdro zeroes
        /// that gravity afterwards.
        /// </summary>
        static ArcadeBody Boss(string name, Vector3 pos, string clips, float life)
        {
            var go = Build.Obj(name, pos);
            go.tag = "Boss";
            return Body(go, clips, new Vector2(24f, 28f), life);
        }

        /// <summary>
        /// A named empty object at (x, y) under parent; the boss scripts read only its Transform.
        /// </summary>
        static Transform Point(string name, float x, float y, Transform parent) => Build.Obj(name, new Vector3(x, y), parent).transform;

        /// <summary>
        /// Jaco starts at x 380, inside the stage limits at 40 and 440, with its three hooks spread
        /// about the room's middle at x 240.
        /// </summary>
        static void Jaco()
        {
            Play.Room();
            var body = Boss("Jaco", new Vector3(380f, 30f), "Jaco", 8f);
            var jaco = body.gameObject.AddComponent<JacoLogic>();
            var stage = Build.Obj("StagePoints").transform;
            jaco.arcadeBody = body;
            jaco.walkSpeed = 150f;
            jaco.toEdgeSpeed = 160f;
            jaco.stompSpeed = 300f;
            jaco.stompHeight = 120f;
            jaco.stunTime = 0.9f;
            jaco.sideToSideTime = 1.5f;
            jaco.centerHooks = new List<Transform> { Point("HookLeft", 160f, 110f, stage), Point("HookCenter", 240f, 130f, stage), Point("HookRight", 320f, 110f, stage) };
            jaco.stageLeftLimit = Point("StageLeftLimit", 40f, 30f, stage);
            jaco.stageRightLimit = Point("StageRightLimit", 440f, 30f, stage);
            // The jab box sits 16 units ahead of Jaco's spawn x of 380, under the sprite group, so
            // it moves with the sprite.
            jaco.jabBox = Build.Add<BoxCollisionMask>("JabBox", new Vector3(396f, 30f), body.spriteGroup.transform, b => b.size = new Vector2(22f, 16f));
            // The clip is empty and carries only a name.
            jaco.voiceClip = new AudioClip { name = "JacoVoice" };
            jaco.medRock = Resources.Load<LinearProjectile>(Rock);
        }

        /// <summary>
        /// Gravity 0 and no tilemap collision let Birdro hover and dive through the floor line
        /// rather than land.
        /// </summary>
        static void Birdro()
        {
            Play.Room();
            var body = Boss("Birdro", new Vector3(360f, 120f), "Birdro", 8f);
            body.gravity = 0f;
            body.noCollideTilemap = true;
            var birdro = body.gameObject.AddComponent<BirdroLogic>();
            var stage = Build.Obj("StagePoints").transform;
            birdro.arcadeBody = body;
            birdro.featherTossMoveSpeed = 260f;
            birdro.feathersSpeed = 150f;
            birdro.featherWaitDelay = 0.1f;
            birdro.skullSpeed = 120f;
            birdro.diveSpeed = 220f;
            birdro.diveCurveMultiplier = 1f;
            birdro.voiceClip = new AudioClip { name = "BirdroVoice" };
            birdro.feather = Resources.Load<LinearProjectile>(Feather);
            var at = new BirdroStageLocations();
            at.topLeftFeatherAngle = Point("TopLeftFeatherAngle", 64f, 150f, stage);
            at.topRightFeatherAngle = Point("TopRightFeatherAngle", 416f, 150f, stage);
            // The right landing spots mirror the left ones about x 240: 120, 200 and 280 become
            // 360, 280 and 200, all at y 24, just above the floor top at 16.
            at.leftFeatherLandSpots = new[] { Point("LeftFeather_1", 120f, 24f, stage), Point("LeftFeather_2", 200f, 24f, stage), Point("LeftFeather_3", 280f, 24f, stage) };
            at.rightFeatherLandSpots = new[] { Point("RightFeather_1", 360f, 24f, stage), Point("RightFeather_2", 280f, 24f, stage), Point("RightFeather_3", 200f, 24f, stage) };
            // Each dive starts and ends at y 140 by opposite walls, with its middle point at y
            // -40, below the floor.
            at.leftDive = new[] { Point("LeftDiveBegin", 48f, 140f, stage), Point("LeftDiveWeight", 240f, -40f, stage), Point("LeftDiveEnd", 432f, 140f, stage) };
            at.rightDive = new[] { Point("RightDiveBegin", 432f, 140f, stage), Point("RightDiveWeight", 240f, -40f, stage), Point("RightDiveEnd", 48f, 140f, stage) };
            at.centerUnleash = Point("CenterUnleash", 240f, 110f, stage);
            // The two hover points also mirror about x 240: 100 and 380.
            at.leftHover = Point("leftHover", 100f, 120f, stage);
            at.rightHover = Point("rightHover", 380f, 120f, stage);
            birdro.stageLocations = at;
        }

        /// <summary>
        /// Hiron has Jaco's speeds and limits, but one center hook, no jab box, and the omega blast
        /// as its shot.
        /// </summary>
        static void Hiron()
        {
            Play.Room();
            var body = Boss("Hiron", new Vector3(380f, 30f), "Hiron", 8f);
            var hiron = body.gameObject.AddComponent<HironLogic>();
            var stage = Build.Obj("StagePoints").transform;
            hiron.arcadeBody = body;
            hiron.walkSpeed = 150f;
            hiron.toEdgeSpeed = 160f;
            hiron.stompSpeed = 300f;
            hiron.stompHeight = 120f;
            hiron.stunTime = 0.9f;
            hiron.sideToSideTime = 1.5f;
            hiron.centerHooks = new List<Transform> { Point("HookCenter", 240f, 130f, stage) };
            hiron.stageLeftLimit = Point("StageLeftLimit", 40f, 30f, stage);
            hiron.stageRightLimit = Point("StageRightLimit", 440f, 30f, stage);
            hiron.voiceClip = new AudioClip { name = "HironVoice" };
            hiron.omegaBlast = Resources.Load<LinearProjectile>(OmegaBlast);
        }

        static void PeakMaster()
        {
            // A raised room: floor row 19 (top at y 320), walls at x 0 and 464 up to row 31.
            var player = Play.Common(new Vector3(56f, 328f));
            var map = Object.FindObjectOfType<tk2dTileMap>();
            // With 16-unit tiles, 30 columns span the 480-wide room, and 34 rows leave space above
            // the raised floor.
            map.width = 30;
            map.height = 34;
            // Row 19 covers y 304..320; walls fill columns 0 (x 0..16) and 29 (x 464..480) from
            // row 19 through row 31.
            for (int x = 0; x < 30; x++) map.SetTile(x, 19, 0, 0);
            for (int y = 19; y < 32; y++) { map.SetTile(0, y, 0, 0); map.SetTile(29, y, 0, 0); }
            map.Build();
            // The camera stops at the room's 480 width.
            player.cameraFollow.hasWorldLimits = true;
            player.cameraFollow.worldLimitsWidth = 480f;

            // The boss and the player (y 328) spawn just above the floor top at 320.
            var body = Boss("PeakMaster", new Vector3(380f, 334f), "PeakMaster", 8f);
            var peak = body.gameObject.AddComponent<PeakMasterLogic>();
            var stage = Build.Obj("StagePoints").transform;
            peak.arcadeBody = body;
            peak.voiceClip = new AudioClip { name = "PeakMasterVoice" };
            peak.peakMasterBlast = Resources.Load<LinearProjectile>(PeakBlast);
            // The three swipe boxes grow from 20 x 16 to 28 x 20, all 16 units ahead of the boss's
            // spawn x.
            peak.firstSwipe = Build.Add<BoxCollisionMask>("FirstSwipe", new Vector3(396f, 334f), body.spriteGroup.transform, b => b.size = new Vector2(20f, 16f));
            peak.secondSwipe = Build.Add<BoxCollisionMask>("SecondSwipe", new Vector3(396f, 334f), body.spriteGroup.transform, b => b.size = new Vector2(24f, 16f));
            peak.lastSwipe = Build.Add<BoxCollisionMask>("LastSwipe", new Vector3(396f, 334f), body.spriteGroup.transform, b => b.size = new Vector2(28f, 20f));
            // The beam line and its two caps sit under StagePoints at the default position.
            peak.beamBlast = Build.Add<LineRenderer>("BeamBlast", default, stage);
            peak.beamStartCap = Build.Add<tk2dSprite>("BeamStartCap", default, stage).gameObject;
            peak.beamEndCap = Build.Add<tk2dSprite>("BeamEndCap", default, stage).gameObject;
            var at = new PeakMasteStageLocations();
            at.leftCorner = Point("LeftCorner", 48f, 334f, stage);
            at.rightCorner = Point("RightCorner", 432f, 334f, stage);
            at.center = Point("Center", 240f, 420f, stage);
            // Four shot points per side, 40 apart at y 330: left at 48, 88, 128, 168; right at
            // 432, 392, 352, 312.
            at.leftShots = new Transform[4];
            at.rightShots = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                at.leftShots[i] = Point("LeftShot" + i, 48f + 40f * i, 330f, stage);
                at.rightShots[i] = Point("RightShot" + i, 432f - 40f * i, 330f, stage);
            }
            peak.stageLocations = at;
        }

        /// <summary>
        /// Two zones (CameraBounds, each zone's bodies its children), a teleporter from A to B that starts the final
        /// act, the Eternity Knight in B, and the level helpers the editor scene keeps (rooms, bounds, a marker box).
        /// </summary>
        static void FinalArea()
        {
            var player = Play.Common(new Vector3(56f, 24f));
            var map = Object.FindObjectOfType<tk2dTileMap>();
            // 46 columns of 16 units give 736; zone A spans columns 0..19 and zone B columns
            // 25..44.
            map.width = 46;
            map.height = 14;
            for (int x = 0; x < 46; x++) map.SetTile(x, 0, 0, 0);
            // Walls in columns 0 and 19 bound zone A (x 0..320), and columns 25 and 44 bound zone
            // B (x 400..720); each is 12 rows, or 192 units, high. Columns 20..24 between them
            // belong to neither zone.
            foreach (int wall in new[] { 0, 19, 25, 44 })
                for (int y = 0; y < 12; y++) map.SetTile(wall, y, 0, 0);
            map.Build();

            var info = Build.Add<FinalAreaInfo>("FinalAreaInfo");
            var zoneA = Zone("ZoneA", 0f, info.transform);
            var zoneB = Zone("ZoneB", 400f, info.transform);
            info.cameraBounds = new List<CameraBounds> { zoneA, zoneB };

            // The arrival point lies in zone B just past its left wall, which ends at x 416. It is
            // not parented to zone B.
            var arrival = Build.Obj("ZoneBArrival", new Vector3(440f, 24f));
            arrival.AddComponent<DrawCubeWireFrame>().size = new Vector3(16f, 16f, 0f);
            // The teleporter is a child of zone A with gravity 0, standing at x 280, left of the
            // wall that starts at 304.
            var tp = Body(Build.Obj("Teleporter", new Vector3(280f, 30f), zoneA.transform), "Effects", new Vector2(16f, 28f), 1f, 0f);
            tp.tag = "Teleporter";
            tp.unkillable = true;
            tp.isStatic = true;
            var tc = tp.gameObject.AddComponent<TeleporterComponent>();
            tc.destination = arrival;
            tc.tackFinalAct = true;

            // The knight is placed in zone B, well right of the arrival point.
            Knight(new Vector3(620f, 30f), zoneB.transform);

            Build.Add<VisualRoom>("RoomA", new Vector3(3f, 5f), null, r => { r.width = 20; r.height = 12; r.color = Color.cyan; });
            Build.Add<VisualRoom>("RoomB", new Vector3(400f, 0f), null, r => { r.width = 20; r.height = 12; r.color = Color.cyan; });
            Build.Add<DrawTilemapBounds>("TilemapBounds");
        }

        /// <summary>
        /// A 20 x 12 tile camera bound starting at x, under parent.
        /// </summary>
        static CameraBounds Zone(string name, float x, Transform parent)
        {
            return Build.Add<CameraBounds>(name, new Vector3(x, 0f), parent, b => { b.width = 20; b.height = 12; b.color = Color.green; });
        }

        /// <summary>The knight: its body, the sword and slash pivot, and the slash and thrust hitboxes (bodies that hurt on contact).</summary>
        static EternityKnight Knight(Vector3 pos, Transform zone)
        {
            // As a child of zone B, the knight belongs to that zone's bodies.
            var go = Build.Obj("EternityKnight", pos, zone);
            go.tag = "Boss";
            var body = Body(go, "EternityKnight", new Vector2(20f, 28f), 8f);
            var knight = go.AddComponent<EternityKnight>();
            knight.chaseSpeed = 90f;
            knight.jumpPower = 320f;
            knight.relocateSpeed = 160f;
            knight.thrustSpeed = 240f;
            knight.HolySword = Build.Add<tk2dSprite>("HolySword", pos + new Vector3(0f, 10f), go.transform).gameObject;
            knight.SlashPivot = Build.Obj("SlashPivot", pos, go.transform);
            // The slash hitbox is a child of the slash pivot, so it follows the pivot's transform;
            // the thrust hitbox follows the knight itself.
            knight.SlashHitbox = Hitbox("SlashHitbox", pos + new Vector3(18f, 4f), knight.SlashPivot.transform, new Vector2(24f, 24f));
            knight.ThrustHitbox = Hitbox("ThrustHitbox", pos + new Vector3(16f, 0f), go.transform, new Vector2(20f, 12f));
            knight.armorOn = Build.Add<ParticleSystem>("ArmorOn", pos, go.transform);
            knight.activateArmor = Build.Add<ParticleSystem>("ActivateArmor", pos, go.transform);
            knight.mainProjectile = Resources.Load<ShadowBallMainProjectile>(ShadowBall);
            return knight;
        }

        /// <summary>
        /// These hitboxes get an ArcadeBody with only a box, and no sprite group from Build.Body.
        /// Being static, unkillable and unstompable, they only hurt on contact.
        /// </summary>
        static GameObject Hitbox(string name, Vector3 pos, Transform parent, Vector2 size)
        {
            var go = Build.Obj(name, pos, parent);
            go.layer = Play.ENEMY;
            var body = go.AddComponent<ArcadeBody>();
            body.hitBox = Build.Add<BoxCollisionMask>("Box", pos, go.transform, b => b.size = size);
            body.unkillable = true;
            body.noStompable = true;
            body.noCollideTilemap = true;
            body.isStatic = true;
            return go;
        }
    }
}
