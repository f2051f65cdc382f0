/*
 * Moves an enemy along +z each frame while play runs. It is held by a Stun component, slowed by a
 * SpeedDown rate, stopped short of a wall and stopped at the field end. Damage from the hit
 * methods funnels into OnHitPer01, which removes the enemy at zero Hp.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour {

    public float MaxHp = 100, Defense, Speed = 1;
    public float Hp;
    public Transform hud, DamageEffect;

    void Awake() {
        Hp = MaxHp;
    }

    void Update() {
        if (!GameManager.IsGamePlaying() || GetComponent<Stun>() != null) return;
        var sd = GetComponent<SpeedDown>();
        var p = transform.position;
        // With Speed 1 and a SpeedDown rate of 0.3, the enemy moves 0.7 units a second.
        var z = p.z + Speed * (sd != null ? 1 - sd.Rate : 1) * Time.deltaTime;
        var wall = GameManager.GetWall();
        // A wall in front stops it 1 unit short; one placed closer than that just holds it.
        if (wall != null && wall.position.z > p.z) z = Mathf.Min(z, Mathf.Max(p.z, wall.position.z - 1));
        // Whatever the wall does, the enemy never passes the field's far edge.
        z = Mathf.Min(z, GameManager.Instance.Field.max.z);
        transform.position = new Vector3(p.x, p.y, z);
    }

    public void OnHit(TurretVital vital, bool show) {
        // Defense cannot push damage below zero. For example, Atk 30 against Defense 10 gives 20,
        // and a critical damage of 1.5 makes that 30.
        float damage = Mathf.Max(0, vital.Atk - Defense);
        bool critical = Random.Range(0f, 1f) < vital.CriticalRate;
        OnHitPer01(critical ? damage * vital.CriticalDamage : damage, show, critical);
    }

    public void OnRealHit(TurretVital vital) {
        OnHitPer01(vital.RealAtk, true, false);
    }

    public void OnHitPercentPer01(float percent, bool show) {
        OnHitPer01(percent * MaxHp, show, false);
    }

    public void OnHitPer01(float damage, bool show, bool critical) {
        // An enemy already at zero ignores further hits, so OnEnemyDead is reported once per
        // enemy.
        if (Hp <= 0) return;
        Hp -= damage;
        if (show || critical) JustShowDamageEffect();
        if (Hp <= 0) {
            Destroy(gameObject);
            GameManager.OnEnemyDead(this);
        }
    }

    public void JustShowDamageEffect() {
        // Switching the effect off and on restarts it even when it is already showing.
        DamageEffect.gameObject.SetActive(false);
        DamageEffect.gameObject.SetActive(true);
    }

    public void KnockBack(float distance) {
        // Knock-back moves the enemy along -z, against its direction of walking.
        transform.position -= new Vector3(0, 0, distance);
    }
}
