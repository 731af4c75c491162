/*
 * Designer asset for one enemy type: its prefab, group-size range, seconds between units and first
 * eligible wave.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Group", menuName = "Enemy/New Group")]
public class EnemyGroup : ScriptableObject {
    public string Name;
    public int RecommendedMinimum, RecommendedMaximum;
    public float SpawnDelay;
    public GameObject prefab;

    public int minWave = 1;
}
