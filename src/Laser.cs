/*
 * Works like a beam turret but can fire two beams, one under each spawn point. Each beam gets this
 * turret's vital and has seperateDamage set. Both beams share OnHit, which only tracks the enemy
 * under the beams so the next Fire call knows whether to snap or to ease. EndFire uses beam1 as
 * the firing flag and also removes beam2 when it exists.
 */
using UnityEngine;

public class Laser : Turret {

    public AudioSource Open;
    public AudioSource Loop;
    public AudioSource Close;
    
    public Transform SpawnPoint1;
    public Transform SpawnPoint2;
    
    private AudioSource loop;
    private Transform beam1;
    private Transform beam2;
    private EnemyController currentEc;
    /// <summary>
    /// Set on every target change, so the following Fire call snaps instead of easing.
    /// </summary>
    private bool nextFrameSnap;
    
    protected override void Update() {
        if (!GameManager.IsGamePlaying()) {
            EndFire();
            return;
        }
        if (isAttacking) return;
        var point = new Vector3();
        if (InputManager.GetTouchPosition(out point)) {
            var ray = Camera.main.ScreenPointToRay(point);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f, TurretManager.Instance.HitMask)) {
                var ec = hit.collider.gameObject.GetComponent<EnemyController>();
                if (ec != null) {
                    // Enemies are aimed at their collider centre, anything else at the raw hit
                    // point. A miss leaves the turret and the beams as they are.
                    Fire(hit.collider.bounds.center);
                } else {
                    Fire(hit.point);
                }
            }
        } else {
            EndFire();
        }
    }

    private void EndFire() {
        // beam2 can be null while beam1 is active, either because SpawnPoint2 is unset or because
        // its spawn failed, so it is checked on its own.
        if (beam1 == null) return;
        TurretManager.DespawnProjectile(beam1);
        if (beam2 != null) {
            TurretManager.DespawnProjectile(beam2);
        }
        beam1 = null;
        beam2 = null;
        currentEc = null;
        RotatePart.rotation = Quaternion.Euler(0, 180, 0);
        AudioManager.SpawnFx(Close);
        AudioManager.Despawn(loop);
    }
    
    protected override void Fire(Vector3 point) {
        var firePoint = ClampFirePoint(point);
        var toRotation = Quaternion.LookRotation((firePoint - rotatePointPos).normalized);
        // Snaps on the first frame of a burst or after a target change. Otherwise it eases in with
        // Slerp at deltaTime * 5.
        if (beam1 == null || nextFrameSnap) {
            RotatePart.rotation = toRotation;
            nextFrameSnap = false;
        } else {
            RotatePart.rotation = Quaternion.Slerp(RotatePart.rotation, toRotation, Time.deltaTime * 5f); 
        }
        SpawnLaser();
    }
    
    private void SpawnLaser() {
        // Only the first frame of a burst spawns beams; later Fire calls only re-aim.
        if (beam1 != null) return;
        beam1 = TurretManager.SpawnProjectile(Projectile, SpawnPoint1.position, Quaternion.identity, SpawnPoint1);
        if (beam1 == null) return;
        // Sounds start with the beam, so a spawn that fails does not restart them every frame.
        AudioManager.SpawnFx(Open);
        loop = AudioManager.SpawnFx(Loop);
        beam1.localRotation = Quaternion.identity;
        beam1.GetComponent<Beam>().onHit = OnHit;
        beam1.GetComponent<Beam>().vital = vital;
        beam1.GetComponent<Beam>().seperateDamage = true;
        // The second spawn point is optional; without it the turret fires a single beam.
        if (SpawnPoint2 == null) return;
        beam2 = TurretManager.SpawnProjectile(Projectile, SpawnPoint2.position, Quaternion.identity, SpawnPoint2);
        // A failed second spawn is not tried again while beam1 exists, so beam1 fires alone for
        // the rest of the burst.
        if (beam2 == null) return;
        beam2.localRotation = Quaternion.identity;
        beam2.GetComponent<Beam>().onHit = OnHit;
        beam2.GetComponent<Beam>().vital = vital;
        beam2.GetComponent<Beam>().seperateDamage = true;
    }
    
    private void OnHit(RaycastHit hit) {
        var ec = hit.collider == null ? null : hit.collider.gameObject.GetComponent<EnemyController>();
        // Both beams report to this callback, so currentEc follows whichever beam reported last.
        // Each switch, and each move onto nothing, sets the snap flag.
        if ((currentEc == null && ec != null) || (currentEc != null && ec != null && currentEc != ec)) {
            currentEc = ec;
            nextFrameSnap = true;
        } else if (currentEc != null && ec == null) {
            currentEc = null;
            nextFrameSnap = true;
        }
    }
}
