// Playing an area: generation, movement, punch, stomp, damage and death, HUD and camera, through the area scene and the play base's small room.
using System.Linq;
using Example;
using Example.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Plays the small test room or a generated area frame by frame. Each test boots a scene through
/// Host, presses and releases keys, runs a set number of frames, and then reads the player, bodies,
/// attributes, camera or HUD. Room writes the requested width into the static roomWidth before
/// booting, and the factory registered in the static constructor reads that field when it runs, so
/// each boot gets the width of its own call. Dummy adds enemy bodies to the booted room, Tap lines
/// a key press up with a frame that steps, and Layout turns a generated area into one string so two
/// boots can be compared.
/// </summary>
public class AreaTests
{
    const string RoomScene = "AreaTestRoom";
    /// <summary>
    /// Looked up on every read, so after each new boot it returns whichever PlayerController the
    /// current scene holds.
    /// </summary>
    static PlayerController P => Object.FindObjectOfType<PlayerController>();
    /// <summary>
    /// Both reach the running game's upgrade provider through StateDispatcher, so tests change
    /// attributes and powers after Room has booted.
    /// </summary>
    static AttributeProvider A => StateDispatcher.playerUpgradeProvider.attributeProvider;
    static PowerUpProvider Powers => StateDispatcher.playerUpgradeProvider.powerUpsProvider;

    static int roomWidth;
    /// <summary>
    /// The lambda reads roomWidth when it runs, not when it is registered, so this one registration
    /// serves every width Room asks for.
    /// </summary>
    static AreaTests() => Engine.RegisterScene(RoomScene, () => Play.Room(roomWidth));

    /// <summary>The small room with the player standing at column 3; settles for a few frames.</summary>
    static PlayerController Room(int width = 30)
    {
        roomWidth = width;
        Host.Boot(RoomScene);
        Host.Run(5);
        return P;
    }

    /// <summary>A plain enemy body standing on the room's floor at x (or placed at y).</summary>
    static ArcadeBody Dummy(float x, float y = 24f, float life = 5f)
    {
        var go = Build.Obj("Dummy", new Vector3(x, y));
        go.layer = Play.ENEMY;
        var box = Build.Add<BoxCollisionMask>("Box", new Vector3(x, y), go.transform, b => b.size = new Vector2(12f, 16f));
        var body = go.AddComponent<ArcadeBody>();
        // One box serves as both the collision area and the hit area, so touching the player and
        // being punched are judged on the same 12 by 16 rectangle.
        body.collisionBox = body.hitBox = box;
        body.life = life;
        body.gravity = 300f;
        body.maxVelocity = new Vector3(200f, 300f);
        return body;
    }

    /// <summary>
    /// Holds key for `frames` frames. The loop steps at 0.02 s in 1/60 s frames, so every sixth frame has no step
    /// and a press held for that frame only is never read, as in the engine: the press starts on a frame with a step.
    /// </summary>
    static void Tap(KeyCode key, int frames = 1)
    {
        // For example, at frameCount 12, 12 % 6 is 0, so one frame runs first and the press starts
        // at 13.
        if (Engine.frameCount % 6 == 0) Host.Run(1);
        Host.Press(key);
        Host.Run(frames);
        Host.Release(key);
    }

    /// <summary>
    /// The string holds the first 12 rows of layer 0 as '#' for a tile and '.' for none, then each
    /// body's name and position in sorted order, then the player's position.
    /// </summary>
    static string Layout()
    {
        var map = Object.FindObjectOfType<tk2dTileMap>();
        // Index i maps to column i % width and row i / width; with width 256, i = 260 reads tile
        // (4, 1).
        var tiles = string.Concat(Enumerable.Range(0, map.width * 12).Select(i => map.GetTile(i % map.width, i / map.width, 0) > -1 ? '#' : '.'));
        // Sorting makes the string independent of the order in which FindObjectsOfType returns
        // bodies.
        var bodies = Object.FindObjectsOfType<ArcadeBody>().Select(b => b.name + b.transform.position).OrderBy(s => s);
        return tiles + string.Join(";", bodies) + P.transform.position;
    }

