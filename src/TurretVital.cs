using System;

/// <summary>
/// One row of TurretData.csv; the csv header names these fields. Each turret reads only its own
/// fields, the rest stay 0.
/// </summary>
[Serializable]
public class TurretVital
{
	public int Id, Level;
	public string Name, Desc;
	public int Cost, UnlockChapter;
	public float Atk, AttackInterval, ProjectileVelocity, CriticalRate, CriticalDamage, RealAtk, KnockbackDistance,
		DoubleShootRate, StraightHitLength, ContinueDamagePercentage, ContinueDamageDuration, ShockRate, ShockDuration,
		ExplosionRadius, DamagePer01, DamagePercentagePer01, SpeedDown, SpeedDownDuration;
}
