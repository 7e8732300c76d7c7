using UnityEngine;

/// <summary>
/// Jet burst whose strength grows with the time since the last burst, reaching full after
/// blastTimer seconds.
/// </summary>
public class PlayerJetPackState : PlayerState, IPlayerState {
    private float timer;
    private EffectsManager efm;
    private float Uses;
    private float lastTime;
    private float blastTimer = 0.65f;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        timer = 0;
        tkSpriteAnimator.Play( "FallCharges" );
        if( efm == null ) {
            efm = Object.FindObjectOfType<EffectsManager>();
        }

        efm.SpawnMainExplosion( playerController.transform.position, "MainExplosion", 1 );

        // Example: 0.325 seconds after the last burst gives Uses = 0.5, so a 1 unit lift and a
        // speed of 100.
        Uses = Mathf.Lerp( 0, 1, Mathf.Clamp( StateDispatcher.fixedElapsedTime - lastTime, 0, blastTimer ) / blastTimer );

        playerController.MovePosition( playerController.transform.position + Vector3.up * 2 * Uses );

        playerController.velocity.y = Uses * 200;

        lastTime = StateDispatcher.fixedElapsedTime;
    }

    public void ExitState() {
    }

    public void RunState() {
        timer += StateDispatcher.timeStep;
        if( timer > 0.2f ) {
            playerController.ToFallState();
        }

        GetGroundAndApplyGravity();

        GetHorizontalMovement( 0.7f );
    }
}
