// Tests of the enemies and crates, each in its small room of the example (Room_<Name>).
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots each enemy's room, finds the enemy bodies by component or by clone name, and applies the
/// player's punch either through key presses or by calling HurtOther with kind 1 directly. After
/// running frames, the tests read life, stun, velocity, clips, the last sound played, whether
/// objects are active, loot, the player's hp and the enemy toll on the high score manager. Each
/// boot builds a new room, so Player and Hp are looked up on every read.
/// </summary>
public class EnemiesTests
{
    static PlayerController Player => Object.FindObjectOfType<PlayerController>();
    static float Hp => StateDispatcher.playerUpgradeProvider.attributeProvider.hp;

    /// <summary>
    /// Returns the ArcadeBody on the first object with a T component, so that object must carry
    /// both.
    /// </summary>
    static ArcadeBody Boot<T>(string room) where T : Component
    {
        Host.Boot("Room_" + room);
        return Object.FindObjectOfType<T>().GetComponent<ArcadeBody>();
    }

    /// <summary>What the player's punch does to a body it meets (PlayerController.HurtOther, kind 1).</summary>
    static void Punch(ArcadeBody body) => Player.HurtOther(body, 1);

    /// <summary>
    /// Matches instances by Unity's "(Clone)" suffix, so "Hopper" finds "Hopper(Clone)".
    /// </summary>
    static ArcadeBody[] Bodies(string name) => Object.FindObjectsOfType<ArcadeBody>().Where(b => b.name == name + "(Clone)").ToArray();

