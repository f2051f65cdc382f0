/*
 * Fires projectiles along the barrel's forward direction on every frame the player touches a
 * target, with a Fire animator bool that is cleared after the touch ends. Each hit spawns an
 * impact effect, damages the enemy with a random flag that is true about half the time, and knocks
 * it back.
 */
using UnityEngine;

public class Machinegun : Turret {
    
    public Animator FireAnim;
    
    protected override void Update() {
        if (!GameManager.IsGamePlaying()) {
            // There is no beam here, so leaving play needs no teardown.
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
                    Fire(hit.collider.bounds.center);
                } else {
                    Fire(hit.point);
                }
            }
        } else {
            // On release the bool is cleared while the Fire state is still playing. isFiring is
            // dropped only on a later frame, once the animator has left that state.
            if (FireAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire")) {
                FireAnim.SetBool("Fire", false);
            } else {
                isFiring = false;
            }
        }
    }
    
    protected override void Fire(Vector3 point) {
        OnBeginFire();
        // Rotate is called before the spawn, and the shot direction is read from
        // SpawnPoint.forward.
        Rotate(point);
        FireAnim.SetBool("Fire", true);
        SpawnProjectile(point);
    }

    private void SpawnProjectile(Vector3 endPoint) {
        // Velocity follows the barrel rather than the aim point; endPoint only places the muzzle
        // effect.
        var velocity = SpawnPoint.forward * vital.ProjectileVelocity;
        var t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
        if (t == null) return;
        t.position = SpawnPoint.position;
        t.rotation = Quaternion.LookRotation(SpawnPoint.forward);
        t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
        t.GetComponent<Rigidbody>().velocity = velocity;
        SpawnSpawnEffect(endPoint, SpawnPoint);
        AudioManager.SpawnFx(SpawnAudio);
    }

    private void OnHit(TurretProjectile proj, bool ground, EnemyController ec) {
        // Ground hits put the effect at y 0.7; enemy hits keep the projectile's own height.
        var spawnPoint = new Vector3(proj.transform.position.x, ground ? 0.7f : proj.transform.position.y, proj.transform.position.z);
        SpawnHitGroundEffect(spawnPoint, Quaternion.identity);
        if (ec != null) {
            ec.OnHit(vital, Random.Range(0f, 1f) < 0.5f);
            ec.KnockBack(vital.KnockbackDistance);
        }
        TurretManager.DespawnProjectile(proj.transform);
    }
}
