using UnityEngine;
using System.Collections;

/// <summary>
/// Raycasts every frame to size the beam. Hits, and misses with no collider, go to onHit and, when
/// seperateDamage is set, also to the beam's own damage-over-time.
/// </summary>
public class Beam : MonoBehaviour
{
	public LayerMask layerMask;						// Physics layers the raycast can hit.

	public Texture[] BeamFrames;					// Frames for animation.
	public float FrameStep;

	public float beamScale;							// Scale to multiply length by for texture tiling.
	public float MaxBeamLength;						// If raycast does not hit anything, beam goes to this range.
	public bool AnimateUV;							// Causes the texture to scroll instead of increasing with scale.
	public float UVTime;
	public Transform rayImpact;						// A game object to be placed at the point of impact. Optional.
	public Transform rayMuzzle;						// A game object to be placed at the muzzle tip - for beams with circular ends like laser.

	LineRenderer[] lineRenderers;
	RaycastHit hitPoint;							// Raycast hit point (if any).

	int frameNo;
	int FrameTimerID;

	float beamLength; 
	float initialBeamOffset;						// Start with different beams out of sync.

	public System.Action<RaycastHit> onHit;

	#region Damage by lost

	public bool seperateDamage;
	
	public TurretVital vital;

	public EnemyController currentEc;

	#endregion

	void Awake()
	{
		lineRenderers = transform.GetComponentsInChildren<LineRenderer>();

		if(!AnimateUV && BeamFrames.Length > 0)			// If we're animating and not scrolling, apply the first frame immediately.
			foreach(LineRenderer lr in lineRenderers)
				lr.material.mainTexture = BeamFrames[0];

		initialBeamOffset = Random.Range(0f, 5f);		// Start with different beams out of sync.
	}


	// When using a beam pooler.........
	void OnSpawned()
	{
		if(BeamFrames.Length > 1)
			Animate();

		currentEc = null;
	}
	void OnDespawned()
	{
		frameNo = 0;
		if(FrameTimerID != -1)
		{ 
			F3DTime.time.RemoveTimer(FrameTimerID); 
			FrameTimerID = -1;
		}
		currentEc = null;
	}
	void Raycast()
	{
		hitPoint = new RaycastHit();

		Ray r = new Ray(transform.position, transform.forward);

		// Texture tiling follows length times beamScale / 10; for example, length 50 with
		// beamScale 2 tiles the texture 10 times.
		float adjustedBeamLength = MaxBeamLength * (beamScale / 10); 

		if(Physics.Raycast(r, out hitPoint, MaxBeamLength, layerMask))
		{
			beamLength = Vector3.Distance(transform.position, hitPoint.point);

			foreach(LineRenderer lr in lineRenderers)
				lr.SetPosition(1, new Vector3(0, 0, beamLength));

			adjustedBeamLength = beamLength * (beamScale / 10);
			if(rayImpact)
				rayImpact.position = hitPoint.point - transform.forward * 0.5f;

			// Called every frame; OnHit only restarts Damage when the struck enemy changes.
			if(seperateDamage)
				OnHit(hitPoint);

			if(onHit != null)
				onHit(hitPoint);
		}
		else
		{
			beamLength = MaxBeamLength;
			foreach(LineRenderer lr in lineRenderers)
				lr.SetPosition(1, new Vector3(0, 0, beamLength));

			if(rayImpact)
				rayImpact.position = transform.position + transform.forward * beamLength;			

			// A miss, with no collider, stops the damage on the enemy that left the beam.
			if(seperateDamage)
				OnHit(hitPoint);

			if(onHit != null)
				onHit(hitPoint);
		}

		if(rayMuzzle)
			rayMuzzle.position = transform.position + transform.forward * 0.1f;

		foreach(LineRenderer lr in lineRenderers)
			lr.material.SetTextureScale("_MainTex", new Vector2(adjustedBeamLength, 1));	// Set texture scaling.
	}


	void OnFrameStep()
	{
		foreach(LineRenderer lr in lineRenderers)
			lr.material.mainTexture = BeamFrames[frameNo];			// Apply the current frame as the texture.
			
		frameNo++;
		if(frameNo == BeamFrames.Length)						// At end of animation, loop back to beginning.
			frameNo = 0;
	}

	// Time timer based animation for flip book style beams.

	void Animate()
	{
		if(BeamFrames.Length > 1)
		{	
			frameNo = 0;

			foreach(LineRenderer lr in lineRenderers)
				lr.material.mainTexture = BeamFrames[frameNo];		// Apply the first frame immediately.

			// The timer runs Length - 1 steps because frame 0 is already applied. With 4 frames,
			// the ticks show frames 1, 2 and 3.
			FrameTimerID = F3DTime.time.AddTimer(FrameStep, BeamFrames.Length - 1, OnFrameStep);		// Frame timer.
			frameNo = 1;	// Since we applied the first frame above, start at next frame.	
		}
	}

	void Update()
	{
		if(AnimateUV)													// If we want to scroll the texture.
			foreach(LineRenderer lr in lineRenderers)
				lr.material.SetTextureOffset("_MainTex", new Vector2(Time.time * UVTime + initialBeamOffset, 0));

		Raycast();
	}

	// seperate damage
	void OnHit(RaycastHit hit)
	{
		EnemyController ec = hit.collider == null ? null : hit.collider.gameObject.GetComponent<EnemyController>();
		// The same enemy keeps its running Damage, so ticks are not reset each frame. A new enemy
		// restarts it, and a non-enemy collider or a miss stops it.
		if(currentEc == null && ec != null || (currentEc != null && ec != null && currentEc != ec))
		{
			currentEc = ec;
			StopCoroutine("Damage");
			StartCoroutine("Damage");
		}
		else if(currentEc != null && ec == null)
		{
			currentEc = null;
			StopCoroutine("Damage");
		}
	}

	IEnumerator Damage()
	{
		if(currentEc == null)
			yield break;

		float time = 0;
		// Starting just below zero makes the first tick show its effect.
		float nextShowEffecTime = -0.001f;
		currentEc.JustShowDamageEffect();
		while(true)
		{
			if(currentEc == null)
				break;

			// Ticks come every 0.1 seconds, but effects show about every third of a second, for
			// example at 0, 0.4 and 0.7.
			bool show = time >= nextShowEffecTime;
			if(show)
				nextShowEffecTime += 0.33333334f;
			// Critical ticks multiply DamagePer01 by CriticalDamage and are always shown.
			if(Random.Range(0f, 1f) < vital.CriticalRate)
				currentEc.OnHitPer01(vital.DamagePer01 * vital.CriticalDamage, true, true);
			else
				currentEc.OnHitPer01(vital.DamagePer01, show, false);

			// DamagePer01 is dealt per 0.1-second tick, so ten times a second.
			yield return new WaitForSeconds(0.1f);
			if(currentEc == null)
				break;

			time += 0.1f;
			// Each second the effect schedule restarts and the damage effect is shown again.
			if(time >= 1)
			{
				time = 0;
				nextShowEffecTime = -0.001f;
				currentEc.JustShowDamageEffect();	
			}
		}
	}
}
