// Loot, items and the vending machine: the merchant prefab of every area and the room Room_Items that holds them.
using System.Collections.Generic;
using UnityEngine;

namespace Example.Scenes
{
    /// <summary>
    /// Room_Items, left to right: the player (column 3), a crate, a cash pickup (8000: enough for any offer), the
    /// merchant, an item pickup (giant punch), an extra-life pickup, a dummy, an item pickup (fast move) and a second
    /// dummy. The room starts a fresh run first (the providers soft reset, stage 0: no cash), as the title screen does.
    /// </summary>
    public static class Items
    {
        public static readonly string[] Areas = { "NegaJail", "Aviary", "Hell", "UltraLight" };
        public const int Crate = 5, Cash = 7, Merchant = 9, GiantPunch = 13, ExtraLife = 16, Dummy1 = 20, FastMove = 28, Dummy2 = 33;

        /// <summary>The centre of tile column `column`, one row above the floor.</summary>
        public static Vector3 At(int column) => new Vector3(column * 16 + 8, 24f);

        public static void Register()
        {
            foreach (var area in Areas) Engine.Prefab("Enemies/" + area + "/VendingMachine", MerchantPrefab);

            Build.Scene("Room_Items", ItemsRoom);
            Build.Scene("Room_Items_Desktop", () =>
            {
                ItemsRoom();
                DesktopShop();
            });
        }

        static void ItemsRoom()
        {
            NewRun();
            Play.Room(40);
            Object.Instantiate(Resources.Load<GameObject>("BreakBoxes/Crate"), At(Crate), Quaternion.identity);
            PlacedLoot("cash", 80f, At(Cash));
            Object.Instantiate(Resources.Load<GameObject>("Enemies/NegaJail/VendingMachine"), At(Merchant), Quaternion.identity);
            PlacedItem(UsableItemProvider.GIANT_PUNCH, At(GiantPunch));
            PlacedLoot(AttributeProvider.LIVES, 1f, At(ExtraLife));
            Dummy(At(Dummy1));
            PlacedItem(UsableItemProvider.FAST_MOVE, At(FastMove));
            Dummy(At(Dummy2));
        }

        /// <summary>The desktop shop (VendingMachineUI, read from the keys) in place of the mobile one under the UI.</summary>
        static void DesktopShop()
        {
            var ui = Object.FindObjectOfType<UIAdapter>();
            Object.Destroy(ui.GetComponentInChildren<Mobile_VendingMachineUI>(true).gameObject);
            var shop = Build.Add<VendingMachineUI>("DesktopVendingUI", default, ui.transform);
            shop.itemNameLabel = Build.Text("VendItemName", "", default, shop.transform);
            shop.itemDescriptionLabel = Build.Text("VendItemDescription", "", default, shop.transform);
            shop.playerCash = Build.Text("VendCash", "", default, shop.transform);
            shop.costLabel = Build.Text("VendCost", "", default, shop.transform);
            shop.selector = Build.Obj("Selector", default, shop.transform);
            shop.items = new List<tk2dUIItem>();
            shop.itemNames = new List<tk2dTextMesh>();
            for (int i = 0; i < 3; i++)
            {
                var item = Build.Add<tk2dUIItem>("Item" + i, new Vector3(0f, -20f * i), shop.transform);
                shop.items.Add(item);
                shop.itemNames.Add(Build.Text("ItemName" + i, "", default, item.transform));
            }
            shop.gameObject.SetActive(false);
        }

        /// <summary>The run as the title screen starts it (StateDispatcher.StartNewGame without its scene load).</summary>
        static void NewRun()
        {
            StateDispatcher.Init();
            StateDispatcher.ResetSystems();
        }

        /// <summary>A loot pickup set in the room (cash is credited times the cash multiplier, 100): it stays until taken.</summary>
        static void PlacedLoot(string key, float value, Vector3 pos)
        {
            var loot = Object.Instantiate(Resources.Load<UniqueCollectable>(StateDispatcher.CASH_PREFAB), pos, Quaternion.identity);
            loot.key = key;
            loot.float_variable = value;
            loot.disappearTime = 600f;
            loot.SetOwner(new SpawnEmployee("placed", loot));
        }

        /// <summary>An item pickup set in the room: it keeps its key (useCurrent) and stays until taken.</summary>
        static void PlacedItem(string key, Vector3 pos)
        {
            var item = Object.Instantiate(Resources.Load<ItemCollectable>(StateDispatcher.ITEM_PREFAB), pos, Quaternion.identity);
            item.useCurrent = true;
            item.itemKey = key;
            item.disappearTime = 600f;
            item.SetOwner(new SpawnEmployee("placed", item));
        }

        /// <summary>A still body with 3 life that hurts the player on touch.</summary>
        static void Dummy(Vector3 pos)
        {
            var go = Build.Obj("Dummy", pos);
            go.layer = Play.ENEMY;
            var body = Build.Body(go, new Vector2(16f, 16f), 300f);
            body.life = 3f;
            body.isStatic = true;
        }

        /// <summary>The merchant: a still, untouchable body tagged Merchant, standing on the tile it is placed in.</summary>
        static void MerchantPrefab(GameObject go)
        {
            go.tag = "Merchant";
            go.layer = Play.ENEMY;
            var body = Build.Body(go, new Vector2(24f, 32f), 0f);
            body.collisionBox.transform.localPosition = new Vector3(0f, 8f);
            body.maxVelocity = Vector3.zero;
            body.unkillable = true;
            body.noStompable = true;
            body.isStatic = true;
            body.noCollideTilemap = true;
            body.dealDamage = 0;
            go.AddComponent<VendingMachine>();
        }
    }
}
