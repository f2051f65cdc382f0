/*
 * Drives battles through the host's text commands and checks each turret's damage, projectiles,
 * status effects and the end of a level. Every test starts with Play, which switches to one turret
 * and gives it its own copy of the vital stats with criticals off, so a test can change stats
 * freely. Helpers freeze enemies, hold the pointer on Enemy1, or count live objects of a type. The
 * Hp assertions start from 100 unless a test sets another value.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleTests : GameTest
{
	static EnemyController E(string name = "Enemy1")
	{
		return Get<EnemyController>(name);
	}

	// Vital copied: the data's rows are shared.
	static TurretVital Play(int id, int level = 1)
	{
		Run("call ChapterSelect OnStartBtnClick");
		TurretManager.SwitchTurret(id, level, false);
		var t = TurretManager.Instance.Turrets[id];
		var v = new TurretVital();
		// GetFields with no flags returns only public fields, so a stat kept in a property or a
		// private field is not carried into the copy.
		foreach (var f in typeof(TurretVital).GetFields())
			f.SetValue(v, f.GetValue(t.vital));
		// With criticals off, each hit deals a fixed amount. Tests that want crits set
		// CriticalRate on the returned copy afterwards.
		v.CriticalRate = 0;
		return t.vital = v;
	}

	/// <summary>
	/// Only enemies that exist at the call are stopped, so call it after any enemy command.
	/// </summary>
	static void Still()
	{
		foreach (var e in Object.FindObjectsOfType<EnemyController>())
			e.Speed = 0;
	}

	/// <summary>
	/// Projects Enemy1's collider centre to the screen and presses the left button without
	/// releasing, so the touch lasts until a later step moves it.
	/// </summary>
	static void Hold()
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(Get<Collider>("Enemy1").bounds.center);
		Input.SetMouseButton(0, true);
	}

	// The enemy steps out of the beam while the touch is on open sky, so the beam hits nothing.
	static void LeaveTheBeam(EnemyController e)
	{
		// Both the pointer and the enemy move, so neither re-aiming nor the old beam line can keep
		// landing ticks. Hp is sampled before the half-second wait and must not change.
		Input.mousePosition = new Vector3(640, 719, 0);
		e.transform.position += Vector3.right * 3;
		float hp = e.Hp;
		Run("wait 0.5");
		Assert.Equal(hp, e.Hp);
	}

	/// <summary>
	/// Counts live objects of type T, used to check that projectiles and beams were spawned or
	/// removed.
	/// </summary>
	static int Count<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().Length;
	}

	/// <summary>
	/// For each turret id 0 to 11, a one-second touch on Enemy1 must hurt it while Enemy2 stays at
	/// exactly 100.
	/// </summary>
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	[InlineData(6)]
	[InlineData(7)]
	[InlineData(8)]
	[InlineData(9)]
	[InlineData(10)]
	[InlineData(11)]
	public void TurretFiresOnTheTouchedEnemyAndDamagesIt(int id)
	{
		Play(id);
		var e = E();
		Run("touch Enemy1 1");
		Assert.True(e.Hp < 100);
		Assert.Equal(100, E("Enemy2").Hp);
	}

	[Fact]
	public void MachinegunFiresWhileTheTouchIsHeldAndKnocksBack()
	{
		// Two hits land over the 0.4 s touch and the following second. Each costs Atk, and each
		// pushes the stopped enemy back by KnockbackDistance from z 12; with Atk 10, for example,
		// Hp ends at 80. The second wait shows that firing stopped when the touch ended.
		var v = Play(0);
		var e = E();
		e.Speed = 0;
		Run("touch Enemy1 0.4");
		Run("wait 1");
		Assert.Equal(100 - 2 * v.Atk, e.Hp);
		Assert.Equal(12 - 2 * v.KnockbackDistance, e.transform.position.z, 3);
		Run("wait 1");
		Assert.Equal(100 - 2 * v.Atk, e.Hp);
	}

	[Fact]
	public void GatlingFiresEachIntervalWithAMuzzleEffectAtEveryPoint()
	{
		// Three projectiles after a 0.3 s touch, and three children under every effect point,
		// means each point gains one muzzle effect per projectile.
		Play(5);
		Run("touch Enemy1 0.3");
		Assert.Equal(3, Count<TurretProjectile>());
		Assert.All(Get<Gatling>("Gatling").SpawnEffectPoints, p => Assert.Equal(3, p.childCount));
	}

	[Fact]
	public void CannonShellHitsEveryEnemyBehindItInLineOnceEachAndMayFireTwice()
	{
		// DoubleShootRate 1 makes the second shell fire every time. Both extra enemies stand at x
		// 34.5, in line with Enemy1. Enemy4, 3 behind, takes 2·Atk (one per shell) like Enemy1,
		// while Enemy5, 8 behind, stays at 100.
		var v = Play(1);
		v.DoubleShootRate = 1;
		Run("enemy 34.5 9"); // 3 behind
		Run("enemy 34.5 4"); // 8 behind
		Still();
		Run("touch Enemy1 0.1");
		Run("wait 1.5");
		Assert.Equal(100 - 2 * v.Atk, E().Hp);
		Assert.Equal(100 - 2 * v.Atk, E("Enemy4").Hp);
		Assert.Equal(100, E("Enemy5").Hp);
	}

	[Theory]
	[InlineData(2, 1, "0")]
	[InlineData(2, 2, "-2 2")]
	[InlineData(2, 3, "-2 0 2")]
	[InlineData(3, 1, "0")]
	[InlineData(3, 2, "-2 2")]
	[InlineData(3, 3, "-2 0 2")]
	public void BoltsFanOutByLevel(int id, int level, string degrees)
	{
		// A bolt's heading is asin(vx/|v|) in degrees, rounded and sorted. Every Rigidbody in the
		// scene is read as a bolt. Level 1 shoots straight, level 2 at ±2°, and level 3 adds a
		// centre bolt.
		Play(id, level);
		Run("touch Enemy1 0.05");
		var angles = Object.FindObjectsOfType<Rigidbody>().Select(r => Math.Round(Math.Asin(r.velocity.x / r.velocity.magnitude) * 180 / Math.PI));
		Assert.Equal(degrees, string.Join(" ", angles.OrderBy(a => a)));
	}

	[Fact]
	public void CrystalIndicatorHidesOnFiringAndComesBack()
	{
		// The indicator must be hidden 0.05 s into the touch and shown again within the next 0.2
		// s.
		Play(3);
		Run("touch Enemy1 0.05");
		var indicator = Get<Crystal>("Crystal").ProjectileIndicator.gameObject;
		Assert.False(indicator.activeSelf);
		Run("wait 0.2");
		Assert.True(indicator.activeSelf);
	}

	[Fact]
	public void FireTurretDealsRealDamageAndOnePoisonThatEnds()
	{
		// Defense 50 does not enter the expected values, so RealAtk passes through defense. After
		// two hits and one poison tick of ContinueDamagePercentage·RealAtk there must be a single
		// Poison. Four seconds later it has ticked ContinueDamageDuration times in all and removed
		// itself.
		var v = Play(4);
		var e = E();
		e.Defense = 50;
		Run("touch Enemy1 1");
		Run("wait 1");
		float tick = v.ContinueDamagePercentage * v.RealAtk;
		Assert.Equal(100 - 2 * v.RealAtk - tick, e.Hp, 3);
		Assert.Single(e.gameObject.GetComponents<Poison>());
		Run("wait 4");
		Assert.Equal(100 - 2 * v.RealAtk - v.ContinueDamageDuration * tick, e.Hp, 3);
		Assert.Null(e.GetComponent<Poison>());
	}

	[Fact]
	public void HammerStunStopsTheWalkForShockDuration()
	{
		// ShockRate 1 makes every hit stun. By 0.8 s one hit has landed and a Stun is attached. z
		// stays fixed over the next 0.5 s, and by 1.9 s the stun is gone and the enemy walks
		// again.
		var v = Play(7);
		v.ShockRate = 1;
		var e = E();
		Run("touch Enemy1 0.1");
		Run("wait 0.7");
		Assert.Equal(100 - v.Atk, e.Hp);
		Assert.NotNull(e.GetComponent<Stun>());
		float z = e.transform.position.z;
		Run("wait 0.5");
		Assert.Equal(z, e.transform.position.z);
		Run("wait 0.6");
		Assert.Null(e.GetComponent<Stun>());
		Assert.True(e.transform.position.z > z);
	}

	[Theory]
	[InlineData(9, 1, "34.5")]
	[InlineData(11, 1, "34.5 32")]
	[InlineData(11, 3, "34.5 32 37 39.5")]
	public void ShellsFallOnTheFirePointsAndHurtEveryEnemyInTheBlast(int id, int level, string xs)
	{
		// Every enemy, including the one spawned at x 37, is frozen and raised to 1000 Hp, so
		// several blasts can land without killing. Hit effects found by name must match the
		// expected x points near z 12. Each enemy must lose Atk once for every effect whose
		// ExplosionRadius sphere holds its collider.
		var v = Play(id, level);
		Run("enemy 37 11");
		Still();
		var enemies = Object.FindObjectsOfType<EnemyController>();
		foreach (var e in enemies)
			e.Hp = 1000;
		Run("touch Enemy1 0.1");
		Run("wait 0.5");
		var hits = Object.FindObjectsOfType<Transform>().Where(t => t.name == "HitEffect").Select(t => t.position).ToList();
		Assert.Equal(xs.Split(' ').Length, hits.Count);
		foreach (var x in xs.Split(' ').Select(float.Parse))
			Assert.Contains(hits, p => Mathf.Abs(p.x - x) < 0.7f && Mathf.Abs(p.z - 12) < 3);
		// Only colliders on the Enemy layer count as inside a blast.
		int mask = LayerMask.GetMask("Enemy");
		foreach (var e in enemies)
			Assert.Equal(1000 - v.Atk * hits.Count(p => Physics.OverlapSphere(p, v.ExplosionRadius, mask).Contains(e.GetComponent<Collider>())), e.Hp);
		Assert.True(E().Hp < 1000);
		Assert.Equal(1000, E("Enemy2").Hp);
	}

	[Fact]
	public void GaussBeamHurtsTenTimesASecondSlowsAndGoesWithTheCloseSound()
	{
		// A one-second touch gives ten ticks of DamagePer01. Afterwards no Beam remains, and the
		// close sound plays instead of the loop. During the next 0.5 s Hp holds while z moves
		// 0.5·(1 − SpeedDown), a unit-per-second walk slowed by SpeedDown. The slow is gone within
		// 2 s, and then a held beam is shown to stop landing ticks.
		var v = Play(6);
		var e = E();
		Run("touch Enemy1 1");
		Assert.Equal(100 - 10 * v.DamagePer01, e.Hp, 3);
		Assert.Equal(0, Count<Beam>());
		Assert.True(Get<Gauss>("Gauss").Close.isPlaying);
		Assert.False(Get<Gauss>("Gauss").Loop.isPlaying);
		float z = e.transform.position.z;
		Run("wait 0.5");
		Assert.Equal(100 - 10 * v.DamagePer01, e.Hp, 3);
		Assert.Equal(z + 0.5f * (1 - v.SpeedDown), e.transform.position.z, 3);
		Run("wait 2");
		Assert.Null(e.GetComponent<SpeedDown>());
		Hold();
		Run("wait 0.2");
		LeaveTheBeam(e);
	}

	[Fact]
	public void PlasmaAlsoTakesAShareOfMaxHpEachTick()
	{
		// Setting MaxHp 200 while Hp is 100 shows the share is taken from max Hp. Each of the ten
		// ticks costs DamagePer01 + DamagePercentagePer01·200.
		var v = Play(10);
		var e = E();
		e.MaxHp = 200;
		Run("touch Enemy1 1");
		Assert.Equal(100 - 10 * (v.DamagePer01 + v.DamagePercentagePer01 * 200), e.Hp, 3);
	}

	[Theory]
	[InlineData(2)]
	[InlineData(1)]
	public void LaserBeamsDealCriticalTicksThemselvesAndGoWhenPlayStops(int beams)
	{
		// With every tick critical, one second costs beams·10·DamagePer01·CriticalDamage. Clearing
		// SpawnPoint2 leaves a single beam. Pausing must remove all beams within 0.1 s and play
		// the close sound.
		var v = Play(8);
		v.CriticalRate = 1;
		var laser = Get<Laser>("Laser");
		if (beams == 1)
			laser.SpawnPoint2 = null;
		Still();
		Hold();
		Run("wait 1");
		var shown = Object.FindObjectsOfType<Beam>();
		Assert.Equal(beams, shown.Length);
		Assert.All(shown, b => Assert.Equal(b.transform.position.z - 12.5f, b.GetComponentsInChildren<LineRenderer>()[0].GetPosition(1).z, 1)); // to the front face
		Assert.Equal(100 - beams * 10 * v.DamagePer01 * v.CriticalDamage, E().Hp, 3);
		LeaveTheBeam(E());
		Run("call FightPanel OnPauseBtnClick");
		Run("wait 0.1");
		Assert.Equal(0, Count<Beam>());
		Assert.True(laser.Close.isPlaying);
	}

	[Fact]
	public void FireTurretsOneShotBeamGrowsWithItsTipAndIsResetWhenDespawned()
	{
		// The hit box centre advances Speed·0.3 in 0.3 s, and the impact marker stays on it. The
		// line gains bent points. Frames steps four frames of 1/30 s and counts distinct textures,
		// so 2 means the texture animates.
		Play(4);
		Run("touch Enemy1 0.1");
		var b = Object.FindObjectsOfType<OneShotBeam>().Single();
		var line = b.GetComponent<LineRenderer>();
		int Frames()
		{
			return Enumerable.Range(0, 4).Select(i => { Engine.Step(1 / 30f); return line.material.mainTexture; }).Distinct().Count();
		}
		float z = b.HitCheck.center.z;
		Run("wait 0.3");
		Assert.Equal(z + 0.3f * b.Speed, b.HitCheck.center.z, 3);
		Assert.Equal(b.HitCheck.center.z, b.rayImpact.localPosition.z, 3);
		Assert.True(line.positionCount > 2);
		Assert.NotEqual(0, line.GetPosition(1).x);
		Assert.Equal(2, Frames());
		Run("wait 1");
		// Once despawned, the beam compares equal to null, yet its fields show the reset: hit box
		// back at -0.5, two line points and a texture that no longer changes.
		Assert.True(b == null);
		Assert.Equal(-0.5f, b.HitCheck.center.z);
		Assert.Equal(2, line.positionCount);
		Assert.Equal(1, Frames());
	}

	[Theory]
	[InlineData(5, 0, 93)]
	[InlineData(5, 1, 86)]
	[InlineData(20, 1, 100)]
	public void HitsDealAtkLessDefenseTimesCriticalDamage(float defense, float criticalRate, float hp)
	{
		// The rows expect a loss of 7 at defense 5, 14 with every hit critical, and none at
		// defense 20.
		Play(0).CriticalRate = criticalRate;
		var e = E();
		e.Defense = defense;
		Run("touch Enemy1 0.1");
		Run("wait 1");
		Assert.Equal(hp, e.Hp);
	}

	[Fact]
	public void BoltThatHitsNothingDespawnsAfterItsLifeTime()
	{
		// The two level-2 bolts leave Enemy1 at 100 and are still alive at 1.1 s, but gone by 3.1
		// s, which brackets their lifetime.
		Play(2, 2);
		Run("touch Enemy1 0.1");
		Run("wait 1");
		Assert.Equal(100, E().Hp);
		Assert.Equal(2, Count<TurretProjectile>());
		Run("wait 2");
		Assert.Equal(0, Count<TurretProjectile>());
	}

	[Fact]
	public void LevelEndsWhenTheLastEnemyFalls()
	{
		// Enemy1 dies from the touch and is removed, but play goes on while two enemies remain.
		// Killing both in one frame stops play. Within a second, chapter select replaces the fight
		// panel and the saved level becomes 2.
		Play(0);
		E().Hp = 1;
		Run("touch Enemy1 1");
		Assert.Null(Program.Find("Enemy1"));
		Assert.True(GameManager.IsGamePlaying());
		E("Enemy2").OnHitPer01(100, false, false);
		E("Enemy3").OnHitPer01(100, false, false); // same frame
		Assert.False(GameManager.IsGamePlaying());
		Run("wait 1");
		Assert.False(Program.Find("FightPanel").activeSelf);
		Assert.True(Program.Find("ChapterSelect").activeSelf);
		Assert.Equal(2, DataManager.GetCurrentLevel());
	}
}
