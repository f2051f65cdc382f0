/*
 * Scene singleton holding skill sprites, aiming indicators and the wall prefab; its static helpers
 * reach them through Instance, so Awake must run before any is called. StartSkill applies a cast:
 * id 5 spawns a wall, records it as GameManager's Wall and destroys it after the level's duration.
 * Any other id deals its level's damage. Every cast then notifies the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : MonoBehaviour {

    public static SkillManager Instance;

    [System.NonSerialized]
    public bool IsDragging;

    public Sprite SkillFrameSprite, DisableSprite;
    public List<Sprite> Sprites;
    public List<Transform> Indicators;
    public Transform WallPrefab;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Skill 5 raises the wall at pos for its duration; the others hit the enemies given, or all
    /// of them when enemies is null.
    /// </summary>
    public static void StartSkill(int id, int level, Vector3 pos, Quaternion rot, List<EnemyController> enemies) {
        if (id == 5) {
            var wall = Instantiate(Instance.WallPrefab, pos, rot);
            GameManager.Instance.Wall = wall;
            Destroy(wall.gameObject, SkillData.GetDurationById(5, level));
        } else {
            float damage = SkillData.GetDamageById(id, level);
            // The cast to IEnumerable lets ?? choose between the given list and the array of every
            // EnemyController found.
            foreach (var ec in (IEnumerable<EnemyController>)enemies ?? FindObjectsOfType<EnemyController>()) {
                ec.OnHitPer01(damage, true, false);
            }
        }
        TutorialManager.OnSkillCast();
    }

    public static Transform GetSkillIndicator(int id) {
        return Instance.Indicators[id];
    }

    public static Vector3 ClampIndicatorPos(int id, Vector3 pos) {
        var f = GameManager.Instance.Field;
        return new Vector3(Mathf.Clamp(pos.x, f.min.x, f.max.x), pos.y, Mathf.Clamp(pos.z, f.min.z, f.max.z));
    }

    public static Sprite GetSprite(int id) {
        return Instance.Sprites[id];
    }
}