    [Fact]
    public void GeneratorBuildsTheAreaOfTheStageBySeed()
    {
        Host.Boot("FullAreaGenerator", 3);
        var gen = Object.FindObjectOfType<GeneratorComponent>().baseAreaGenerator;
        var first = Layout();
        var exit = Object.FindObjectsOfType<ArcadeBody>().Single(b => b.CompareTag("Exit"));
        Assert.Contains('#', first);
        // The player starts within the first 20 tiles (320 units), and the exit lies within the
        // last 20 tiles before the generator's width.
        Assert.InRange(P.transform.position.x, 0f, 20 * 16f);
        Assert.InRange(exit.transform.position.x, gen.width - 20 * 16f, gen.width);
        Assert.Contains(Object.FindObjectsOfType<Breakable>(), c => c.name.StartsWith("ExpCrate"));
        Assert.True(P.cameraFollow.hasWorldLimits);
        Assert.Equal(gen.width, P.cameraFollow.worldLimitsWidth);

        // A second boot with seed 3 must rebuild the same tiles, bodies and player position, and
        // seed 4 must change something.
        Host.Boot("FullAreaGenerator", 3);
        Assert.Equal(first, Layout());
        Host.Boot("FullAreaGenerator", 4);
        Assert.NotEqual(first, Layout());
    }

