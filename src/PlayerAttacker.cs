/*
 * Forwards both melee and ranged attack calls to the parent controller's PerformDamage, which
 * opens the same hit window.
 */
using UnityEngine;

public class PlayerAttacker : MonoBehaviour
{
    BaseCharacterController controller;
    // Start is called before the first frame update
    void Start()
    {
        controller = GetComponentInParent<BaseCharacterController>();
    }

    void MeleeAttack()
    {
        controller.PerformDamage();
    }
    void RangedAttack()
    {
        controller.PerformDamage();
    }
}
