/*
 * A gold pickup. maxHealth is the value of the character that dropped it.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
    public float maxHealth;
}
