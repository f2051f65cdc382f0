/*
 * Fires a salvo of rockets, one every 0.1 s. The targets are the aim point and one or three
 * neighbours set 2.5 units apart along x. Each rocket starts with no vertical speed and falls to
 * GroundY, exploding on impact for splash damage. OnEnable precomputes the fall time,
 * GetFirePoints chooses the targets by level, and the coroutine pairs the i-th target with
 * SpawnPoints[i] for velocity and muzzle effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rocket1 : Turret {

    public Animator FireAnim;
    public Transform[] SpawnPoints;
    public float GroundY = 0.7f;
    public float vY;
    public float totalT;

    protected override void OnEnable() {
        // Sets the global gravity to 20 downward; totalT depends on it.
        Physics.gravity = new Vector3(0, -20, 0);
        // Free-fall time from spawn height to GroundY. Example: a spawn at y 2.7 gives
        // sqrt(2*2/20) ≈ 0.447 s.
        var t1 = Mathf.Sqrt(2 * (SpawnPoint.position.y - GroundY) / Mathf.Abs(Physics.gravity.y));
        // No vertical launch speed, so rockets start level and fall from there.
        vY = 0;
        totalT = t1;
    }
    
    private void LateUpdate() {
        if (FireAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire")) {
            FireAnim.SetBool("Fire", false);
        }
    }
    
    protected override void Fire(Vector3 point) {
        OnBeginFire();
        var firePoint = ClampFirePoint(point);
        firePoint = new Vector3(firePoint.x, RotatePart.transform.position.y, firePoint.z);
        RotatePart.LookAt(firePoint);
        FireAnim.SetBool("Fire", true);
        // Run as a coroutine so the rockets in a salvo leave 0.1 s apart.
        StartCoroutine(SpawnProjectile(point));
    }
    
    private System.Collections.IEnumerator SpawnProjectile(Vector3 point) {
        var firePoint = ClampFirePoint(point);
        var firePoints = GetFirePoints(firePoint);
        // SpawnPoints needs at least as many entries as there are targets: two below level 3 and
        // four from level 3.
        for (int i = 0; i < firePoints.Count; i++) {
            // The horizontal speed covers the x gap in exactly the fall time, so each rocket
            // reaches GroundY over its target.
            float vX = (firePoints[i].x - SpawnPoints[i].position.x) / totalT;
            float vZ = -Mathf.Abs(firePoints[i].z - SpawnPoints[i].position.z) / totalT;
            var veclocity = new Vector3(vX, vY, vZ);
            SpawnSpawnEffect(SpawnPoints[i].position + veclocity.normalized, SpawnPoints[i]);
            SpawnOneProjectile(veclocity);
            yield return new WaitForSeconds(0.1f);
        }
    }
    
    private void SpawnOneProjectile(Vector3 veclocity) {
        var t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
        if (t == null) return;
        t.position = SpawnPoint.position;
        t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
        t.GetComponent<Rigidbody>().velocity = veclocity;
        AudioManager.SpawnFx(SpawnAudio);
    }

    private List<Vector3> GetFirePoints(Vector3 firePoint) {
        var result = new List<Vector3>();
        result.Add(firePoint);
        // Below level 3 there are two targets; from level 3 there are four. Neighbours go toward
        // +x when the aim x is below 34.5, otherwise toward -x.
        if (vital.Level < 3) {
            if (firePoint.x < 34.5f) {
                result.Add(new Vector3(firePoint.x + 2.5f, firePoint.y, firePoint.z));
            } else {
                result.Add(new Vector3(firePoint.x - 2.5f, firePoint.y, firePoint.z));
            }
        } else {
            if (firePoint.x < 34.5f) {
                result.Add(new Vector3(firePoint.x + 2.5f, firePoint.y, firePoint.z));
                result.Add(new Vector3(firePoint.x + 5f, firePoint.y, firePoint.z));
                result.Add(new Vector3(firePoint.x + 7.5f, firePoint.y, firePoint.z));
            } else {
                result.Add(new Vector3(firePoint.x - 2.5f, firePoint.y, firePoint.z));
                // A neighbour that crosses below 34.5 sends the rest toward +x. Example: aim x 36
                // gives 36, 33.5, 38.5, 41; aim x 39 gives 39, 36.5, 34, 41.5.
                if ((firePoint.x - 2.5f) < 34.5) {
                    result.Add(new Vector3(firePoint.x + 2.5f, firePoint.y, firePoint.z));
                    result.Add(new Vector3(firePoint.x + 5f, firePoint.y, firePoint.z));
                } else {
                    result.Add(new Vector3(firePoint.x - 5f, firePoint.y, firePoint.z));
                    if ((firePoint.x - 5f) < 34.5) {
                        result.Add(new Vector3(firePoint.x + 2.5f, firePoint.y, firePoint.z));
                    } else {
                        result.Add(new Vector3(firePoint.x - 7.5f, firePoint.y, firePoint.z));
                    }
                }
            }
        }
        return result;
    }
    
    private void OnHit(TurretProjectile proj, bool ground, EnemyController ec) {
        // The effect and the blast centre are set at y 0.7 under the rocket.
        var spawnPoint = new Vector3(proj.transform.position.x, 0.7f, proj.transform.position.z);
        SpawnHitGroundEffect(spawnPoint, Quaternion.identity);
        // Splash: Enemy-layer colliders within ExplosionRadius take damage. The direct-hit enemy
        // is skipped in the loop so the splash does not hit it twice.
        var hitColliders = Physics.OverlapSphere(spawnPoint, vital.ExplosionRadius, LayerMask.GetMask("Enemy"));
        if (ec != null) {
            ec.OnHit(vital, true);
        }
        foreach (var c in hitColliders) {
            var tec = c.gameObject.GetComponent<EnemyController>();
            if (tec != null && tec != ec) {
                tec.OnHit(vital, true);
            }
        }
        TurretManager.DespawnProjectile(proj.transform);
    }
}
