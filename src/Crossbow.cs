/*
 * Fires crossbow bolts whose count follows the turret level: one at level 1, two at level 2 and
 * three at level 3, the extra bolts turned 2 degrees to either side. Each bolt points along the
 * spawn point's forward direction and is handed OnHit, which spawns a ground effect on a ground
 * hit, otherwise damages the enemy hit, and then despawns the bolt.
 */
using UnityEngine;

public class Crossbow : Turret
{
	public Animator FireAnim;

	void LateUpdate()
	{
		if(FireAnim.GetCurrentAnimatorStateInfo(0).IsName("Fire"))
		{
			FireAnim.SetBool("Fire", false);
		}
	}

	protected override void Fire(Vector3 point)
	{
		OnBeginFire();
		base.Rotate(point);

		FireAnim.SetBool("Fire", true);
		SpawnProjectile();
	}

	void SpawnProjectile()
	{
		Vector3 veclocity = SpawnPoint.forward * vital.ProjectileVelocity;
		// A level outside 1 to 3 matches no branch and fires nothing.
		if(vital.Level == 1)
		{
			SpawnOneProjectile(veclocity);
		}
		if(vital.Level == 2)
		{
			SpawnTwoProjectile(veclocity);
		}
		if(vital.Level == 3)
		{
			SpawnThreePrijectile(veclocity);
		}
	}

	Transform SpawnOneProjectile(Vector3 veclocity, bool disableSound = false)
	{
		Transform t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
		if(t == null)
			return null;
		
		t.transform.rotation = Quaternion.LookRotation(SpawnPoint.forward);
		t.GetComponent<TurretProjectile>().enabled = true;
		t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
		t.GetComponent<Rigidbody>().velocity = veclocity;
		// Multi-bolt volleys pass true here so the spawn sound plays once per volley, not once per
		// bolt.
		if(!disableSound)
			AudioManager.SpawnFx(SpawnAudio);
		return t;
	}
	
	void SpawnTwoProjectile(Vector3 veclocity, bool disableSound = false)
	{
		Transform t1 = SpawnOneProjectile(veclocity, true);
		if(t1 != null)
		{
			t1.Rotate(Vector3.up, 2, Space.World);
			// Velocity is rebuilt from the rotated forward, since the passed velocity still points
			// straight ahead.
			t1.GetComponent<Rigidbody>().velocity = t1.forward * vital.ProjectileVelocity;
		}

		Transform t2 = SpawnOneProjectile(veclocity, true);
		if(t2 != null)
		{
			t2.Rotate(Vector3.up, -2, Space.World);
			t2.GetComponent<Rigidbody>().velocity = t2.forward * vital.ProjectileVelocity;
		}

		if(!disableSound)
		{
			AudioManager.SpawnFx(SpawnAudio);
		}
	}

	void SpawnThreePrijectile(Vector3 veclocity)
	{
		SpawnOneProjectile(veclocity, true);
		SpawnTwoProjectile(veclocity, true);
		AudioManager.SpawnFx(SpawnAudio);
	}

	void OnHit(TurretProjectile proj, bool ground, EnemyController ec)
	{
		Vector3 hitPoint = proj.transform.position;
		if(ground)
		{
			SpawnHitGroundEffect(hitPoint, proj.transform.rotation);
		}
		else
		{
			if(ec != null)
				ec.OnHit(vital, true);
		}
		TurretManager.DespawnProjectile(proj.transform);
	}
}