    [Theory]
    [InlineData("Hopper", "HopperStun", "HopperDie")]
    [InlineData("Kalpo", "KalpoStun", "KalpoDie")]
    [InlineData("Krabo", null, "KraboDie")]
    [InlineData("Murtle", "MurtleStun", "MurtleDie")]
    [InlineData("PunchGrunt", "PunchGruntIdle", "PunchGruntDie")]
    [InlineData("QuickDropper", null, "QuickDropperDie")]
    [InlineData("RodMinister", null, "RodMinisterDie")]
    [InlineData("ShieldFerg", null, "ShieldFergDie")]
    [InlineData("SpinHead", null, "SpinHeadDie")]
    [InlineData("SwiftBird", null, "SwiftBirdDie")]
    [InlineData("MultiShotBot", null, "MultiShotBotDie")]
    [InlineData("GunMinistrel", null, "GunMinistrelDie")]
    public void PunchStunsThenRecoversAndASecondPunchKillsWithClipExplosionSoundAndToll(string name, string stunClip, string dieClip)
    {
        Host.Boot("Room_" + name);
        var body = Bodies(name).Single();
        Host.Run(2);
        // The first punch stuns and leaves 1 life; a null stunClip skips the clip check.
        Punch(body);
        Assert.True(body.isStunned());
        Assert.Equal(1f, body.life);
        if (stunClip != null) Assert.Equal(stunClip, body.tk2dSpriteAnimator.CurrentClip.name);

        Host.Run(90);
        Assert.False(body.isStunned());

        // The second punch plays the die clip and the hurt sound; 12 frames later the body is dead
        // and inactive, the kill sound has played, an explosion exists and the toll is 1.
        Punch(body);
        Assert.Equal(dieClip, body.tk2dSpriteAnimator.CurrentClip.name);
        Assert.Equal("EnemyHurt", StateDispatcher.audioManager.sounds.lastOneShot.name);
        Host.Run(12);
        Assert.True(body.isDead);
        Assert.False(body.gameObject.activeSelf);
        Assert.Equal("EnemyKill", StateDispatcher.audioManager.sounds.lastOneShot.name);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "MainExplosion");
        Assert.Equal(1, Object.FindObjectOfType<HighScoreManager>().enemyToll);
    }

    [Fact]
    public void TouchingAStunnedEnemyIsHarmlessButTouchingItOnceRecoveredHurts()
    {
        var murtle = Boot<Murtle>("Murtle");
        Punch(murtle);
        // Touching the stunned Murtle leaves hp at 3; once it recovers, the same touch costs 1 hp
        // and plays Hurt.
        Player.transform.position = murtle.transform.position;
        Host.Run(3);
        Assert.Equal(3f, Hp);

        Host.Run(90);
        Player.transform.position = murtle.transform.position;
        Host.Run(3);
        Assert.Equal(2f, Hp);
        Assert.Equal("Hurt", Player.tkSpriteAnimator.CurrentClip.name);
    }

    [Fact]
    public void HopperHopsOffTheFloorAndFreezesAfterItsStun()
    {
        var hopper = Boot<Hopper>("Hopper");
        float top = 0f;
        // The highest y reached over 60 frames must exceed 40.
        for (int i = 0; i < 60; i++) { Host.Run(1); top = Mathf.Max(top, hopper.transform.position.y); }
        Assert.True(top > 40f, "top " + top);

        Punch(hopper);
        Host.Run(90);
        // After the stun ends, its x must not change over 30 frames.
        float x = hopper.transform.position.x;
        Host.Run(30);
        Assert.False(hopper.isStunned());
        Assert.Equal(x, hopper.transform.position.x);
    }

    [Fact]
    public void KalpoWindsUpThenChargesIntoThePlayer()
    {
        var kalpo = Boot<Kalpo>("Kalpo");
        // Kalpo stays still for the first 20 frames, then by frame 90 plays its attack clip and
        // the player is down to 2 hp.
        Host.Run(20);
        Assert.Equal(0f, kalpo.velocity.x);
        Host.Run(70);
        Assert.Equal("KalpoAttack", kalpo.tk2dSpriteAnimator.CurrentClip.name);
        Assert.Equal(2f, Hp);
    }

    [Fact]
    public void KraboBoomerangGoesOutHoldsAndComesBack()
    {
        var krabo = Boot<Krabo>("Krabo");
        ArcadeBody boom = null;
        // Waits up to 300 frames for the single boomerang to appear.
        for (int i = 0; i < 300 && boom == null; i++) { Host.Run(1); boom = Bodies("KraboBoomerang").SingleOrDefault(); }
        Assert.NotNull(boom);
        Assert.True(boom.velocity.x < 0f);
        Host.Run(30);
        float held = boom.transform.position.x;
        // Thirty frames after launch the boomerang hangs still 45 to 52 units left of Krabo; 40
        // frames later it is inactive and back on Krabo.
        Assert.Equal(Vector3.zero, boom.velocity);
        Assert.InRange(krabo.transform.position.x - held, 45f, 52f);
        Host.Run(40);
        Assert.False(boom.gameObject.activeSelf);
        Assert.Equal(krabo.transform.position, boom.transform.position);
    }

    [Fact]
    public void MurtleAndShieldFergWalkAndTurnAtTheWall()
    {
        var murtle = Boot<Murtle>("Murtle");
        Host.Run(60);
        Assert.Equal(25f, Mathf.Abs(murtle.velocity.x));
        Assert.Equal("MurtleWalk", murtle.tk2dSpriteAnimator.CurrentClip.name);
        // Seed 1 walks it right into the wall (x 168); the body's facing turns there and it walks back.
        Host.Run(200);
        Assert.Equal(-1, murtle.facing);
        Assert.Equal(-25f, murtle.velocity.x);
        Assert.True(murtle.transform.position.x < 150f);

        var ferg = Boot<ShieldFerg>("ShieldFerg");
        Host.Run(2);
        // ShieldFerg's direction sign must flip within 120 frames.
        float dir = Mathf.Sign(ferg.velocity.x);
        Host.Run(120);
        Assert.Equal(-dir, Mathf.Sign(ferg.velocity.x));
    }

    [Fact]
    public void MinistrelWalkingLeftTurnsAtTheWall()
    {
        // Seed 2 starts it walking left; the player is parked out of its sight.
        Host.Boot("Room_GunMinistrel", 2);
        var gun = Bodies("GunMinistrel").Single();
        StateDispatcher.gameLoop.freezePlayer = true;
        Player.transform.position = new Vector3(96f, 160f);
        Host.Run(60);
        // Walks left at 30 and, 180 frames later, right at 30.
        Assert.Equal(-30f, gun.velocity.x);
        Host.Run(180);
        Assert.Equal(30f, gun.velocity.x);
    }

    [Fact]
    public void PunchGruntLeapsUnkillableThenLandsKillableAgain()
    {
        var grunt = Boot<PunchGrunt>("PunchGrunt");
        Host.Run(45);
        // Forty-five frames in, the grunt is in the air and unkillable; 40 frames later it has
        // landed, is still in x and can be killed.
        Assert.True(grunt.unkillable);
        Assert.True(grunt.transform.position.y > 26f);
        Host.Run(40);
        Assert.False(grunt.unkillable);
        Assert.Equal(0f, grunt.velocity.x);
    }

    /// <summary>The X punch keeps hitting while its box overlaps (two 2-point hits here), so one punch ends a 3-life Krabo.</summary>
    [Fact]
    public void XPunchOnKraboKillsItWithLoot()
    {
        var krabo = Boot<Krabo>("Krabo");
        // Thirty frames of running right and 40 frames of standing place the player so that a
        // 20-frame X hold overlaps Krabo; 3 − 2 − 2 = −1 takes life below 0.
        Host.Press(KeyCode.RightArrow);
        Host.Run(30);
        Host.Release(KeyCode.RightArrow);
        Host.Run(40);
        Host.Press(KeyCode.X);
        Host.Run(20);
        Assert.True(krabo.life < 0f);
        Host.Run(20);
        Assert.True(krabo.isDead);
        Assert.Equal(3f, Hp);
        // Loot counts if either collectable type is present.
        Assert.NotEmpty(Object.FindObjectsOfType<UniqueCollectable>().Concat<Component>(Object.FindObjectsOfType<ItemCollectable>()));
        Assert.Equal(1, Object.FindObjectOfType<HighScoreManager>().enemyToll);
    }

    [Fact]
    public void QuickDropperFallsOnThePlayerBelow()
    {
        var dropper = Boot<QuickDropper>("QuickDropper");
        // Sixty frames bring the dropper below y 30 onto the player, who loses one hp.
        Host.Run(60);
        Assert.Equal(2f, Hp);
        Assert.True(dropper.transform.position.y < 30f);
    }

    [Theory]
    [InlineData("RodMinister", 240)]
    [InlineData("SpinHead", 90)]
    [InlineData("SwiftBird", 200)]
    [InlineData("MultiShotBot", 150)]
    [InlineData("GunMinistrel", 330)]
    public void EnemyReachesThePlayerAndHurtsIt(string name, int frames)
    {
        Host.Boot("Room_" + name);
        // Each enemy gets its own frame budget to reach the player, and exactly one hp must be
        // lost by then.
        Host.Run(frames);
        Assert.Equal(2f, Hp);
    }

    [Fact]
    public void MultiShotBotFiresFourDiagonalShots()
    {
        Boot<MultiShotBot>("MultiShotBot");
        Host.Run(50);
        var shots = Bodies("MultiShot");
        Assert.Equal(4, shots.Length);
        // Equal speeds on both axes mean each shot moves at 45 degrees.
        Assert.All(shots, s => Assert.Equal(Mathf.Abs(s.velocity.x), Mathf.Abs(s.velocity.y)));
    }

    [Fact]
    public void GunMinistrelStopsAndFiresAtThePlayerOncePerDelay()
    {
        var gun = Boot<GunMinistrel>("GunMinistrel");
        ArcadeBody[] shots = new ArcadeBody[0];
        // Allows up to 330 frames for the first shot; when it comes there is one shot, the gun has
        // stopped and the shot moves left.
        for (int i = 0; i < 330 && shots.Length == 0; i++) { Host.Run(1); shots = Bodies("GunShot"); }
        Assert.Single(shots);
        Assert.Equal(0f, gun.velocity.x);
        Assert.True(shots[0].velocity.x < 0f);
        Host.Run(30);
        // Thirty frames later there is still at most one shot, so no second shot fires within the
        // delay.
        Assert.True(Bodies("GunShot").Length <= 1);
    }

    [Fact]
    public void CrateAboveIsKnockedAwayThenBreaksIntoGemsAndCrateBelowBreaksAtOnce()
    {
        Host.Boot("Room_Crate");
        var gemCrate = Bodies("GemCrate").Single();
        var crate = Bodies("Crate").Single();
        Vector3 start = gemCrate.transform.position;
        // Punching the upper gem crate lifts it within 3 frames; 10 frames later it is gone and
        // three gem collectables exist.
        Punch(gemCrate);
        Host.Run(3);
        Assert.True(gemCrate.transform.position.y > start.y);
        Host.Run(10);
        Assert.False(gemCrate.gameObject.activeSelf);
        Assert.Equal(3, Object.FindObjectsOfType<UniqueCollectable>().Count(c => c.key == "gems"));

        // The player is put 12 units left of and 10 above the lower crate; one frame after the
        // punch the crate is gone and the destroy sound has played.
        Player.transform.position = crate.transform.position + new Vector3(-12f, 10f);
        Punch(crate);
        Host.Run(1);
        Assert.False(crate.gameObject.activeSelf);
        Assert.Equal("CrateDestroy", StateDispatcher.audioManager.sounds.lastOneShot.name);
    }
}
