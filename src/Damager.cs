/*
 * When this trigger touches an Enemy-tagged collider, it deals the parent controller's rolled
 * damage as the Companion type. It shakes the camera harder when the hit kills.
 */
using UnityEngine;

public class Damager : MonoBehaviour
{
    BaseCharacterController controller;
    // Start is called before the first frame update
    void Start()
    {
        controller = GetComponentInParent<BaseCharacterController>();
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Enemy"))
        {
            bool died = other.GetComponent<Enemy>().GetDamage(controller.GetDamageamount(), Enemy.Types.Companion, controller.transform);
            controller.ShakeEffect(died ? 0.5f : 0.2f);
        }
    }
}
