/*
 * Runs a continuous beam turret. A touch is ray-cast each playing frame, the turret aims at the
 * enemy's collider centre or the hit point, and one beam is spawned on the first aiming frame.
 * OnHit tracks the enemy under the beam and restarts the Damage coroutine on each change. That
 * coroutine deals a percentage-based hit and a flat hit every 0.1 s. Releasing the touch, or play
 * stopping, removes the beam, parks the turret and plays the close sound.
 */
using UnityEngine;

public class Plasma : Turret {
    
    public AudioSource Open;
    public AudioSource Loop;
    public AudioSource Close;
    
    private AudioSource loop;
    private Transform beam;
    private EnemyController currentEc;
    /// <summary>
    /// Set when the target changes, so the next Fire call snaps rather than eases.
    /// </summary>
    private bool nextFrameSnap;
    
    protected override void Update() {
        if (!GameManager.IsGamePlaying()) {
            EndFire();
            return;
        }
        if (isAttacking) return;
        var point = new Vector3();
        if (InputManager.GetTouchPosition(out point)) {
            var ray = Camera.main.ScreenPointToRay(point);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f, TurretManager.Instance.HitMask)) {
                var ec = hit.collider.gameObject.GetComponent<EnemyController>();
                if (ec != null) {
                    // Enemies are aimed at their collider centre, everything else at the exact hit
                    // point.
                    Fire(hit.collider.bounds.center);
                } else {
                    Fire(hit.point);
                }
            }
        } else {
            EndFire();
        }
    }

    private void EndFire() {
        // No beam means no active burst, which stops the close sound from repeating on idle
        // frames.
        if (beam == null) return;
        TurretManager.DespawnProjectile(beam);
        beam = null;
        currentEc = null;
        RotatePart.rotation = Quaternion.Euler(0, 180, 0);
        AudioManager.SpawnFx(Close);
        AudioManager.Despawn(loop);
    }
    
    protected override void Fire(Vector3 point) {
        var firePoint = ClampFirePoint(point);
        var toRotation = Quaternion.LookRotation((firePoint - rotatePointPos).normalized);
        // Snaps on the first frame of a burst or after a target change. Otherwise it eases in with
        // Slerp at deltaTime * 5, about 8% of the remaining angle per frame at 60 fps.
        if (beam == null || nextFrameSnap) {
            RotatePart.rotation = toRotation;
            nextFrameSnap = false;
        } else {
            RotatePart.rotation = Quaternion.Slerp(RotatePart.rotation, toRotation, Time.deltaTime * 5f); 
        }
        SpawnLaser();
    }
    
    private void SpawnLaser() {
        // Only the first aiming frame spawns the beam, which is parented to SpawnPoint.
        if (beam != null) return;
        beam = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity, SpawnPoint);
        if (beam == null) return;
        // Sounds start with the beam, so a spawn that fails does not restart them every frame.
        AudioManager.SpawnFx(Open);
        loop = AudioManager.SpawnFx(Loop);
        beam.localRotation = Quaternion.identity;
        beam.GetComponent<Beam>().onHit = OnHit;
    }
    
    private void OnHit(RaycastHit hit) {
        var ec = hit.collider == null ? null : hit.collider.gameObject.GetComponent<EnemyController>();
        // Restarts damage only when the beam reaches an enemy or moves to another one. Repeated
        // hits on the same enemy keep the running coroutine.
        if ((currentEc == null && ec != null) || (currentEc != null && ec != null && currentEc != ec)) {
            currentEc = ec;
            StopCoroutine("Damage");
            StartCoroutine("Damage");
            nextFrameSnap = true;
        } else if (currentEc != null && ec == null) {
            currentEc = null;
            StopCoroutine("Damage");
            nextFrameSnap = true;
        }
    }

    private System.Collections.IEnumerator Damage() {
        // Applies damage every 0.1 s while currentEc is set.
        if (currentEc == null) yield break;
        float time = 0f;
        float nextShowEffecTime = -0.001f;
        currentEc.JustShowDamageEffect();
        while (true) {
            if (currentEc == null) break;
            // Starting at -0.001 makes the first tick show. Later shows fall at time 0.4 and 0.7,
            // so about three per second.
            bool show = time >= nextShowEffecTime;
            if (show) nextShowEffecTime += 1f / 3f;
            // Only the percentage hit follows the show throttle; the flat hit below passes true on
            // every tick.
            currentEc.OnHitPercentPer01(vital.DamagePercentagePer01, show);
            currentEc.OnHitPer01(vital.DamagePer01, true, false);
            yield return new WaitForSeconds(0.1f);
            // Checked again after the wait, because OnHit or EndFire may have cleared the target
            // meanwhile.
            if (currentEc == null) break;
            time += 0.1f;
            // About once a second the throttle resets and the damage effect plays on its own.
            if (time >= 1f) {
                time = 0f;
                nextShowEffecTime = -0.001f;
                currentEc.JustShowDamageEffect();
            }
        }
    }
}
