/*
 * Fires one physics projectile per shot toward the clamped aim point. On impact it shows a ground
 * effect, damages any enemy struck and may stun it. Each shot sets isAttacking and restarts the
 * ResetAttack and ResetAnim coroutines by name.
 */
using UnityEngine;

public class Hammer : Turret {

    protected override void OnBeginFire() {
        isAttacking = true;
        // Stopping before starting means a new shot restarts each timer instead of running a
        // second copy alongside it.
        StopCoroutine("ResetAttack");
        StartCoroutine("ResetAttack");
        StopCoroutine("ResetAnim");
        StartCoroutine("ResetAnim");
    }
    
    protected override void Fire(Vector3 point) {
        OnBeginFire();
        SpawnProjectile(point);
    }
    
    private void SpawnProjectile(Vector3 point) {
        var firePoint = ClampFirePoint(point);
        var velocity = (firePoint - SpawnPoint.position).normalized * vital.ProjectileVelocity;
        var t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
        if (t == null) return;
        t.GetComponent<TurretProjectile>().enabled = true;
        t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
        t.GetComponent<Rigidbody>().velocity = velocity;
        AudioManager.SpawnFx(SpawnAudio);
    }

    private void OnHit(TurretProjectile proj, bool ground, EnemyController ec) {
        // The effect is pinned at y 0.65, whatever height the projectile hit.
        var spawnPoint = new Vector3(proj.transform.position.x, 0.65f, proj.transform.position.z);
        SpawnHitGroundEffect(spawnPoint, Quaternion.identity);
        if (ec != null) {
            ec.OnHit(vital, true);
            StunEnemy(ec);
        }
        TurretManager.DespawnProjectile(proj.transform);
    }
    
    private void StunEnemy(EnemyController ec) {
        // Example: with a ShockRate of 0.3, a roll above 0.3 (about 70% of hits) skips the stun.
        if (Random.Range(0f, 1f) > vital.ShockRate) {
            return;
        }
        var stun = ec.GetComponent<Stun>();
        // An existing Stun is neither refreshed nor stacked.
        if (stun == null) {
            ec.gameObject.AddComponent<Stun>().DelayBuff(vital.ShockDuration);
        }
    }
}
