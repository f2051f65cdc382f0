/*
 * Deals Damage once a second for Duration ticks through the enemy's OnHitPer01, then removes
 * itself.
 */
using System.Collections;
using UnityEngine;

public class Poison : MonoBehaviour {

    public float Damage, Duration;

    public void DelayBuff(float damage, float duration) {
        Damage = damage;
        Duration = duration;
        StartCoroutine(Tick());
    }

    IEnumerator Tick() {
        // A Duration of 3 gives hits at 1, 2 and 3 seconds. Under 1, there is no hit and the
        // component is removed at once.
        for (float t = 1; t <= Duration; t++) {
            yield return new WaitForSeconds(1);
            GetComponent<EnemyController>().OnHitPer01(Damage, true, false);
        }
        Destroy(this);
    }
}
