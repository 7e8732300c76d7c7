using UnityEngine;

/// <summary>
/// Jet burst whose strength grows with the time since the last burst, reaching full after
/// rechargeTime seconds.
/// </summary>
public class PlayerJetPackState : PlayerState, IPlayerState {
    private float timer;
    private EffectsManager efm;
    private float burstStrength;
    private float lastTime;
    private float rechargeTime = 0.65f;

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

        // Example: 0.325 seconds after the last burst gives burstStrength = 0.5, so a 1 unit lift
        // and a speed of 100.
        burstStrength = Mathf.Lerp( 0, 1, Mathf.Clamp( StateDispatcher.fixedElapsedTime - lastTime, 0, rechargeTime ) / rechargeTime );

        playerController.MovePosition( playerController.transform.position + Vector3.up * 2 * burstStrength );

        playerController.velocity.y = burstStrength * 200;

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
