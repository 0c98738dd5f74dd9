/*
 * A pooled health bar with a name, shown above a character. It follows its target at the given
 * height while active.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSlider : MonoBehaviour {
    public Slider slider;
    public Text nameText;

    private Transform target;
    private float height;

    public void SetFirstValue(Transform t, float h, string s) {
        target = t;
        height = h;
        nameText.text = s;
    }

    public void SetSliderValue(float f) {
        slider.value = f;
    }

    public void ChangeName(string s) {
        nameText.text = s;
    }

    private void LateUpdate() {
        if (target)
            transform.position = target.position + new Vector3(0, height, 0);
    }
}
