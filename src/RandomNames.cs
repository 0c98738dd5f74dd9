/*
 * The names that the player and the companions get at random.
 */
using UnityEngine;

public class RandomNames : MonoBehaviour {
    public string[] names = {
        "Ayla", "Borin", "Cedric", "Dara", "Elric", "Fenna", "Garrick", "Hilda", "Ivor", "Jora",
        "Kellan", "Lyra", "Magnus", "Nessa", "Orrin", "Petra", "Quinn", "Rowan", "Sigrid", "Torvin"
    };
}
