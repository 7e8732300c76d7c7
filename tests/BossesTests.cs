// Tests of the boss scenes and the final area, run through the example's setups (example/Scenes/Bosses.cs).
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Boots each boss scene or the final area and plays it frame by frame. The tests check the intro
/// freeze, the boss life bar, attacks, hits dealt through HurtOther, and the scene load requested
/// after a defeat. RunUntil is the shared loop: before each frame it refills the player's hp to its
/// maximum and then steps one frame, so a long fight never costs a life or loads another scene.
/// Body finds bosses by object name, Bar reads the life bar's x scale, and LoadAsked accepts either
/// the active scene or a matching entry in Setup.PendingLoads.
/// </summary>
public class BossesTests
{
    static ArcadeBody Body(string name) => GameObject.Find(name).GetComponent<ArcadeBody>();
    /// <summary>
    /// A full bar reads 300; with a full life of 8, life 6 gives 300 × 6 / 8 = 225.
    /// </summary>
    static float Bar => StateDispatcher.uiAdapter.bossLife.transform.localScale.x;

    /// <summary>The scene load the game asked for: pending in the engine, or done when that scene has a setup.</summary>
    static bool LoadAsked(string scene)
    {
        // Pending loads are matched by their text, which must begin with "(", the scene name and a
        // comma, such as "(HallAnnouncer,".
        return SceneManager.GetActiveScene().name == scene || Setup.PendingLoads.Cast<object>().Any(l => l.ToString().StartsWith("(" + scene + ","));
    }

