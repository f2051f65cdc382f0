/*
 * Fires crystal projectiles at a clamped target point, one, two or three per shot by turret level,
 * and resolves their hits. OnBeginFire is overridden to set isAttacking and restart the
 * ResetAttack and ResetAnim coroutines by name. Fire aims and hides a projectile indicator, then
 * shows it again 0.2 seconds later turned to 180 degrees. OnHit places a hit effect, damages any
 * enemy struck and despawns the projectile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crystal : Turret
{
	public Animator FireAnim;
	public Transform ProjectileIndicator;

	protected override void OnBeginFire()
	{
		isAttacking = true;
		// Stopping by name before starting keeps only one instance of each coroutine running when
		// shots come quickly.
		StopCoroutine("ResetAttack");
		StartCoroutine("ResetAttack");
		StopCoroutine("ResetAnim");
		StartCoroutine("ResetAnim");
	}

	protected override void Fire(Vector3 point)
	{
		OnBeginFire();

		Vector3 p = ClampFirePoint(point);
		ProjectileIndicator.LookAt(p);
		ProjectileIndicator.gameObject.SetActive(false);
		StartCoroutine(ShowProjectileIndicator());
		
		// The raw point is passed on; SpawnProjectile clamps it again itself.
		SpawnProjectile(point);
	}

	IEnumerator ShowProjectileIndicator()
	{
		yield return new WaitForSeconds(0.2f);
		ProjectileIndicator.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
		ProjectileIndicator.gameObject.SetActive(true);
	}

	void SpawnProjectile(Vector3 point)
	{
		Vector3 endPos = ClampFirePoint(point);
		// Direction runs from the spawn point to the clamped end point, scaled to
		// ProjectileVelocity, rather than along the spawn point's forward.
		Vector3 veclocity = (endPos - SpawnPoint.position).normalized * vital.ProjectileVelocity;
		if(vital.Level == 1)
		{
			SpawnOneProjectile(endPos, veclocity);
		}
		if(vital.Level == 2)
		{
			SpawnTwoProjectile(endPos, veclocity);
		}
		if(vital.Level == 3)
		{
			SpawnThreePrijectile(endPos, veclocity);
		}
	}

	Transform SpawnOneProjectile(Vector3 endPos, Vector3 veclocity, bool disableSound = false)
	{
		Transform t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
		if(t == null)
			return null;
		
		t.LookAt(endPos);
		t.GetComponent<TurretProjectile>().enabled = true;
		t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
		t.GetComponent<Rigidbody>().velocity = veclocity;
		if(!disableSound)
			AudioManager.SpawnFx(SpawnAudio);
		return t;
	}
	
	void SpawnTwoProjectile(Vector3 firePoint, Vector3 veclocity, bool disableSound = false)
	{
		Transform t1 = SpawnOneProjectile(firePoint, veclocity, true);
		if(t1 != null)
		{
			// The turn is about world up, and velocity is rebuilt from the new forward so the
			// projectile flies the turned way.
			t1.Rotate(Vector3.up, 2, Space.World);
			t1.GetComponent<Rigidbody>().velocity = t1.forward * vital.ProjectileVelocity;
		}


		Transform t2 = SpawnOneProjectile(firePoint, veclocity, true);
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

	void SpawnThreePrijectile(Vector3 firePoint, Vector3 veclocity)
	{
		SpawnOneProjectile(firePoint, veclocity, true);
		SpawnTwoProjectile(firePoint, veclocity, true);
		AudioManager.SpawnFx(SpawnAudio);
	}

	//hit event from proj
	void OnHit(TurretProjectile proj, bool ground, EnemyController ec)
	{
		// A ground hit puts the effect at fixed height 0.7; other hits keep the projectile's own
		// height.
		Vector3 hitPoint = new Vector3(proj.transform.position.x, ground ? 0.7f : proj.transform.position.y, proj.transform.position.z);
		SpawnHitGroundEffect(hitPoint, proj.transform.rotation);

		if(ec != null)
			ec.OnHit(vital, true);
		
		TurretManager.DespawnProjectile(proj.transform);
	}
}
