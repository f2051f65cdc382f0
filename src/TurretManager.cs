/*
 * Scene singleton that owns the turret objects and their sprites and keeps at most one turret
 * active. SwitchTurret turns off every other turret, gives the chosen one the TurretVital for its
 * level before enabling it, and records it as current; -1 turns all off. It also spawns and
 * despawns short-lived projectiles and effects, sending each OnSpawned or OnDespawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurretManager : MonoBehaviour {

    public static TurretManager Instance;

    public LayerMask HitMask;
    public Sprite SelectedSprite, NormalSprite, DisableSprite;
    public float SwitchCd = 2;
    public List<Turret> Turrets;
    public List<Sprite> Sprites;

    private int current = -1;

    void Awake() {
        Instance = this;
    }

    public static Transform SpawnProjectile(Transform prefab, Vector3 pos, Quaternion rot, Transform parent = null) {
        var t = Instantiate(prefab, pos, rot, parent);
        t.gameObject.SetActive(true);
        t.SendMessage("OnSpawned");
        return t;
    }

    public static void DespawnProjectile(Transform t) {
        t.SendMessage("OnDespawned");
        // As a pool would: off at once, so a despawned beam reports no more hits this frame.
        t.gameObject.SetActive(false);
        Destroy(t.gameObject);
    }

    public static Sprite GetSprite(int id, int level) {
        // Three sprites per turret, for levels 1 to 3: for id 2 at level 3 the index is 2*3+3-1 =
        // 8.
        return Instance.Sprites[id * 3 + level - 1];
    }

    public static void SwitchTurret(int id, int level, bool byPlayer) {
        var turrets = Instance.Turrets;
        for (int i = 0; i < turrets.Count; i++) {
            if (i != id) turrets[i].gameObject.SetActive(false);
        }
        if (id != -1) {
            turrets[id].vital = TurretData.GetVital((TurretType)id, level);
            turrets[id].gameObject.SetActive(true);
        }
        Instance.current = id;
        if (byPlayer) TutorialManager.OnTurretSwitch();
    }

    public static int GetCurrentTurretId() {
        return Instance.current;
    }
}
