/*
 * A mutable per-wave copy of an EnemyGroup asset, plus spawn state that WaveManager fills in: the
 * edge cell, the per-unit countdown and the units left.
 */
using UnityEngine;

public class AvailableGroup {
    public string Name;
    public int RecommendedMinimum;
    public int RecommendedMaximum;
    public int SpawnsRemaining;
    public float SpawnDelay;
    public float unitDelayTime;
    public int unitsToSpawn;
    public int minWave = 1;
    public HexCell SpawnCell;
    public GameObject prefab;


    public AvailableGroup(EnemyGroup group) {
        Name = group.Name;
        minWave = group.minWave;
        RecommendedMinimum = group.RecommendedMinimum;
        RecommendedMaximum = group.RecommendedMaximum;
        SpawnDelay = group.SpawnDelay;
        prefab = group.prefab;
    }

    /// <summary>
    /// Copies the settings and SpawnsRemaining only; SpawnCell, unitDelayTime and unitsToSpawn
    /// start at their defaults for the caller to set.
    /// </summary>
    public AvailableGroup(AvailableGroup group) {
        Name = group.Name;
        minWave = group.minWave;
        RecommendedMinimum = group.RecommendedMinimum;
        RecommendedMaximum = group.RecommendedMaximum;
        SpawnDelay = group.SpawnDelay;
        prefab = group.prefab;
        SpawnsRemaining = group.SpawnsRemaining;
    }
}
