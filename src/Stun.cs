/*
 * Timed stun: stores the duration, then removes itself once it passes.
 */
using UnityEngine;

public class Stun : MonoBehaviour {

    public float Duration;

    public void DelayBuff(float duration) {
        Duration = duration;
        Destroy(this, duration);
    }
}
