/*
 * Shows the current quest's icons on the map. The last quest's icons are hidden, and icons are
 * pooled for each prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapIconCreator : MonoBehaviour {
    public GameObject[] iconPrefabs;

    private List<GameObject> icons = new List<GameObject>();
    private List<int> iconNumbers = new List<int>();

    public void CreateIconsAtPos(Vector3[] positions, int iconNumber) {
        for (int i = 0; i < icons.Count; i++) {
            icons[i].SetActive(false);
        }
        for (int i = 0; i < positions.Length; i++) {
            GameObject icon = GetPooledIcon(iconNumber);
            icon.transform.position = positions[i];
            icon.SetActive(true);
        }
    }

    private GameObject GetPooledIcon(int iconNumber) {
        for (int i = 0; i < icons.Count; i++) {
            if (!icons[i].activeInHierarchy && iconNumbers[i] == iconNumber) {
                return icons[i];
            }
        }
        GameObject icon = Instantiate(iconPrefabs[iconNumber]);
        icons.Add(icon);
        iconNumbers.Add(iconNumber);
        return icon;
    }
}
