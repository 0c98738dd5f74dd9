/*
 * Passes this trigger collider's enter and exit events to the parent Enemy, whose TargetEnter and
 * TargetExit sort hostiles into its target lists.
 */
using UnityEngine;

public class EnemyDetector : MonoBehaviour {
    private Enemy enemy;

    void Start() {
        enemy = GetComponentInParent<Enemy>();
    }

    private void OnTriggerEnter(Collider other) {
        enemy.TargetEnter(other.transform);
    }

    private void OnTriggerExit(Collider other) {
        enemy.TargetExit(other.transform);
    }
}
