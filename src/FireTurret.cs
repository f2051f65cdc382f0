/*
 * Fires poisoning projectiles from a turret in a spread that depends on its level. Fire turns the
 * turret, spawns the muzzle effect, raises the animator's Fire flag and passes the target to
 * SpawnProjectile, which chooses the bullet count from vital.Level. Each bullet reports to OnHit,
 * which shows the impact, damages and poisons the enemy, and returns the projectile to
 * TurretManager.
 */
using UnityEngine;

public class FireTurret : Turret 
{
    #region Public Members
    public Animator FireAnim;

    #endregion // Public Members

    #region Private Functions

    void LateUpdate()
    {
        // The Fire bool acts as a one-shot trigger: it is cleared once the animator is in the Fire
        // state, so the next Fire call can restart the animation.
        if (FireAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire"))
        {
            FireAnim.SetBool("Fire", false);
           
        }
    }

    protected override void Fire(Vector3 point)
    {
        this.OnBeginFire();

        var firePoint = ClampFirePoint(point);

        Rotate(point);

        SpawnSpawnEffect(firePoint, SpawnPoint);
        FireAnim.SetBool("Fire", true);

        SpawnProjectile(point);
    }

    void SpawnProjectile(Vector3 point)
    {
        Vector3 firePoint = ClampFirePoint(point);
        Vector3 veclocity = SpawnPoint.forward * vital.ProjectileVelocity;

        // Levels 1, 2 and 3 spawn one, two and three bullets; any other level spawns none.
        if (vital.Level == 1)
        {
            SpawnOneProjectile(firePoint, veclocity);
        }
        if (vital.Level == 2)
        {
            SpawnTwoProjectile(firePoint, veclocity);
        }
        if (vital.Level == 3)
        {
            SpawnThreePrijectile(firePoint, veclocity);
        }
    }

    private Transform SpawnOneProjectile(Vector3 endPos, Vector3 veclocity, bool disableSound = false)
    {
        var bullet = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
        if (bullet == null)
            return null;

        bullet.LookAt(endPos);

        var bulletscript = bullet.GetComponent<TurretProjectile>();
        bulletscript.enabled = true;
        bulletscript.SetOnHit(OnHit);

        bullet.GetComponent<Rigidbody>().velocity = veclocity;

        if (!disableSound)
        {
            AudioManager.SpawnFx(SpawnAudio);
        }

        return bullet;
    }

    void SpawnTwoProjectile(Vector3 firePoint, Vector3 veclocity, bool disableSound = false)
    {
        var t1 = SpawnOneProjectile(firePoint, veclocity, true);
        if (t1 != null)
        {
            // Each side bullet turns 3.5 degrees about world up and gets a new velocity along its
            // turned forward, so level 3 fans out at centre, +3.5 and -3.5 degrees.
            t1.Rotate(Vector3.up, 3.5f, Space.World);
            t1.GetComponent<Rigidbody>().velocity = t1.forward * vital.ProjectileVelocity;
        }

        var t2 = SpawnOneProjectile(firePoint, veclocity, true);
        if (t2 != null)
        {
            t2.Rotate(Vector3.up, -3.5f, Space.World);
            t2.GetComponent<Rigidbody>().velocity = t2.forward * vital.ProjectileVelocity;
        }

        if (!disableSound)
        {
            AudioManager.SpawnFx(SpawnAudio);
        }
    }

    private void SpawnThreePrijectile(Vector3 firePoint, Vector3 veclocity)
    {
        // Both calls pass true to stay silent, so the whole volley plays SpawnAudio once.
        SpawnOneProjectile(firePoint, veclocity, true);
        SpawnTwoProjectile(firePoint, veclocity, true);

        AudioManager.SpawnFx(SpawnAudio);
    }

    void OnHit(TurretProjectile proj, bool ground, EnemyController ec)
    {
        // A ground hit puts the effect 0.5 above the projectile (y 0.2 gives 0.7); other hits use
        // a fixed height of 1.5.
        var pos = new Vector3(proj.transform.position.x, ground ? proj.transform.position.y + 0.5f : 1.5f, proj.transform.position.z);
        SpawnHitGroundEffect(pos, Quaternion.Euler(0f, 180f, 0f));

        if (ec != null)
        {
            ec.OnRealHit(vital);

            var poison = ec.GetComponent<Poison>();
            // Poison is added only when the enemy has none, so later hits neither stack nor
            // refresh it; for example, 0.2 times a RealAtk of 50 passes 10 to DelayBuff.
            if (poison == null)
            {
                ec.gameObject.AddComponent<Poison>().DelayBuff(vital.ContinueDamagePercentage * vital.RealAtk,
                    vital.ContinueDamageDuration);
            }
        }

        TurretManager.DespawnProjectile(proj.transform);
    }

    #endregion // Private Functions
}