    [Fact]
    public void RunAcceleratesToTheMoveSpeed()
    {
        var p = Room();
        Host.Press(KeyCode.RightArrow);
        Host.Run(4);
        // After four frames the speed is above zero but at least 1 below moveSpeed, so running
        // builds up rather than starting at full speed; 30 frames later it matches moveSpeed to
        // one decimal.
        Assert.InRange(p.velocity.x, 0.1f, p.moveSpeed - 1f);
        Host.Run(30);
        Assert.Equal(p.moveSpeed, p.velocity.x, 1);
        Assert.Equal("Run", p.tkSpriteAnimator.CurrentClip.name);
    }

    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 3)]
    public void JumpSpendsChargesUntilNoneAndLandingRefills(bool thirdJump, int charges)
    {
        var p = Room();
        // SetRMax fills jumpCharges to the maximum that the third jump power raises, so the loop
        // starts from three charges.
        if (thirdJump) { Powers.GetPowerUp(PowerUpProvider.THIRD_JUMP); A.SetRMax("jumpCharges"); }
        for (int i = charges; i > 0; i--)
        {
            Tap(KeyCode.Z);
            Host.Run(8);
            Assert.Equal(i - 1, p.jumpCharges);
        }
        // With no charge left the tap adds no lift, so gravity keeps pushing the vertical velocity
        // below this saved value.
        float y = p.transform.position.y, vy = p.velocity.y;
        Tap(KeyCode.Z); // no charge left: nothing happens
        Host.Run(2);
        Assert.Equal(0, p.jumpCharges);
        Assert.True(p.velocity.y < vy);
        // 120 frames give the player time to land, and landing must restore the full count of
        // charges.
        Host.Run(120);
        Assert.True(p.isGrounded);
        Assert.Equal(charges, p.jumpCharges);
    }

    [Fact]
    public void HoldingJumpGoesHigher()
    {
        float Peak(int hold)
        {
            // Each peak is measured from a freshly booted room, so both jumps start from the same
            // standing spot; height is sampled once per frame for 60 frames.
            var p = Room();
            Tap(KeyCode.Z, hold);
            float peak = 0f;
            for (int i = 0; i < 60; i++) { Host.Run(1); peak = Mathf.Max(peak, p.transform.position.y); }
            return peak;
        }
        Assert.True(Peak(20) > Peak(1) + 8f);
    }

    [Fact]
    public void CeilingBumpSendsThePlayerDown()
    {
        var p = Room();
        var map = Object.FindObjectOfType<tk2dTileMap>();
        // Columns 1 to 7 of row 4 form a ceiling whose underside is 4 × 16 = 64 units above the
        // map origin, the height the player must stay under.
        for (int x = 1; x < 8; x++) map.SetTile(x, 4, 0, 0);
        Tap(KeyCode.Z, 20);
        Host.Run(20);
        Assert.True(p.transform.position.y < 64f);
        Assert.True(p.velocity.y <= 0f);
    }

    [Fact]
    public void WallGrabGivesAChargeBackAndWallJumpLeavesIt()
    {
        var p = Room();
        Host.Press(KeyCode.LeftArrow);
        // Thirty frames of running left bring the player to the room's left wall before the jump.
        Host.Run(30);
        Tap(KeyCode.Z);
        Host.Press(KeyCode.LeftArrow);
        Host.Run(10);
        // The state is the first word after "state " in the dump, so "… state
        // PlayerGrabbingWallState …" yields PlayerGrabbingWallState.
        Assert.Equal("PlayerGrabbingWallState", Host.Dump().Split("state ")[1].Split(' ')[0]);
        // The jump spent one of the two charges and the grab gave it back; the wall jump then
        // spends one, leaving 1.
        Assert.Equal(2, p.jumpCharges);
        Host.Release(KeyCode.LeftArrow);
        Tap(KeyCode.Z);
        Host.Run(3);
        Assert.Equal("WallJump", p.tkSpriteAnimator.CurrentClip.name);
        Assert.Equal(1, p.jumpCharges);
    }

    [Fact]
    public void JumpPressedBeforeAFrameWithNoStepIsSeen()
    {
        Host.Boot("FullAreaGenerator");
        // Unlike Tap, nothing skips ahead here, so the press lands on a frame without a step.
        Host.Run(59);
        // Z is down from frame 61, which has no fixed step; play reads it at the next step.
        Host.Press(KeyCode.Z);
        // Six frames reach the next step, which must read the held key and enter the jump state.
        Host.Run(6);
        Assert.Equal("PlayerJumpState", Host.Dump().Split("state ")[1].Split(' ')[0]);
    }

    [Fact]
    public void WorldLimitsHoldThePlayerIn()
    {
        var p = Room();
        // With the limits cut to 100 units after boot, a full second of running right must still
        // leave the player between 0 and 100.
        p.cameraFollow.worldLimitsWidth = 100f;
        Host.Press(KeyCode.RightArrow);
        Host.Run(60);
        Assert.InRange(p.transform.position.x, 0f, 100f);
    }

    [Fact]
    public void PunchHitsTheBodyInTheBoxAndShakes()
    {
        var p = Room();
        var body = Dummy(82f);
        Host.Run(2);
        float x = body.transform.position.x;
        Tap(KeyCode.X, 12);
        // A 12-frame hold lands one hit: life must equal 5 minus the power attribute, and the body
        // is pushed to the right.
        Assert.Equal(5f - A.GetMaxValue("power"), body.life);
        Assert.True(body.transform.position.x > x);
        Assert.True(DG.Tweening.DOTween.IsTweening(p.playCamera.transform));
        // The shake moves the camera inside its rig, so the camera goes on with the rig.
        float rigX = p.cameraFollow.transform.position.x;
        Host.Press(KeyCode.RightArrow);
        Host.Run(90);
        Assert.False(DG.Tweening.DOTween.IsTweening(p.playCamera.transform));
        // After 90 frames of running right the shake has ended, the rig has moved more than 20
        // units, and the camera is within 3 units of the rig in x.
        Assert.True(p.cameraFollow.transform.position.x > rigX + 20f);
        Assert.InRange(p.playCamera.transform.position.x - p.cameraFollow.transform.position.x, -3f, 3f);
    }

    [Fact]
    public void SpiritPunchPowerLaunchesASpiritPunch()
    {
        Room();
        Powers.GetPowerUp(PowerUpProvider.SPIRIT_PUNCH);
        Tap(KeyCode.X, 14);
        Assert.Contains(Object.FindObjectsOfType<LinearProjectile>(), s => s.gameObject.activeInHierarchy && s.hurtType == 3);
    }

    [Fact]
    public void PunchingTheExitClearsTheArea()
    {
        Room();
        // The exit prefab is loaded from Resources and placed at (74, 32), within reach of a punch
        // from the starting spot.
        var exit = Object.Instantiate(Resources.Load<GameObject>(WorldObjectManifesto.EXIT), new Vector3(74f, 32f), Quaternion.identity);
        Tap(KeyCode.X, 10);
        Assert.Equal("TeleportDie", exit.GetComponent<ArcadeBody>().tk2dSpriteAnimator.CurrentClip.name);
        Host.Run(2);
        Assert.Equal("HallAnnouncer", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StompDamagesTheBodyAndBounces()
    {
        var p = Room();
        var body = Dummy(56f, 24f);
        p.transform.position = new Vector3(56f, 110f);
        // Runs at most 60 frames and stops on the frame the stomp lowers life from 5, then runs
        // three more frames for the bounce.
        for (int i = 0; i < 60 && body.life == 5f; i++) Host.Run(1);
        Host.Run(3);
        // The stomp takes stomppower from the body's life, sends the player upward and leaves hp
        // at 3.
        Assert.Equal(5f - A.GetMaxValue("stomppower"), body.life);
        Assert.True(p.velocity.y > 0f);
        Assert.Equal(3f, A.hp);
    }

    [Theory]
    [InlineData(false, 0f, 3f)]  // walking into spikes on the ground: no harm
    [InlineData(true, 0f, 0f)]   // falling onto them without resistance: all hp
    [InlineData(true, 1f, 1f)]   // with the bespoke suit's resistance: down to 1
    public void SpikesHurtOnlyAFastFall(bool fall, float resistance, float hpLeft)
    {
        var p = Room();
        if (resistance > 0f) Powers.GetPowerUp(PowerUpProvider.BESPOKE_SUIT);
        A.SetIn("hp", 3f);
        A.SetIn(AttributeProvider.LIVES, 0f);
        // In the walking case the spikes sit at x 64 beside the standing player; in the falling
        // case they sit at x 56 under the player dropped from y 130.
        var spikes = Dummy(fall ? 56f : 64f, 20f);
        spikes.tag = "spike";
        spikes.unkillable = true;
        if (fall) p.transform.position = new Vector3(56f, 130f);
        Host.Run(50);
        Assert.Equal(hpLeft, A.hp);
    }

    [Theory]
    [InlineData("", 2, 1f)]
    [InlineData("armor", 2, 2f)]
    [InlineData("item", 2, 2f)]
    public void ContactCostsHpThenBlinks(string guard, int damage, float hpLeft)
    {
        var p = Room();
        A.SetIn("hp", 3f);
        // Armor or the picked-up cape cuts the dummy's 2-damage hit to 1, leaving 2 of 3 hp; with
        // no guard hp falls to 1.
        if (guard == "armor") Powers.GetPowerUp(PowerUpProvider.ARMOR);
        if (guard == "item") StateDispatcher.usableItemProvider.PickUpItem("cape");
        var body = Dummy(62f);
        body.dealDamage = damage;
        Host.Run(3);
        Assert.Equal(hpLeft, A.hp);
        Assert.Equal("PlayerHurtState", Host.Dump().Split("state ")[1].Split(' ')[0]);
        // No case holds an item after the hit: the cape is used up, and the other cases never had
        // one.
        Assert.False(StateDispatcher.usableItemProvider.HasItem());
        // Moving the body onto the hurt player for 10 frames must cost no more hp while the player
        // blinks.
        body.transform.position = p.transform.position;
        Host.Run(10);
        Assert.Equal(hpLeft, A.hp);
    }

    [Theory]
    [InlineData(1f, "LifeLossScene")]
    [InlineData(0f, "Mobile_GameOverScene")]
    public void DeathPlaysTheClipThenLeaves(float lives, string scene)
    {
        var p = Room();
        // One hp makes the dummy's first touch fatal; lives decides where play goes after the
        // Death clip.
        A.SetIn("hp", 1f);
        A.SetIn(AttributeProvider.LIVES, lives);
        Dummy(62f);
        Host.Run(3);
        Assert.Equal("Death", p.tkSpriteAnimator.CurrentClip.name);
        Host.Run(90);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PigeonDownRevivesOnceAndBerserkKillsTheHitter()
    {
        var p = Room();
        // The touch would kill at 1 hp, but the player must end on 2 hp with the pigeon down power
        // spent, the hitter dead and no Death clip.
        A.SetIn("hp", 1f);
        Powers.GetPowerUp(PowerUpProvider.PIGEON_DOWN);
        Powers.GetPowerUp(PowerUpProvider.BESERK_TOUCH);
        var body = Dummy(62f);
        Host.Run(3);
        Assert.Equal(2f, A.hp);
        Assert.False(Powers.HasPowerUp(PowerUpProvider.PIGEON_DOWN));
        Assert.True(body.isDead);
        Assert.NotEqual("Death", p.tkSpriteAnimator.CurrentClip.name);
    }

    [Fact]
    public void HudShowsHpChargesGemsAndItem()
    {
        Room();
        var ui = StateDispatcher.uiAdapter;
        A.SetIn("hp", 1f);
        A.SetIn("activeGems", A.ExpForNextLevel() / 2f);
        StateDispatcher.usableItemProvider.PickUpItem("jump");
        ui.UpdateAll();
        // At 1 hp the first chunk is full and the second empty; the chunk at index max hp, one
        // past the last, is hidden, e.g. index 3 for a maximum of 3.
        Assert.Equal("HpPiece", ui.lifeChunksInOrder[0].lifeRed.spriteName);
        Assert.Equal("HpPieceEmpty", ui.lifeChunksInOrder[1].lifeRed.spriteName);
        Assert.False(ui.lifeChunksInOrder[(int)A.GetMaxValue("hp")].gameObject.activeSelf);
        Assert.Equal(2, ui.jumpChargesObjects.Count(o => o.activeSelf));
        // Half the gems needed for the next level scales the gem bar to 0.5 in y.
        Assert.Equal(0.5f, ui.gemCountSprite.transform.localScale.y, 2);
        Assert.True(ui.itemIcon.gameObject.activeSelf);
        Assert.True(ui.virtualController.itemButton.activeSelf);
        Tap(KeyCode.Z);
        Host.Run(3);
        Assert.Equal(1, ui.jumpChargesObjects.Count(o => o.activeSelf));
        string dump = Host.Dump();
        Assert.Contains("hud hp 1/" + A.GetMaxValue("hp") + " charges 1 gems 0.5 item " + ui.itemIcon.spriteName + "\n", dump);
        Assert.Contains(" item jump state ", dump);
        // Camera x is formatted with "0.##" in the invariant culture, so 123.456 becomes "123.46"
        // whatever the machine's locale.
        Assert.Contains("camera (" + P.playCamera.transform.position.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ", ", dump);
    }

    [Theory]
    [InlineData(false, 60 * 16f)]
    [InlineData(true, 400f)] // 25 tiles
    public void CameraFollowsInsideTheWorldLimitsOrTheBounds(bool bounds, float right)
    {
        var p = Room(60);
        var follow = p.cameraFollow;
        if (bounds)
        {
            // The bounds are 400 / 16 = 25 tiles wide and 20 high; SetUpPosition runs before the
            // follow is pointed at them.
            var b = Build.Add<CameraBounds>("Bounds", default, null, c => { c.width = (int)right / 16; c.height = 20; });
            b.SetUpPosition();
            follow.hasCameraBounds = true;
            follow.refCameraBounds = b;
        }
        Host.Run(60);
        // At rest near the left edge the rig is clamped to halfView.x, half a view from 0.
        Assert.Equal(follow.halfView.x, follow.transform.position.x, 0);
        Host.Press(KeyCode.RightArrow);
        Host.Run(100);
        // While the player runs, the rig trails it by at most 20 units and leads it by at most 1.
        Assert.InRange(follow.transform.position.x, p.transform.position.x - 20f, p.transform.position.x + 1f);
        Host.Run(500);
        // At the right end the rig stops half a view short of the edge, e.g. 960 − halfView.x for
        // the 60-tile room, and the player stays inside the edge.
        Assert.Equal(right - follow.halfView.x, follow.transform.position.x, 0);
        Assert.True(p.transform.position.x < right);
    }
}
