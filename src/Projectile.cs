/*
 * Delivers one ranged hit for an Enemy. SetDetails must run before the object is enabled, because
 * enabling uses the stored target. A direct attack teleports onto the target point, and any other
 * launches toward it at a fixed speed. It damages Player, Companion or Enemy colliders, then
 * disables itself on hit or after disableTimer seconds.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public bool directAttack;
    public float disableTimer;
    public float speed;

    private Rigidbody rigid;

    private int damage;
    private Enemy.Types type;

    private Transform parent;
    private Vector3 targetPos;

    private void Awake() {
        rigid = GetComponent<Rigidbody>();
    }

    public void SetDetails(Vector3 v, int i, Enemy.Types t, Transform p) {
        targetPos = v;
        damage = i;
        type = t;
        parent = p;
    }

    void OnEnable() {
        if (directAttack)
            transform.position = targetPos;
        else
            rigid.velocity = (targetPos - transform.position).normalized * speed;

        Invoke("DisableObject", disableTimer);
    }

    private void OnTriggerEnter(Collider other) {
        // The shooter itself and trigger colliders such as detection spheres are skipped.
        if (other.transform == parent || other.isTrigger)
            return;

        if (other.CompareTag("Player")) {
            other.GetComponent<BaseCharacterController>().GetDamage(damage);
        }
        else if (other.CompareTag("Companion") || other.CompareTag("Enemy")) {
            other.GetComponent<Enemy>().GetDamage(damage, type, parent);
        }

        // Direct attacks stay active until their timer ends, so they can hit several colliders at
        // the target point.
        if (!directAttack)
            gameObject.SetActive(false);
    }

    private void DisableObject() { gameObject.SetActive(false); }
    /// <summary>
    /// Cancelling here means each re-enable starts a fresh lifetime timer.
    /// </summary>
    private void OnDisable() { CancelInvoke("DisableObject"); }
}
