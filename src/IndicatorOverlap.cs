/*
 * Collects the enemies whose colliders touch a sphere of Radius around this object, on the Enemy
 * layer only.
 */
using System.Collections.Generic;
using UnityEngine;

public class IndicatorOverlap : MonoBehaviour {

    public float Radius = 2;

    public List<EnemyController> GetHitEnemies() {
        var enemies = new List<EnemyController>();
        foreach (var c in Physics.OverlapSphere(transform.position, Radius, LayerMask.GetMask("Enemy"))) {
            // Colliders on the layer without an EnemyController are left out.
            var ec = c.gameObject.GetComponent<EnemyController>();
            if (ec != null) enemies.Add(ec);
        }
        return enemies;
    }
}
