// Tests of loot, items and the vending machine, through the example's Room_Items.
using System.Linq;
using Example;
using Example.Scenes;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit tests that boot a scene through Host, drive it with key presses and frame runs, and then
/// check the StateDispatcher providers, scene objects and the text lines that Host.Dump prints.
/// </summary>
public class ItemsTests
{
    /// <summary>
    /// The area test at the end credits cash the same way, as credit * 100f, so 80 becomes 8000.
    /// The shop tests subtract an offer's cost from this value, so they expect only this pickup to
    /// have been taken.
    /// </summary>
    const float PickupCash = 8000f; // the room's cash pickup: 80, credited times the cash multiplier
    /// <summary>
    /// Each access runs a fresh lookup, so after a new Boot this is the controller of the scene
    /// that was booted last.
    /// </summary>
    static PlayerController Player => Object.FindObjectOfType<PlayerController>();
    static AttributeProvider Attrs => StateDispatcher.playerUpgradeProvider.attributeProvider;
    static UsableItemProvider ItemsProvider => StateDispatcher.usableItemProvider;
    /// <summary>
    /// Drops components whose GameObject is inactive in the hierarchy, so loot that was taken or
    /// timed out (and so deactivated, as LootBlinksThenVanishes asserts) is not counted.
    /// </summary>
    static T[] Active<T>() where T : Component => Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
    /// <summary>
    /// Runtime drops are told apart from placed ones by the owner's uniqueId, so the cash counts
    /// below leave out the room's own pickup.
    /// </summary>
    static UniqueCollectable[] Dropped() => Active<UniqueCollectable>().Where(u => u.owner.uniqueId != "placed").ToArray(); // not the room's pickups
    /// <summary>
    /// Picks the active dummy within 12 units of that column's x in the Items layout, and returns
    /// null once it has been killed or deactivated, which the kill tests assert.
    /// </summary>
    static ArcadeBody Dummy(int column) => Active<ArcadeBody>().FirstOrDefault(b => b.name == "Dummy" && Mathf.Abs(b.transform.position.x - Items.At(column).x) < 12);

    /// <summary>Presses a key for `hold` frames (play reads keys before each fixed step; two frames always hold one), then releases it.</summary>
    static void Tap(KeyCode key, int hold = 2, int after = 0)
    {
        Host.Press(key);
        Host.Run(hold);
        Host.Release(key);
        // The `after` frames let the effect of the release play out before the caller asserts.
        Host.Run(after);
    }

    /// <summary>Holds Right until the player passes x.</summary>
    static void WalkTo(float x)
    {
        Host.Press(KeyCode.RightArrow);
        // The loop stops after 300 frames so a blocked walk cannot hang the test; if the player
        // falls short, the caller's asserts catch it.
        for (int i = 0; i < 300 && Player.transform.position.x < x; i++) Host.Run(1);
        Host.Release(KeyCode.RightArrow);
        // The 20 frames after the release let the player stop and let any pickup touched on the
        // way be credited.
        Host.Run(20);
    }

    static void Boot()
    {
        Host.Boot("Room_Items");
        // The 30 frames let the scene's start-up run before any input is sent.
        Host.Run(30);
    }

    [Fact]
    public void PunchedCrateReleasesLootThatIsTaken()
    {
        Boot();
        // A three-frame X is the punch that breaks the crate, and the ten frames after it give the
        // crate body time to be removed.
        Tap(KeyCode.X, 3, 10);
        Assert.DoesNotContain(Active<ArcadeBody>(), b => b.name == "Crate(Clone)");
        var loot = Dropped();
        Assert.True(loot.Length >= 4);
        // Every piece leaves the break moving upward, with positive vertical velocity.
        Assert.All(loot, l => Assert.True(l.GetComponent<ArcadeBody>().velocity.y > 0));
        // The loot gets 80 frames to settle. Walking to x 130 then takes the room pickup and the
        // loot, so cash must exceed 8000.
        Host.Run(80);
        WalkTo(130f);
        Assert.True(Attrs.GetRuntimeValue(AttributeProvider.CASH) > PickupCash);
        // After 200 more frames, every drop has been taken or has timed out, so no dropped
        // collectable is still active.
        Host.Run(200);
        Assert.Empty(Dropped());
    }

