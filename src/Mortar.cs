/*
 * Lobs one shell per shot on an arc that climbs MaxHeight above the spawn point and comes down to
 * GroundY, then deals splash damage where it lands. OnEnable fixes the vertical launch speed and
 * the flight time, and SpawnProjectile divides the horizontal distance by that time.
 */
using UnityEngine;

public class Mortar : Turret {

    public Animator FireAnim;
    
    public float MaxHeight = 0.5f;
    public float GroundY = 0.7f;
    public float vY;
    public float totalT;

    protected override void OnEnable() {
        // Sets the global gravity to 20 downward, which affects every rigidbody. The arc formulas
        // below depend on this value.
        Physics.gravity = new Vector3(0, -20, 0);
        // t1 is the rise time to the apex and t2 the fall from the apex to GroundY. Example:
        // MaxHeight 0.5, spawn y 1.2 and GroundY 0.7 give t1 = sqrt(1/20) ≈ 0.224 s, t2 =
        // sqrt(2/20) ≈ 0.316 s and totalT ≈ 0.540 s.
        var t1 = Mathf.Sqrt(2 * MaxHeight / Mathf.Abs(Physics.gravity.y));
        var t2 = Mathf.Sqrt(2 * (SpawnPoint.position.y + MaxHeight - GroundY) / Mathf.Abs(Physics.gravity.y));
        // 2h/t1 equals g*t1, about 4.47 in the example: the launch speed that just reaches
        // MaxHeight.
        vY = 2 * MaxHeight / t1;
        totalT = t1 + t2;
    }

    private void LateUpdate() {
        // Clearing the bool once the Fire state is playing makes the animation play once per shot.
        if (FireAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire")) {
            FireAnim.SetBool("Fire", false);
        }
    }
    
    protected override void Fire(Vector3 point) {
        OnBeginFire();
        var firePoint = ClampFirePoint(point);
        // Flattened to the turret's own height, so LookAt only turns it horizontally.
        firePoint = new Vector3(firePoint.x, RotatePart.transform.position.y, firePoint.z);
        RotatePart.LookAt(firePoint);
        FireAnim.SetBool("Fire", true);
        SpawnProjectile(point);
    }
    
    private void SpawnProjectile(Vector3 point) {
        var firePoint = ClampFirePoint(point);
        // Covering the horizontal gap in totalT makes the shell arrive over the target just as it
        // falls to GroundY.
        float vX = (firePoint.x - SpawnPoint.position.x) / totalT;
        // The z speed is always zero or negative, whichever side of the spawn point the target
        // lies.
        float vZ = -Mathf.Abs(firePoint.z - SpawnPoint.position.z) / totalT;
        var veclocity = new Vector3(vX, vY, vZ);
        // The muzzle effect is placed one unit along the launch direction.
        SpawnSpawnEffect(SpawnPoint.position + veclocity.normalized, SpawnPoint);
        SpawnOneProjectile(veclocity);
    }
    
    private void SpawnOneProjectile(Vector3 veclocity) {
        var t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
        if (t == null) return;
        t.position = SpawnPoint.position;
        t.LookAt(new Vector3(SpawnPoint.position.x, SpawnPoint.position.y, SpawnPoint.position.z - 0.5f));
        t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
        t.GetComponent<Rigidbody>().velocity = veclocity;
        AudioManager.SpawnFx(SpawnAudio);
    }
    
    private void OnHit(TurretProjectile proj, bool ground, EnemyController ec) {
        var spawnPoint = new Vector3(proj.transform.position.x, 0.7f, proj.transform.position.z);
        SpawnHitGroundEffect(spawnPoint, Quaternion.identity);
        // Splash: every Enemy-layer collider within ExplosionRadius takes damage. The directly hit
        // enemy is skipped in the loop, so the splash does not hit it a second time.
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