    /// <summary>Runs frames until done; the player's hp is kept full, so a lost life never loads another scene.</summary>
    static bool RunUntil(Func<bool> done, int maxFrames)
    {
        // done is checked before every frame and once more at the end, so a condition met on the
        // last frame still counts, and a condition that is already true runs no frame.
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            StateDispatcher.playerUpgradeProvider.attributeProvider.SetRMax(AttributeProvider.HP);
            Host.Run(1);
        }
        return done();
    }

    /// <summary>
    /// Runs a fixed number of frames with the same hp refill.
    /// </summary>
    static void Run(int frames) => RunUntil(() => false, frames);

    [Theory]
    [InlineData("JacoBossScene", "Jaco", "Intro")]
    [InlineData("BirdroBossScene", "Birdro", "Intro")]
    [InlineData("HironBossScene", "Hiron", "Slip")]
    [InlineData("PeakMasterBossScene", "PeakMaster", "Intro")]
    public void BossFillsItsBarAttacksTakesHitsAndClearsTheArea(string scene, string boss, string introClip)
    {
        Host.Boot(scene);
        var body = Body(boss);
        var player = StateDispatcher.gameLoop.playerController;
        float startX = player.transform.position.x;
        Host.Press(KeyCode.RightArrow);
        // Ten frames of right arrow during the intro must not move the frozen player, and the bar
        // must be only partly filled.
        Run(10);
        Host.Release(KeyCode.RightArrow);
        Assert.True(StateDispatcher.gameLoop.freezePlayer);
        Assert.Equal(startX, player.transform.position.x);
        Assert.InRange(Bar, 1f, 299f);

        // Once the freeze lifts the bar is full, and 40 more frames must take the boss off its
        // intro clip.
        Assert.True(RunUntil(() => !StateDispatcher.gameLoop.freezePlayer, 200));
        Assert.Equal(300f, Bar, 1);
        Run(40);
        Assert.NotEqual(introClip, body.tk2dSpriteAnimator.CurrentClip?.name);

        // One direct hit leaves life at 6 and makes the boss invincible; 60 frames later the bar
        // shows 225.
        player.HurtOther(body, 1);
        Assert.Equal(6f, body.life);
        Assert.True(body.invincible);
        Run(60);
        Assert.Equal(225f, Bar, 1);

        // Further hits come 60 frames apart, and the loop stops as soon as life reaches 0.
        for (int i = 0; i < 6 && body.life > 0; i++)
        {
            Run(60);
            player.HurtOther(body, 1);
        }
        Assert.Equal(0f, body.life);
        // The HallAnnouncer load must be requested within 60 frames.
        Assert.True(RunUntil(() => LoadAsked("HallAnnouncer"), 60));
    }

    [Fact]
    public void PunchingJacoWhileItIsStunnedTakesNoLife()
    {
        Host.Boot("JacoBossScene");
        var body = Body("Jaco");
        var player = StateDispatcher.gameLoop.playerController.transform;
        // Waits until Jaco is less than 45 units right of the player, then taps X for two frames.
        Assert.True(RunUntil(() => body.transform.position.x - player.position.x < 45f, 400));
        Host.Press(KeyCode.X);
        Run(2);
        Host.Release(KeyCode.X);
        // The first punch must bring life from 8 down to 6 within 20 frames.
        Assert.True(RunUntil(() => body.life < 8f, 20));
        Assert.Equal(6f, body.life);
        Run(10);
        Host.Press(KeyCode.X);
        Run(2);
        Host.Release(KeyCode.X);
        // A second punch while Jaco is stunned leaves life at 6.
        Run(14);
        Assert.Equal(6f, body.life);
        Assert.True(body.GetComponent<JacoLogic>().stunned);
        Assert.Contains("body Jaco", Host.Dump());
    }

    [Fact]
    public void DashingJacoFacesThePlayerItDashesAt()
    {
        Host.Boot("JacoBossScene");
        var body = Body("Jaco");
        var player = StateDispatcher.gameLoop.playerController.transform;
        Assert.True(RunUntil(() => body.tk2dSpriteAnimator.CurrentClip?.name == "Dash", 600));
        // The sign of the player's x minus Jaco's is −1 when the player is to the left; both
        // facing and the sprite's x scale must match it.
        float toPlayer = Mathf.Sign(player.position.x - body.transform.position.x);
        Assert.Equal(toPlayer, body.facing);
        Assert.Equal(toPlayer, body.spriteGroup.transform.localScale.x);
    }

    [Fact]
    public void HironSlipsWhereItStandsAfterReachingTheRightLimit()
    {
        Host.Boot("HironBossScene");
        var body = Body("Hiron");
        // The check uses exact equality: Hiron reaches x 440 and, when GroundShot starts, is still
        // at 440 to one decimal.
        Assert.True(RunUntil(() => body.transform.position.x == 440f, 900));
        Assert.True(RunUntil(() => body.tk2dSpriteAnimator.CurrentClip?.name == "GroundShot", 600));
        Assert.Equal(440f, body.transform.position.x, 1);
    }

    [Fact]
    public void EternityKnightArmoursUpAfterElevenSecondsAndItsDefeatClearsTheArea()
    {
        Host.Boot("FinalArea");
        var player = StateDispatcher.gameLoop.playerController;
        Assert.Null(UnityEngine.Object.FindObjectOfType<EternityKnight>());
        Host.Press(KeyCode.RightArrow);
        // The knight is absent until the player passes x 400.
        Assert.True(RunUntil(() => player.transform.position.x > 400f, 200));
        Host.Release(KeyCode.RightArrow);
        var knight = UnityEngine.Object.FindObjectOfType<EternityKnight>();
        Assert.NotNull(knight);
        Assert.False(knight.armorActivated);
        // Armour must come within 1500 frames, with armorOn shown and particles emitted, and must
        // still hold 120 frames later.
        Assert.True(RunUntil(() => knight.armorActivated, 1500));
        Assert.True(knight.armorOn.gameObject.activeSelf);
        Assert.True(knight.activateArmor.particleCount > 0);
        Run(120);
        Assert.True(knight.armorActivated);

        var body = knight.GetComponent<ArcadeBody>();
        // Hits land five frames apart, at most eight of them, and stop once HallAnnouncer is
        // requested; life must then be 0.
        for (int i = 0; i < 8 && !LoadAsked("HallAnnouncer"); i++)
        {
            Run(5);
            player.HurtOther(body, 1);
        }
        Assert.Equal(0f, body.life);
        Assert.True(LoadAsked("HallAnnouncer"));
    }

    [Fact]
    public void UnarmouredKnightThrustsAwayFromTheWallItWaitedAt()
    {
        Host.Boot("FinalArea");
        var player = StateDispatcher.gameLoop.playerController;
        Host.Press(KeyCode.RightArrow);
        Assert.True(RunUntil(() => player.transform.position.x > 400f, 200));
        Host.Release(KeyCode.RightArrow);
        var knight = UnityEngine.Object.FindObjectOfType<EternityKnight>();
        var body = knight.GetComponent<ArcadeBody>();
        // Before its armour only the thrust moves it at thrustSpeed.
        Assert.True(RunUntil(() => Mathf.Abs(body.velocity.x) == knight.thrustSpeed, 600));
        // The x at which thrust speed is first seen is kept, and within 120 frames the body must
        // stop more than 150 units away from it.
        float wall = body.transform.position.x;
        Assert.True(knight.ThrustHitbox.activeSelf);
        Assert.True(RunUntil(() => body.velocity.x == 0f, 120));
        Assert.True(Mathf.Abs(body.transform.position.x - wall) > 150f);
    }

    [Fact]
    public void TeleporterWakesTheNextZoneRecentresAndStartsTheFinalAct()
    {
        Host.Boot("FinalArea");
        var player = StateDispatcher.gameLoop.playerController;
        var info = UnityEngine.Object.FindObjectOfType<FinalAreaInfo>();
        Assert.Equal(0, info.currentCameraBound);
        Assert.True(GameObject.Find("Teleporter").activeInHierarchy);
        Assert.DoesNotContain("body EternityKnight", Host.Dump());

        Host.Press(KeyCode.RightArrow);
        // Crossing the teleporter puts the player in zone B, 400 to 720 in x, and points the
        // follow's bounds at that zone's object.
        Assert.True(RunUntil(() => info.currentCameraBound == 1, 200));
        Host.Release(KeyCode.RightArrow);
        Assert.InRange(player.transform.position.x, 400f, 720f);
        Assert.Same(info.cameraBounds[1], player.cameraFollow.refCameraBounds);
        // The dump must now list the knight but not the teleporter, and the music must be
        // FinalAct.
        var dump = Host.Dump();
        Assert.Contains("body EternityKnight", dump);
        Assert.DoesNotContain("body Teleporter", dump);
        Assert.Contains("music FinalAct", dump);
    }

    [Fact]
    public void LevelHelpersSnapToTheGridAndDrawNothingInPlay()
    {
        // Cleared first so that only gizmo calls made by this boot and its two frames count.
        Gizmos.calls.Clear();
        Host.Boot("FinalArea");
        Run(2);
        Assert.Equal(new Vector3(0f, 0f), GameObject.Find("RoomA").transform.position);
        var zoneB = UnityEngine.Object.FindObjectOfType<FinalAreaInfo>().cameraBounds[1];
        Assert.Equal(400f, zoneB.MinX);
        Assert.Equal(720f, zoneB.MaxX);
        Assert.Equal(192f, zoneB.MaxY);
        Assert.Empty(Gizmos.calls);
    }

    [Fact]
    public void PeakMasterBelowFortyPercentSweepsItsBeamAcrossTheRoomAndHurtsThePlayer()
    {
        Host.Boot("PeakMasterBossScene");
        var body = Body("PeakMaster");
        var peak = body.GetComponent<PeakMasterLogic>();
        var player = StateDispatcher.gameLoop.playerController;
        var attributes = StateDispatcher.playerUpgradeProvider.attributeProvider;
        Assert.True(RunUntil(() => !StateDispatcher.gameLoop.freezePlayer, 200));
        // Three hits 60 frames apart bring life to 2, and the beam end cap is still off.
        for (int i = 0; i < 3; i++)
        {
            player.HurtOther(body, 1);
            Run(60);
        }
        Assert.Equal(2f, body.life);
        Assert.False(peak.beamEndCap.activeSelf);

        // minX and maxX start at 0 and originMinY at 420, so any lower beam origin replaces it; a
        // first beam point at x −300 ends the loop and is left out of the origin tracking.
        float full = attributes.hp, minX = 0f, maxX = 0f, originMinY = 420f;
        bool hurt = false;
        Assert.True(RunUntil(() =>
        {
            hurt |= attributes.hp < full;
            if (peak.beamEndCap.activeSelf)
            {
                minX = Mathf.Min(minX, peak.beamEndCap.transform.position.x);
                maxX = Mathf.Max(maxX, peak.beamEndCap.transform.position.x);
                if (peak.beamBlast.GetPosition(0).x != -300f) originMinY = Mathf.Min(originMinY, peak.beamBlast.GetPosition(0).y);
            }
            return peak.beamBlast.GetPosition(0).x == -300f;
        }, 900));
        // The end cap must reach 590 to 600 on the right and pass −110 on the left, and the player
        // must lose hp at some point.
        Assert.InRange(maxX, 590f, 600f);
        Assert.True(minX < -110f);
        // Clearing slides the origin along the beam to its end (y 250), not towards the world origin.
        Assert.Equal(250f, originMinY, 1);
        Assert.True(hurt);
        Run(2);
        // Two frames after the beam the boss has gravity 450 and no rotation.
        Assert.Equal(450f, body.gravity);
        Assert.Equal(Quaternion.identity, body.transform.rotation);
    }

    [Fact]
    public void ArmouredKnightHolySlashesThrowsAShadowBallThatBurstsAndFollowsToSlash()
    {
        Host.Boot("FinalArea", 12);
        var player = StateDispatcher.gameLoop.playerController;
        Host.Press(KeyCode.RightArrow);
        Assert.True(RunUntil(() => player.transform.position.x > 400f, 200));
        Host.Release(KeyCode.RightArrow);
        var knight = UnityEngine.Object.FindObjectOfType<EternityKnight>();
        Assert.True(RunUntil(() => knight.armorActivated, 1000));

        // Each flag stays set once seen, because the sword, the ball, the five-projectile burst
        // and the slash appear at different times; the message reports which never showed.
        bool sword = false, ball = false, burst = false, slash = false;
        Assert.True(RunUntil(() =>
        {
            sword |= knight.HolySword.activeSelf;
            ball |= UnityEngine.Object.FindObjectOfType<ShadowBallMainProjectile>() != null;
            burst |= UnityEngine.Object.FindObjectsOfType<LinearProjectile>().Length == 5;
            slash |= knight.SlashHitbox.activeSelf;
            return sword && ball && burst && slash;
        }, 900), $"sword {sword} ball {ball} burst {burst} slash {slash}");
        Assert.True(knight.armorActivated);
    }
}