    [Fact]
    public void TakenGiantPunchIsUsedAndKillsTheDummy()
    {
        Boot();
        // Walking 4 units past the Giant Punch column takes it, which makes it the active item.
        WalkTo(Items.At(Items.GiantPunch).x + 4);
        Assert.Equal(UsableItemProvider.GIANT_PUNCH, ItemsProvider.ActiveItem());
        // C uses the held item. The dump then shows the use-item state and the item is spent.
        Tap(KeyCode.C, 2, 4);
        Assert.Contains("state PlayerUseItemState", Host.Dump());
        Assert.False(ItemsProvider.HasItem());
        // The punch gets 40 frames to reach the first dummy; Dummy returns null once the dummy is
        // gone.
        Host.Run(40);
        Assert.Null(Dummy(Items.Dummy1));
    }

    [Fact]
    public void MerchantShopBuysOnceAndCloses()
    {
        Boot();
        // X at x 112 opens the merchant's shop, and the 20 frames after the tap let it appear.
        WalkTo(112f);
        Tap(KeyCode.X, 3, 20);
        var shop = Object.FindObjectOfType<Mobile_VendingMachineUI>();
        var offers = shop.vendingMachine.vr.items;
        Assert.Equal(3, offers.Count);
        // While the shop is open, the game loop's blockUpdate is set; the tests read this as the
        // sign that play is held behind the UI.
        Assert.True(StateDispatcher.gameLoop.blockUpdate);
        // One Right moves the selection from slot 0 to slot 1. The panel then shows that offer's
        // name and its price padded to six digits, so a cost of 4500 prints as $004500.
        Tap(KeyCode.RightArrow, 2, 2);
        Assert.Contains("text VendItemName: " + offers[1].name, Host.Dump());
        Assert.Contains("text VendItemPrice: $" + offers[1].cost.ToString("000000"), Host.Dump());
        Tap(KeyCode.Return, 2, 2);
        Assert.True(offers[1].bought);
        // The cost is taken exactly: for example, 8000 less an offer costing 4500 leaves 3500.
        Assert.Equal(PickupCash - offers[1].cost, Attrs.GetRuntimeValue(AttributeProvider.CASH));
        Assert.False(shop.gameObject.activeSelf);
        Assert.False(StateDispatcher.gameLoop.blockUpdate);

        // The sold slot cannot be bought again; Back closes the shop.
        Host.Run(10);
        // Reopening returns the same shop object, which was only deactivated.
        Tap(KeyCode.X, 3, 20);
        Assert.True(shop.gameObject.activeSelf);
        // The sold slot's display box is off, and selecting it shows no item name. Return then
        // buys nothing: the shop stays open and cash is unchanged.
        Assert.False(shop.buyButtons[1].displayBox.enabled);
        Tap(KeyCode.RightArrow, 2, 2);
        Assert.Contains("text VendItemName: No Item Selected", Host.Dump());
        Tap(KeyCode.Return, 2, 2);
        Assert.True(shop.gameObject.activeSelf);
        Assert.Equal(PickupCash - offers[1].cost, Attrs.GetRuntimeValue(AttributeProvider.CASH));
        // Backspace closes the mobile shop without buying and clears blockUpdate.
        Tap(KeyCode.Backspace, 2, 2);
        Assert.False(shop.gameObject.activeSelf);
        Assert.False(StateDispatcher.gameLoop.blockUpdate);
    }

