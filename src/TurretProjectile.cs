using UnityEngine;

/// <summary>
/// Checks each frame the segment it moved along, so a fast projectile cannot pass through a target.
/// </summary>
public class TurretProjectile : MonoBehaviour {

    public float LifeTime = 3;

    private System.Action<TurretProjectile, bool, EnemyController> onHit;
    private Vector3 lastPos;
    private float spawnTime;
    private bool done;

    void Awake() {
        OnSpawned();
    }

    void OnSpawned() {
        lastPos = transform.position;
        spawnTime = Time.time;
        done = false;
    }

    public void SetOnHit(System.Action<TurretProjectile, bool, EnemyController> onHit) {
        this.onHit = onHit;
    }

    // After the rigidbody has moved this frame.
    void LateUpdate() {
        if (done) return;
        var move = transform.position - lastPos;
        RaycastHit hit;
        if (onHit != null && move.magnitude > 0 && Physics.Raycast(new Ray(lastPos, move), out hit, move.magnitude, TurretManager.Instance.HitMask)) {
            done = true;
            transform.position = hit.point;
            var go = hit.collider.gameObject;
            onHit(this, go.layer == LayerMask.NameToLayer("Ground"), go.GetComponent<EnemyController>());
        } else if (Time.time - spawnTime >= LifeTime) {
            done = true;
            TurretManager.DespawnProjectile(transform);
        }
        lastPos = transform.position;
    }
}
