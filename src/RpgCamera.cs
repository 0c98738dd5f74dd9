/*
 * Keeps the camera behind the player along its own forward, at the saved zoom distance times
 * distanceMultipler, which the controller raises with speed.
 */
using UnityEngine;

public class RpgCamera : MonoBehaviour {
    public float distanceMultipler = 1;

    private Transform player;

    private void Start() {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void LateUpdate() {
        transform.position = player.position - transform.forward * (PlayerPrefs.GetFloat("Zoom") * distanceMultipler);
    }
}
