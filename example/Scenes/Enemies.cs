// The enemy prefabs (Enemies/<Area>/<Name>, as the area templates name them), their shots and boomerang, and one small test room per enemy (Room_<Name>) and for the crates (Room_Crate).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example.Scenes
{
    /// <summary>
    /// Every enemy is an ArcadeBody on the ENEMY layer with a collision box and a hit box, a sprite group holding
    /// the sprite and its animator (clip table = the enemy's name, death clip "&lt;Name&gt;Die"), and its script.
    /// Walkers fall at 450; the bird, the dropper and the spikes set their own.
    /// </summary>
    public static class Enemies
    {
        public const string MultiShot = "Projectiles/Enemies/MultiShot", GunShot = "Projectiles/Enemies/GunShot",
            Boomerang = "Projectiles/Enemies/KraboBoomerang";

        /// <summary>The enemies each area's templates use (VendingMachine is the loot helper's).</summary>
        public static readonly Dictionary<string, string[]> Areas = new Dictionary<string, string[]>
        {
            { "NegaJail", new[] { "ShieldFerg", "PunchGrunt", "Hopper", "Murtle", "Spikes" } },
            { "Aviary", new[] { "SwiftBird", "Krabo", "Hopper", "QuickDropper", "Spikes" } },
            { "Hell", new[] { "Kalpo", "GunMinistrel", "SpinHead", "MultiShotBot", "Spikes" } },
            { "UltraLight", new[] { "ShieldFerg", "GunMinistrel", "RodMinister", "MultiShotBot", "Spikes" } },
        };

        /// <summary>The first area path holding the named enemy.</summary>
        public static string PathOf(string name) => "Enemies/" + Areas.First(a => a.Value.Contains(name)).Key + "/" + name;

        static Vector3 Tile(int x, int y) => new Vector3(16 * x + 8, 16 * y + 8);

        public static void Register()
        {
            Shot(MultiShot, 110f);
            Shot(GunShot, 140f);
            Engine.Prefab(Boomerang, go =>
            {
                // Unkillable: the punch passes over it, a touch still hurts. It flies through the tiles.
                var body = Body(go, null, new Vector2(10f, 10f), 1f, 0f);
                body.unkillable = true;
                body.noStompable = true;
                body.noCollideTilemap = true;
            });

            foreach (var area in Areas)
                foreach (string name in area.Value)
                    Engine.Prefab("Enemies/" + area.Key + "/" + name, kinds[name]);

            // The player's root collider: GunMinistrel and RodMinister find the player with an OverlapBox on its layer.
            Play.extras.Add(() =>
            {
                var pc = Object.FindObjectOfType<PlayerController>();
                if (pc != null && pc.GetComponent<BoxCollider2D>() == null) pc.gameObject.AddComponent<BoxCollider2D>().size = pc.collisionBox.size;
            });

            // Rooms 12 tiles wide (walls at columns 0 and 11), the player at column 3.
            Room("Hopper", Tile(8, 1));
            Room("Kalpo", Tile(8, 1));
            Room("Krabo", Tile(8, 1));
            Room("Murtle", Tile(8, 1));
            Room("PunchGrunt", Tile(8, 1));
            Room("QuickDropper", new Vector3(64f, 136f));
            Room("RodMinister", Tile(8, 1));
            Room("ShieldFerg", Tile(8, 1));
            Room("SpinHead", Tile(8, 1));
            Room("SwiftBird", new Vector3(136f, 26f));
            // On a ledge, so its down-left shot meets the player.
            Room("MultiShotBot", Tile(8, 6), 5);
            Room("GunMinistrel", Tile(8, 1));
            Room("Spikes", new Vector3(88f, 20f));
            Build.Scene("Room_Crate", () =>
            {
                Play.Room(12);
                // A ledge above the player's reach: a crate there is knocked away before it breaks.
                var map = Object.FindObjectOfType<tk2dTileMap>();
                for (int x = 5; x < 8; x++) map.SetTile(x, 3, 0, 0);
                map.Build();
                Object.Instantiate(Resources.Load<GameObject>("BreakBoxes/GemCrate"), Tile(6, 4), Quaternion.identity);
                Object.Instantiate(Resources.Load<GameObject>("BreakBoxes/Crate"), Tile(9, 1), Quaternion.identity);
            });
        }

        static void Room(string name, Vector3 pos, int ledgeRow = 0) => Build.Scene("Room_" + name, () =>
        {
            Play.Room(12);
            if (ledgeRow > 0)
            {
                var map = Object.FindObjectOfType<tk2dTileMap>();
                map.SetTile((int)pos.x / 16, ledgeRow, 0, 0);
                map.Build();
            }
            Object.Instantiate(Resources.Load<GameObject>(PathOf(name)), pos, Quaternion.identity);
        });

        static readonly Dictionary<string, Action<GameObject>> kinds = new Dictionary<string, Action<GameObject>>
        {
            { "Hopper", go =>
            {
                var h = go.AddComponent<Hopper>();
                h.arcadeBody = Body(go, "Hopper", new Vector2(14f, 14f), 3f);
                h.walkSpeed = 40f;
                h.jumpPower = 160f;
            } },
            { "Kalpo", go =>
            {
                var k = go.AddComponent<Kalpo>();
                k.arcadeBody = Body(go, "Kalpo", new Vector2(14f, 14f), 3f);
                k.spriteGroup = k.arcadeBody.spriteGroup;
                k.walkAnime = "KalpoWalk";
                k.stunAnime = "KalpoStun";
                k.dieAnime = "KalpoDie";
                k.attackAnime = "KalpoAttack";
                k.walkSpeed = 25f;
                k.runSpeed = 90f;
                k.chaseDistance = 96f;
            } },
            { "Krabo", go =>
            {
                // The body first: Krabo's Awake adds to its onUpdate.
                var body = Body(go, "Krabo", new Vector2(16f, 14f), 3f);
                var k = go.AddComponent<Krabo>();
                k.arcadeBody = body;
                k.spriteGroup = body.spriteGroup;
                k.boomerang = Resources.Load<ArcadeBody>(Boomerang);
                k.boomSpeed = 120f;
                k.activationDistance = 160f;
            } },
            { "Murtle", go =>
            {
                var m = go.AddComponent<Murtle>();
                m.arcadeBody = Body(go, "Murtle", new Vector2(16f, 12f), 3f);
                m.walkSpeed = 25f;
            } },
            { "PunchGrunt", go =>
            {
                var g = go.AddComponent<PunchGrunt>();
                g.arcadeBody = Body(go, "PunchGrunt", new Vector2(14f, 16f), 3f);
                g.spriteGroup = g.arcadeBody.spriteGroup;
                g.idleAnime = "PunchGruntIdle";
                g.punchAnime = "PunchGruntPunch";
                g.dieAnime = "PunchGruntDie";
                g.detectDistance = 96f;
                g.moveSpeed = 110f;
                g.attackDelay = 0.5f;
            } },
            { "QuickDropper", go =>
            {
                var q = go.AddComponent<QuickDropper>();
                q.arcadeBody = Body(go, "QuickDropper", new Vector2(14f, 14f), 3f);
                q.dropSpeed = -240f;
            } },
            { "RodMinister", go =>
            {
                var r = go.AddComponent<RodMinister>();
                r.arcadeBody = Body(go, "RodMinister", new Vector2(14f, 16f), 3f);
                r.spriteGroup = r.arcadeBody.spriteGroup;
                r.Rod = Build.Obj("Rod", new Vector3(6f, 2f), r.spriteGroup.transform);
                r.playerDetectArea = DetectArea(r.spriteGroup.transform);
                r.playerMask = 1 << Play.PLAYER;
                r.activationArea = 240f;
                r.walkSpeed = 30f;
                r.chargeSpeed = 100f;
            } },
            { "ShieldFerg", go =>
            {
                var f = go.AddComponent<ShieldFerg>();
                f.arcadeBody = Body(go, "ShieldFerg", new Vector2(14f, 16f), 3f);
                f.walkSpeed = 30f;
            } },
            { "SpinHead", go =>
            {
                var s = go.AddComponent<SpinHead>();
                s.arcadeBody = Body(go, "SpinHead", new Vector2(14f, 14f), 3f);
                s.spriteGroup = s.arcadeBody.spriteGroup;
                s.walkSpeed = 60f;
                s.activationDistance = 128f;
            } },
            { "SwiftBird", go =>
            {
                var b = go.AddComponent<SwiftBird>();
                b.arcadeBody = Body(go, "SwiftBird", new Vector2(14f, 10f), 3f, 0f);
                b.spriteGroup = b.arcadeBody.spriteGroup;
                b.walkSpeed = 50f;
                b.activationDistance = 160f;
            } },
            { "MultiShotBot", go =>
            {
                var m = go.AddComponent<MultiShotBot>();
                Body(go, "MultiShotBot", new Vector2(16f, 16f), 3f).isStatic = true;
                m.launchSpot = Build.Obj("LaunchSpot", new Vector3(0f, 4f), go.transform);
                m.linearProjectile = Resources.Load<LinearProjectile>(MultiShot);
                m.idleAnime = "MultiShotBotIdle";
                m.shootAnime = "MultiShotBotShoot";
                m.dieAnime = "MultiShotBotDie";
            } },
            { "GunMinistrel", go =>
            {
                var g = go.AddComponent<GunMinistrel>();
                g.arcadeBody = Body(go, "GunMinistrel", new Vector2(14f, 16f), 3f);
                g.spriteGroup = g.arcadeBody.spriteGroup;
                g.Rod = Build.Obj("Rod", new Vector3(6f, 2f), g.spriteGroup.transform);
                g.playerDetectArea = DetectArea(g.spriteGroup.transform);
                g.playerMask = 1 << Play.PLAYER;
                g.activationArea = 240f;
                g.walkSpeed = 30f;
                var launcher = go.AddComponent<FowardLauncher>();
                launcher.LaunchSpot = Build.Obj("LaunchSpot", new Vector3(10f, 2f), g.spriteGroup.transform);
                launcher.projectile = Resources.Load<LinearProjectile>(GunShot);
            } },
            { "Spikes", go =>
            {
                // Hurts only a player falling onto it (PlayerController.TakeDamage reads the "spike" tag); never hurt.
                var body = Body(go, null, new Vector2(16f, 8f), 1f, 0f);
                go.tag = "spike";
                body.unkillable = true;
                body.noStompable = true;
                body.isStatic = true;
                body.noCollideTilemap = true;
                body.explosion = string.Empty;
            } },
        };

        /// <summary>
        /// The body: collision box, hit box a little smaller, sprite group with sprite and animator; life, gravity,
        /// the MainExplosion effect, ground mask, and the death clip set in the prefab (a hidden serialized field that
        /// scripts reading dieAnime overwrite at Start).
        /// </summary>
        static ArcadeBody Body(GameObject go, string table, Vector2 size, float life, float gravity = 450f)
        {
            go.layer = Play.ENEMY;
            var body = Build.Body(go, size, gravity, table);
            body.life = life;
            body.explosion = "MainExplosion";
            body.hitBox = Build.Add<BoxCollisionMask>("HitBox", default, go.transform, b => b.size = size - new Vector2(2f, 2f));
            if (table != null) body.deathAnime = table + "Die";
            return body;
        }

        /// <summary>The box ahead of a minister (under its mirrored sprite group) in which it notices the player.</summary>
        static BoxCollider2D DetectArea(Transform group)
        {
            var area = Build.Add<BoxCollider2D>("PlayerDetectArea", new Vector3(44f, 0f), group, c => c.size = new Vector2(72f, 32f));
            area.gameObject.layer = Play.ENEMY;
            return area;
        }

        /// <summary>An enemy shot: weightless, unkillable (the punch passes over it), flies through tiles until
        /// LinearProjectile ends it on a solid tile, a hit on the player or its lifetime.</summary>
        static void Shot(string path, float speed)
        {
            Engine.Prefab(path, go =>
            {
                var body = Body(go, null, new Vector2(6f, 6f), 1f, 0f);
                body.unkillable = true;
                body.noStompable = true;
                body.noCollideTilemap = true;
                body.isConsumable = true;
                body.explosion = string.Empty;
                var shot = go.AddComponent<LinearProjectile>();
                shot.speed = speed;
                shot.lifeTime = 2f;
            });
        }
    }
}