    [Fact]
    public void DesktopShopOpensFirstTimeBuysWithBackShowsSoldOutAndClosesWithAccept()
    {
        // The desktop room uses VendingMachineUI instead of the mobile UI, and after X it needs 45
        // frames before the shop is open.
        Host.Boot("Room_Items_Desktop");
        Host.Run(30);
        WalkTo(112f);
        Tap(KeyCode.X, 3, 45);
        var shop = Object.FindObjectOfType<VendingMachineUI>();
        var offers = shop.vendingMachine.vr.items;
        Assert.True(StateDispatcher.gameLoop.blockUpdate);
        // Opening the shop plays the VendingMachine one-shot sound.
        Assert.Equal("VendingMachine", StateDispatcher.audioManager.sounds.lastOneShot.name);
        // On desktop, Down moves the selection to slot 1 and Backspace buys it, closing the shop
        // in the same step.
        Tap(KeyCode.DownArrow, 2, 2);
        Tap(KeyCode.Backspace, 2, 2);
        Assert.True(offers[1].bought);
        Assert.Equal(PickupCash - offers[1].cost, Attrs.GetRuntimeValue(AttributeProvider.CASH));
        Assert.False(shop.gameObject.activeSelf);

        Host.Run(10);
        Tap(KeyCode.X, 3, 45);
        Assert.True(shop.gameObject.activeSelf);
        // The sold slot's name line reads SOLD OUT.
        Assert.Contains("text ItemName1: SOLD OUT", Host.Dump());
        // Return closes the desktop shop, which is the reverse of the mobile keys.
        Tap(KeyCode.Return, 2, 2);
        Assert.False(shop.gameObject.activeSelf);
        Assert.False(StateDispatcher.gameLoop.blockUpdate);
    }

    [Theory]
    [InlineData(0.5f, 5, 0)]
    [InlineData(-0.5f, 0, 5)]
    public void DropLootGemShareFollowsTheShift(float shift, int gems, int cash)
    {
        Boot();
        StateDispatcher.gameModeProvider.currentStage = 3; // a boss stage: no drop rate, always an item
        StateDispatcher.DropLoot(Items.At(6), 5, shift);
        // Gems are counted among all active collectables, because the 0 expected at -0.5 shows the
        // room places none. Cash is counted only among the drops, so the room's own pickup is left
        // out.
        Assert.Equal(gems, Active<UniqueCollectable>().Count(u => u.key == "gems"));
        Assert.Equal(cash, Dropped().Count(u => u.key == "cash"));
        // Besides the currency, exactly one item with useCurrent false drops.
        Assert.Single(Active<ItemCollectable>().Where(i => !i.useCurrent));
    }

    [Theory]
    [InlineData(149f, 2f, 14900f)]
    [InlineData(151f, 3f, 100f)]
    public void CashMeterGivesALifePast15000(float credit, float lives, float meter)
    {
        Boot();
        Attrs.Cash = credit;
        Assert.Equal(lives, Attrs.GetRuntimeValue(AttributeProvider.LIVES));
        Assert.Equal(meter, Attrs.GetRuntimeValue(AttributeProvider.CASH_LIFE));
    }

