// The area scene FullAreaGenerator (the generator builds the current stage around the play base) and its prefabs: loot, the exit, the crates.
using UnityEngine;

namespace Example.Scenes
{
    /// <summary>
    /// Registers the FullAreaGenerator scene, which is the common play setup with the player at
    /// (56, 40) plus a generator object, along with the prefabs for loot, the exit and three
    /// crates. The three loot prefabs share an 8 x 8 consumable, unkillable body on the loot layer
    /// with gravity 300. They differ only in the component added by the kind callback: a
    /// collectable keyed "cash" with value 10, one keyed "gems" with value 1, or an item
    /// collectable holding the child sprite. The exit is a static, unkillable 24 x 32 body tagged
    /// Exit that skips tilemap collision. Each crate is a static 16 x 16 body with life 2 that
    /// deals no damage, can be stomped, and has Breakable drop the given count of cash or gems.
    /// </summary>
    public static class Area
    {
        public static void Register()
        {
            Build.Scene("FullAreaGenerator", () =>
            {
                Play.Common(new Vector3(56f, 40f));
                Build.Add<GeneratorComponent>("Generator");
            });

            Loot(StateDispatcher.CASH_PREFAB, l => { var c = l.AddComponent<UniqueCollectable>(); c.key = "cash"; c.float_variable = 10f; });
            Loot(StateDispatcher.GEM_PREFAB, l => { var g = l.AddComponent<UniqueCollectable>(); g.key = "gems"; g.float_variable = 1f; });
            Loot(StateDispatcher.ITEM_PREFAB, l => l.AddComponent<ItemCollectable>().itemSprite = l.GetComponentInChildren<tk2dSprite>());

            Engine.Prefab(WorldObjectManifesto.EXIT, go =>
            {
                go.tag = "Exit";
                go.layer = Play.ENEMY;
                var body = Build.Body(go, new Vector2(24f, 32f), 0f, "Exit");
                body.unkillable = true;
                body.isStatic = true;
                body.noCollideTilemap = true;
            });

            Crate("Crate", "cash", 4);
            Crate("GemCrate", "gems", 3);
            Crate("ExpCrate", "gems", 6);
        }

        static void Loot(string path, System.Action<GameObject> kind)
        {
            Engine.Prefab(path, go =>
            {
                go.tag = "Collectable";
                go.layer = Play.LOOT;
                var body = Build.Body(go, new Vector2(8f, 8f), 300f, "");
                body.isConsumable = true;
                body.unkillable = true;
                kind(go);
            });
        }

        static void Crate(string name, string drop, int drops)
        {
            Engine.Prefab("BreakBoxes/" + name, go =>
            {
                // Passable: the player walks through a crate without harm; punches and stomps still break it.
                go.tag = "Passable";
                go.layer = Play.ENEMY;
                var body = Build.Body(go, new Vector2(16f, 16f), 300f, "");
                body.life = 2f;
                body.isStatic = true;
                body.noStompable = false;
                body.dealDamage = 0;
                body.explosion = "CrateBreak";
                var breakable = go.AddComponent<Breakable>();
                breakable.typeDrop = drop;
                breakable.drops = drops;
            });
        }
    }
}
