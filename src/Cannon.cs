/*
 * Fires cannon projectiles and resolves their hits. Fire plays the spawn effect, sets the
 * animator's Fire bool (cleared in LateUpdate once the Fire state is reached) and launches one
 * projectile, sometimes a second 0.2 seconds later. OnHit damages the struck enemy and each other
 * enemy on a ray behind the impact, then despawns the projectile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cannon : Turret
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
		Vector3 FirePoint = ClampFirePoint(point);
		base.Rotate(point);

		SpawnSpawnEffect(FirePoint, SpawnPoint);
		FireAnim.SetBool("Fire", true);
		StartCoroutine(SpawnProjectile());
	}

	IEnumerator SpawnProjectile()
	{
		// Velocity is taken once, so a delayed second shot keeps the aim of the first.
		Vector3 veclocity = SpawnPoint.forward * vital.ProjectileVelocity;
		SpawnOneProjectile(veclocity);
		bool doubleShoot = Random.Range(0f, 1f) < vital.DoubleShootRate;
		if(doubleShoot)
		{
			yield return new WaitForSeconds(0.2f);
			SpawnOneProjectile(veclocity);
		}
	}

	void SpawnOneProjectile(Vector3 veclocity)
	{
		Transform t = TurretManager.SpawnProjectile(Projectile, SpawnPoint.position, Quaternion.identity);
		if(t == null)
			return;
		
		t.transform.position = SpawnPoint.position;
		t.GetComponent<TurretProjectile>().SetOnHit(OnHit);
		t.GetComponent<Rigidbody>().velocity = veclocity;
		AudioManager.SpawnFx(SpawnAudio);
	}

	//hit event from proj
	void OnHit(TurretProjectile proj, bool ground, EnemyController ec)
	{
		// A ground hit lifts the effect 1 unit, e.g. y 0.2 gives 1.2; any other hit uses height
		// 1.5.
		Vector3 hitPoint = new Vector3(proj.transform.position.x, ground ? proj.transform.position.y + 1 : 1.5f, proj.transform.position.z);
		SpawnHitGroundEffect(hitPoint, Quaternion.Euler(0, 180, 0));

		RaycastHit[] hits = Physics.RaycastAll(hitPoint, -Vector3.forward, vital.StraightHitLength, LayerMask.GetMask("Enemy"));
		if(ec != null)
			ec.OnHit(vital, true);
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit hitInfo = hits[i];
			EnemyController ec2 = hitInfo.collider.gameObject.GetComponent<EnemyController>();
			// Skipping ec keeps the directly hit enemy from taking damage twice.
			if(ec2 != null && ec2 != ec)
			{
				ec2.OnHit(vital, true);
			}
		}
		TurretManager.DespawnProjectile(proj.transform);
	}

}
