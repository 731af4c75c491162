/*
 * Designer asset pairing a display name with a prefab.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "New Game Unit", menuName = "Game Unit/New Game Unit")]
public class GameUnit : ScriptableObject {
    public string Name;
    public GameObject prefab;
}
