/*
 * Fires one projectile, with no level-based spread, on each frame a touch lands on something.
 * Update turns the touch into a raycast, aims at an enemy's bounds centre or at the hit point, and
 * calls Fire unless the game is not playing or isAttacking is set. With no touch held, Update
 * clears the animator's Fire flag. OnHit shows a ground effect or damages and knocks back the
 * enemy, then returns the projectile.
 */
using UnityEngine;

public class Gatling : Turret
{
    #region Public Members

    public Animator FireAnim;

    public Transform[] SpawnEffectPoints;

    #endregion // Public Members

    #region Private Functions

    protected override void Update()
    {
        if (!GameManager.IsGamePlaying())
            return;
        if (isAttacking)
            return;

        var pos = new Vector3();
        if (InputManager.GetTouchPosition(out pos))
        {
            var ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit rh;
            // A touch whose ray hits nothing on HitMask within 100 units fires nothing.
            if (Physics.Raycast(ray, out rh, 100, TurretManager.Instance.HitMask))
            {
                var ec = rh.collider.gameObject.GetComponent<EnemyController>();
                if (ec != null)
                {
                    // An enemy is aimed at through its collider's bounds centre, not the surface
                    // point the ray hit.
                    Fire(rh.collider.bounds.center);
                }
                else
                {
                    Fire(rh.point);
                }
            }
        }
        else
        {
            if (FireAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire"))
            {
                FireAnim.SetBool("Fire", false);
            }
        }
    }

    protected override void Fire(Vector3 point)
    {
        OnBeginFire();

        Rotate(point);
        FireAnim.SetBool("Fire", true);

        SpawnProjectile(point);
    }

    private void SpawnProjectile(Vector3 point)
    {
        for (var i = 0; i < SpawnEffectPoints.Length; i++)
        {
            SpawnSpawnEffect(point, SpawnEffectPoints[i]);
        }

        SpawnOneProjectile();
        AudioManager.SpawnFx(SpawnAudio);
    }

    private void SpawnOneProjectile()
    {
        Vector3 veclocity = SpawnPoint.forward * vital.ProjectileVelocity;

        var bullet = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
        if (bullet == null)
            return;
        bullet.position = SpawnPoint.position;
        bullet.rotation = Quaternion.LookRotation(SpawnPoint.forward);

        var bulletscript = bullet.GetComponent<TurretProjectile>();
        bulletscript.SetOnHit(OnHit);

        bullet.GetComponent<Rigidbody>().velocity = veclocity;
    }

    void OnHit(TurretProjectile proj, bool ground, EnemyController ec)
    {
        Vector3 spawnPos = proj.transform.position;
        // A ground hit only shows the effect; damage and knockback apply only when ground is
        // false.
        if (ground)
        {
            SpawnHitGroundEffect(spawnPos,Quaternion.identity );
        }
        else if (ec != null)
        {
            // The second argument is true on about half of all hits.
            ec.OnHit(vital, Random.Range(0f, 1f) < 0.5f);
            ec.KnockBack(vital.KnockbackDistance);
        }

        TurretManager.DespawnProjectile(proj.transform);
    }

    #endregion // Private Functions
}
