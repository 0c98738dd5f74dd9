/*
 * On entering an animator state, releases the owning Enemy's attack lock and starts its cooldown.
 */
using UnityEngine;

public class EnemyAttackFinisher : StateMachineBehaviour {
    private Enemy enemy;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!enemy)
            enemy = animator.GetComponent<Enemy>();

        enemy.FinishAttack();
    }
}
