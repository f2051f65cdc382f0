using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the turrets: fires where the player touches, at most once per vital.AttackInterval.
/// </summary>
public abstract class Turret : MonoBehaviour {

    public Transform SpawnPoint, RotatePart, Projectile;
    public AudioSource SpawnAudio;
    public Transform SpawnEffect, HitGroundEffect;

    [System.NonSerialized]
    public TurretVital vital;

    protected bool isAttacking, isFiring;
    protected Vector3 rotatePointPos;

    private int shots;

    protected virtual void OnEnable() {
        rotatePointPos = RotatePart.position;
    }

    // Switching out stops the reset coroutines, which would leave the turret unable to fire.
    void OnDisable() {
        isAttacking = isFiring = false;
    }

    protected virtual void Update() {
        if (!GameManager.IsGamePlaying() || isAttacking) return;
        var point = new Vector3();
        if (InputManager.GetTouchPosition(out point)) {
            var ray = Camera.main.ScreenPointToRay(point);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f, TurretManager.Instance.HitMask)) {
                var ec = hit.collider.gameObject.GetComponent<EnemyController>();
                Fire(ec != null ? hit.collider.bounds.center : hit.point);
            }
        }
    }

    protected virtual void OnBeginFire() {
        isAttacking = isFiring = true;
        StartCoroutine("ResetAttack");
        StartCoroutine("ResetAnim");
    }

    protected abstract void Fire(Vector3 point);

    protected Vector3 ClampFirePoint(Vector3 p) {
        var f = GameManager.Instance.Field;
        return new Vector3(Mathf.Clamp(p.x, f.min.x, f.max.x), p.y, Mathf.Clamp(p.z, f.min.z, f.max.z));
    }

    protected void Rotate(Vector3 point) {
        RotatePart.LookAt(ClampFirePoint(point));
    }

    protected void SpawnSpawnEffect(Vector3 point, Transform spawnPoint) {
        if (SpawnEffect != null)
            SpawnForASecond(SpawnEffect, spawnPoint.position, Quaternion.LookRotation(point - spawnPoint.position), spawnPoint);
    }

    protected void SpawnHitGroundEffect(Vector3 pos, Quaternion rot) {
        if (HitGroundEffect != null) SpawnForASecond(HitGroundEffect, pos, rot, null);
    }

    // Run on TurretManager: this turret may be switched out (and its coroutines stopped) meanwhile.
    private static void SpawnForASecond(Transform prefab, Vector3 pos, Quaternion rot, Transform parent) {
        TurretManager.Instance.StartCoroutine(Despawn(TurretManager.SpawnProjectile(prefab, pos, rot, parent)));
    }

    private static IEnumerator Despawn(Transform t) {
        yield return new WaitForSeconds(1);
        TurretManager.DespawnProjectile(t);
    }

    IEnumerator ResetAttack() {
        yield return new WaitForSeconds(vital.AttackInterval);
        isAttacking = false;
    }

    // Only the routine of the newest shot resets, so the pose holds while shots keep coming.
    IEnumerator ResetAnim() {
        int shot = ++shots;
        yield return new WaitForSeconds(1);
        if (shot != shots) yield break;
        isFiring = false;
        RotatePart.rotation = Quaternion.Euler(0, 180, 0);
    }
}