    [Fact]
    public void LootBlinksThenVanishes()
    {
        Boot();
        StateDispatcher.DropGemLoot(Items.At(25), 1);
        var gem = Active<UniqueCollectable>().Single(u => u.key == "gems");
        var sprite = gem.GetComponent<ArcadeBody>().spriteGroup;
        // The gem still shows after 110 frames. In the next 40 frames its sprite is off in at
        // least one frame, and 40 frames after that the gem object is gone.
        Host.Run(110);
        Assert.True(sprite.activeSelf);
        bool blinked = false;
        // The sprite is checked on every frame because an off phase can be shorter than the
        // window.
        for (int i = 0; i < 40; i++) { Host.Run(1); blinked |= !sprite.activeSelf; }
        Assert.True(blinked);
        Host.Run(40);
        Assert.False(gem.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LootThatVanishedMidBlinkIsSeenWhenDroppedAgain(bool item)
    {
        Boot();
        StateDispatcher.gameModeProvider.currentStage = 3; // a boss stage: an item always drops
        // The same drop is made twice at the same spot, and the asserts below expect the first
        // drop's object to come back.
        System.Action drop = () => { if (item) StateDispatcher.DropLoot(Items.At(25), 0, 0f); else StateDispatcher.DropGemLoot(Items.At(25), 1); };
        drop();
        Component loot = item ? Active<ItemCollectable>().Single(i => !i.useCurrent) : Active<UniqueCollectable>().Single(u => u.key == "gems");
        var sprite = loot.GetComponent<ArcadeBody>().spriteGroup;
        // The loop runs until the loot vanishes, for at most 400 frames. Its sprite is then off,
        // as it is during a blink.
        for (int i = 0; i < 400 && loot.gameObject.activeSelf; i++) Host.Run(1);
        Assert.False(sprite.activeSelf);
        drop();
        // The second drop shows that same object again, and its sprite must be on, not left in the
        // blink's off phase.
        Assert.True(loot.gameObject.activeSelf);
        Assert.True(sprite.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LootFliesToThePlayerFromAfarOnlyWithTheMagnet(bool magnet)
    {
        Boot();
        // CASH_CHARM is taken as the held item that draws loot in.
        if (magnet) ItemsProvider.PickUpItem(UsableItemProvider.CASH_CHARM);
        StateDispatcher.DropGemLoot(Items.At(25), 1);
        var gem = Active<UniqueCollectable>().Single(u => u.key == "gems");
        Host.Run(120);
        // With the charm, after 120 frames the gem must be taken (inactive) or within 30 units of
        // the player; without it, neither may hold.
        Assert.Equal(magnet, !gem.gameObject.activeSelf || Vector3.Distance(gem.transform.position, Player.transform.position) < 30);
    }

    [Fact]
    public void TakingAnItemWhileHoldingOneThrowsTheOldOneOut()
    {
        Boot();
        Host.Run(30);
        ItemsProvider.PickUpItem(UsableItemProvider.JETPACK);
        // The player starts 20 units left of the Giant Punch, so the walk runs into it.
        Player.transform.position = Items.At(Items.GiantPunch) + Vector3.left * 20;
        WalkTo(Items.At(Items.GiantPunch).x);
        Assert.Equal(UsableItemProvider.GIANT_PUNCH, ItemsProvider.ActiveItem());
        var thrown = Active<ItemCollectable>().Single(i => i.itemKey == UsableItemProvider.JETPACK);
        // The jetpack it replaces is thrown out as an item collectable and lands more than 20
        // units past the punch column.
        Assert.True(thrown.transform.position.x > Items.At(Items.GiantPunch).x + 20);
    }

    [Theory]
    [InlineData(UsableItemProvider.HP_POTION, "PlayerUseItemState", false)]
    [InlineData(UsableItemProvider.JUMP, "PlayerUseItemState", false)]
    [InlineData(UsableItemProvider.SWORD_SWIPE, "PlayerUseItemState", false)]
    [InlineData(UsableItemProvider.THROW_AXES, "PlayerUseItemState", true)]
    [InlineData(UsableItemProvider.AIR_DASH, "PlayerAirDashState", true)]
    [InlineData(UsableItemProvider.JETPACK, "PlayerJetPackState", true)]
    public void UsingAnItemDoesWhatItSays(string item, string state, bool kept)
    {
        Boot();
        // HP is set to 2 so the potion has room to heal up to 3.
        Attrs.SetIn(AttributeProvider.HP, 2f);
        ItemsProvider.PickUpItem(item);
        Player.transform.position += Vector3.up * 80; // in the air, where the boosts are meant
        Host.Run(3);
        Vector3 before = Player.transform.position;
        Tap(KeyCode.C, 2, 2);
        Assert.Contains("state " + state, Host.Dump());
        Assert.Equal(kept, ItemsProvider.HasItem(item));
        Host.Run(item == UsableItemProvider.AIR_DASH ? 24 : 6); // the dash starts with a 0.3 s hit-stop
        var p = Player;
        // Each case checks that item's effect after the wait above.
        switch (item)
        {
            case UsableItemProvider.HP_POTION: Assert.Equal(3f, Attrs.hp); break;
            case UsableItemProvider.JUMP:
            // Jump and jetpack must each lift the player more than 8 units within the six frames.
            case UsableItemProvider.JETPACK: Assert.True(p.transform.position.y > before.y + 8); break;
            // The dash must carry the player more than 10 units to the right once the hit-stop has
            // passed.
            case UsableItemProvider.AIR_DASH: Assert.True(p.transform.position.x > before.x + 10); break;
            case UsableItemProvider.SWORD_SWIPE: Assert.Single(Active<SwordSwing>()); break;
            case UsableItemProvider.THROW_AXES:
                var axe = Active<LinearProjectile>().Single(l => l.name.StartsWith("ThrowAxes"));
                // The axe must be ahead of and above the point where the player stood before the
                // use.
                Assert.True(axe.transform.position.x > before.x && axe.transform.position.y > before.y);
                break;
        }
    }

    [Fact]
    public void HpPotionIsKeptAtFullHp()
    {
        Boot();
        ItemsProvider.PickUpItem(UsableItemProvider.HP_POTION);
        // At full HP the potion is not spent: it stays held and HP stays at 3.
        Tap(KeyCode.C, 2, 2);
        Assert.True(ItemsProvider.HasItem(UsableItemProvider.HP_POTION));
        Assert.Equal(3f, Attrs.hp);
    }

    [Theory]
    [InlineData(UsableItemProvider.ESCAPE_DOLL, 3f)]
    [InlineData(UsableItemProvider.FAST_MOVE, 2f)]
    [InlineData("", 2f)]
    public void AHitBreaksTheHeldItem(string item, float hp)
    {
        Boot();
        if (item.Length > 0) ItemsProvider.PickUpItem(item);
        Player.TakeDamage(Dummy(Items.Dummy1));
        Assert.Equal(hp, Attrs.hp);
        Assert.False(ItemsProvider.HasItem());
    }

    [Theory]
    [InlineData(UsableItemProvider.ONE_STOMP, -1f)]
    [InlineData("", 2f)]
    public void OneStompKillsWhatAStompOnlyHurts(string item, float life)
    {
        Boot();
        if (item.Length > 0) ItemsProvider.PickUpItem(item);
        var dummy = Dummy(Items.Dummy1);
        // With the one-stomp item the dummy's life ends at -1; without it, the same stomp leaves
        // it at 2.
        Player.HurtOther(dummy, 0);
        Assert.Equal(life, dummy.life);
    }

    [Fact]
    public void FastMoveRaisesTopSpeed()
    {
        Boot();
        float speed = Player.moveSpeed;
        ItemsProvider.PickUpItem(UsableItemProvider.FAST_MOVE);
        // Top speed rises by 20%, compared to three decimal places.
        Assert.Equal(speed * 1.2f, Player.moveSpeed, 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CapeHoversWhenOutOfJumps(bool cape)
    {
        Boot();
        if (cape) ItemsProvider.PickUpItem(UsableItemProvider.CAPE);
        Attrs.SetIn(AttributeProvider.JUMP_CHARGES, 0f);
        Player.transform.position += Vector3.up * 120;
        Host.Press(KeyCode.Z);
        Host.Run(30);
        // With the cape, holding Z when no jump charges are left makes the fall velocity exactly
        // -35 after 30 frames; without the cape it is something else.
        Assert.Equal(cape, Player.velocity.y == -35f);
    }

    [Theory]
    [InlineData(0, 2f, false, true)]
    [InlineData(1, 4f, false, false)]
    [InlineData(2, 2f, false, false)]
    public void ShopOffersFollowTheStageRules(int stage, float hp, bool medical, bool maxHp)
    {
        Boot();
        StateDispatcher.gameModeProvider.currentStage = stage;
        // HP above 3 needs the cap raised first, so LevelUp runs before SetIn.
        if (hp > 3) Attrs.LevelUp(AttributeProvider.HP);
        Attrs.SetIn(AttributeProvider.HP, hp);
        // A fresh VendingProvider builds its offers from the stage and HP just set.
        var vr = new VendingProvider().GetVendingRequest();
        Assert.Equal(3, vr.items.Count);
        Assert.Equal(medical, vr.items.Any(i => i.name == VendingProvider.HP_RECOVER));
        Assert.Equal(maxHp, vr.items.Any(i => i.name == VendingProvider.HP_UPGRADE));
    }

    [Fact]
    public void MedicalAndMaxHpOffersHeal()
    {
        Boot();
        var vp = new VendingProvider();
        Attrs.SetIn(AttributeProvider.CASH, 20000f);
        Attrs.SetIn(AttributeProvider.HP, 2f);
        // Recover costs 4500 and heals one point: cash goes from 20000 to 15500 and HP from 2 to
        // 3.
        vp.MedicalProcessor(new VendRequestItem("HpRecover") { cost = 4500 });
        Assert.Equal(3f, Attrs.hp);
        Assert.Equal(20000f - 4500, Attrs.GetRuntimeValue(AttributeProvider.CASH));
        // The max HP offer raises the cap to 4 and fills HP up to it.
        vp.MaxHpProcessor(new VendRequestItem("HairOil") { cost = 7000 });
        Assert.Equal(4f, Attrs.GetMaxValue(AttributeProvider.HP));
        Assert.Equal(4f, Attrs.hp);
    }

    // Crate loot, a held item and the merchant in the area scene (FullAreaGenerator, seed 3: the player drops in right of a crate and the merchant).
    static void BootArea()
    {
        // Seed 3 fixes the generated layout these tests rely on. The 20 frames of Right and the
        // 40-frame wait place the player by the crate and the merchant.
        Host.Boot("FullAreaGenerator", 3);
        Host.Press(KeyCode.RightArrow);
        Host.Run(20);
        Host.Release(KeyCode.RightArrow);
        Host.Run(40);
    }

    [Fact]
    public void AreaCrateLootIsTaken()
    {
        BootArea();
        // A short Left turns the player toward the crate before the punch.
        Tap(KeyCode.LeftArrow, 2, 8);
        Tap(KeyCode.X, 3, 20);
        Assert.Null(Object.FindObjectsOfType<Breakable>().FirstOrDefault(b => b.name.StartsWith("Crate") && b.transform.position.x < 300));
        // No cash is credited until the loot is reached; 95 frames of Right take it, and cash
        // reads 2000.
        Assert.Equal(0f, Attrs.Cash);
        Host.Press(KeyCode.RightArrow);
        Host.Run(95);
        Host.Release(KeyCode.RightArrow);
        Assert.Equal(2000f, Attrs.Cash);
    }

    [Fact]
    public void AreaHeldGiantPunchFliesRight()
    {
        BootArea();
        ItemsProvider.PickUpItem(UsableItemProvider.GIANT_PUNCH);
        Tap(KeyCode.C, 2, 4);
        Assert.Contains("state PlayerUseItemState", Host.Dump());
        Assert.False(ItemsProvider.HasItem());
        Host.Run(20);
        // After 20 frames the punch is a projectile more than 40 units to the right of the player.
        Assert.Contains(Active<LinearProjectile>(), l => l.name.StartsWith("GiantPunch") && l.transform.position.x > Player.transform.position.x + 40);
    }

    [Theory]
    [InlineData(80f, true)]
    [InlineData(0f, false)]
    public void AreaMerchantSellsAnOfferOnlyForCashThatCoversIt(float credit, bool bought)
    {
        BootArea();
        if (credit > 0) Attrs.Cash = credit; // as a taken cash pickup credits it: 8000, enough for any offer
        Host.Press(KeyCode.LeftArrow);
        // The player walks left until x is 285 or less, where X opens the shop.
        for (int i = 0; i < 200 && Player.transform.position.x > 285; i++) Host.Run(1);
        Host.Release(KeyCode.LeftArrow);
        Tap(KeyCode.X, 3, 20);
        var shop = Object.FindObjectOfType<Mobile_VendingMachineUI>();
        Assert.True(StateDispatcher.gameLoop.blockUpdate);
        var offer = shop.vendingMachine.vr.items[1];
        Tap(KeyCode.RightArrow, 2, 2);
        Assert.Contains("text VendItemPrice: $" + offer.cost.ToString("000000"), Host.Dump());
        // The price shows green when the cash covers the cost and red otherwise.
        Assert.Equal(bought ? Color.green : Color.red, shop.itemPrice.color);
        Tap(KeyCode.Return, 2, 2);
        Assert.Equal(bought, offer.bought);
        // With 8000 cash the cost is taken and the buy closes the shop. With no cash nothing is
        // bought, and the shop stays open with blockUpdate still set.
        Assert.Equal(bought ? credit * 100f - offer.cost : 0f, Attrs.Cash);
        Assert.Equal(!bought, StateDispatcher.gameLoop.blockUpdate);
    }
}
