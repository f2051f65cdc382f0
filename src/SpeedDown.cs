/*
 * Timed slow: stores rate and duration, then removes itself after duration.
 */
using UnityEngine;

public class SpeedDown : MonoBehaviour {

    public float Rate, Duration;

    public void DelayBuff(float rate, float duration) {
        Rate = rate;
        Duration = duration;
        Destroy(this, duration);
    }
}
