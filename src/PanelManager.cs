/*
 * Holds the menu panels and closes them when the player dies.
 */
using UnityEngine;

public class PanelManager : MonoBehaviour {
    public GameObject[] panels;

    public void PlayerDead() {
        for (int i = 0; i < panels.Length; i++) {
            panels[i].SetActive(false);
        }
    }
}
