/*
 * Shakes the camera for a short while, stronger for a larger f, when shaking is switched on in
 * the saved options.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
    private float shakeTime = 0.3f;
    private float shakeTimer;
    private float strength;

    public void ShakeCameraNow(float f) {
        if (PlayerPrefs.GetInt("Shake") != 1)
            return;
        strength = f;
        shakeTimer = shakeTime;
    }

    private void LateUpdate() {
        if (shakeTimer > 0) {
            shakeTimer -= Time.deltaTime;
            transform.position += Random.insideUnitSphere * strength * (shakeTimer / shakeTime);
        }
    }
}
