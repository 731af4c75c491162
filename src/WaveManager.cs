/*
 * Spawns each wave's enemies after GameManager raises PreparationComplete, and reports the wave
 * finished once nothing is left to spawn and no Enemy-tagged objects remain. It runs several
 * groups at once, each a copy of a random unlocked group with its own edge cell, unit count and
 * timer, with a random delay between groups. Units walk toward the grid's middle cell, and group
 * size and unit health grow exponentially with WaveIndex. On game over it drops all spawning state
 * and units.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : MonoBehaviour {

    [SerializeField]
    private HexGrid grid;

    [SerializeField]
    private float levelUnitHitMultiplier = 1.1f;
    [SerializeField]
    private float groupSizeMultiplier = 1.2f;

    /// <summary>
    /// The same list object GameManager exposes as WaveGroups, so GameOver's Clear empties
    /// GameManager's groups too.
    /// </summary>
    private List<AvailableGroup> availGroups;
    private List<AvailableGroup> spawningGroups = new List<AvailableGroup>();

    private int groupsRemaining = 0;
    private int unitsToSpawn = 0;
    private float groupDelayMin = 0, groupDelayMax = 0;
    private float groupDelayTime = 0;
    private float unitDelayTime = 0;
    private int maxSpawningGroups = 0;
    private HexCell spawnCell;
    private GameObject prefab;
    private bool isSpawning;

    private void OnEnable() {
        GameManager.PreparationComplete += OnPreparationComplete;
        GameManager.GameOver += GameOver;
    }

    private void OnDisable() {
        GameManager.PreparationComplete -= OnPreparationComplete;
        GameManager.GameOver -= GameOver;
    }

    private void OnPreparationComplete() {
        availGroups = GameManager.Instance.WaveGroups;
        groupsRemaining = GameManager.Instance.CurrentWave.NumGroups;
        groupDelayMin = GameManager.Instance.CurrentWave.GroupDelayMin;
        groupDelayMax = GameManager.Instance.CurrentWave.GroupDelayMax;
        groupDelayTime = Random.Range(groupDelayMin, groupDelayMax);
        isSpawning = true;
        // Concurrent groups grow by one every three waves: waves 1 to 3 allow 1, waves 4 to 6
        // allow 2.
        maxSpawningGroups = (GameManager.Instance.WaveIndex - 1) / 3 + 1;
    }

    private void Update() {
        List<AvailableGroup> toRemove = new List<AvailableGroup>();
        if (!isSpawning || GameManager.IsGameOver) {
            return;
        }
        while (groupsRemaining > 0 && spawningGroups.Count < maxSpawningGroups && groupDelayTime <= 0) {
            SelectGroup();
        }
        // The group delay counts down only while no unit is waiting to spawn, so new groups start
        // only after the active ones finish.
        if (unitsToSpawn == 0) {
            if (groupsRemaining == 0) {
                if (GameObject.FindGameObjectsWithTag("Enemy").Length == 0) {
                    GameManager.OnWaveComplete();
                    isSpawning = false;
                }
            } else {
                groupDelayTime -= Time.deltaTime;
                if (groupDelayTime <= 0) {
                    SelectGroup();
                    groupDelayTime += Random.Range(groupDelayMin, groupDelayMax);
                }
            }
        } else {
            // Each group spawns a unit whenever its timer expires, then waits SpawnDelay again;
            // finished groups are removed after the loop because the list cannot change inside
            // foreach.
            foreach (AvailableGroup group in spawningGroups) {
                group.unitDelayTime -= Time.deltaTime;
                if (group.unitDelayTime <= 0) {
                    Spawn(group);
                    group.unitsToSpawn--;
                    if (group.unitsToSpawn == 0) {
                        toRemove.Add(group);
                    }
                    unitsToSpawn--;
                    group.unitDelayTime += group.SpawnDelay;
                }
            }
            foreach (AvailableGroup group in toRemove) {
                spawningGroups.Remove(group);
            }
        }
    }

    /// <summary>
    /// Fills every free slot with a copy of a random unlocked group, so sizes and timers never
    /// touch the shared entries.
    /// </summary>
    private void SelectGroup() {
        while (groupsRemaining > 0 && spawningGroups.Count < maxSpawningGroups) {
            int index = Random.Range(0, availGroups.Count);
            AvailableGroup group = new AvailableGroup (availGroups[index]);
            HexCell potentialSpawn = grid.GetRandomEmptyEdgeCell();
            // Rerolls until no active group already uses the cell, giving each group its own entry
            // point.
            while (CellInUse(potentialSpawn)) {
                potentialSpawn = grid.GetRandomEmptyEdgeCell();
            }
            group.SpawnCell = potentialSpawn;
            group.unitDelayTime = 0;
            spawningGroups.Add(group);
            // Random.Range on ints excludes the maximum; the roll then scales by
            // groupSizeMultiplier^WaveIndex and truncates: a roll of 7 in wave 3 gives 7 × 1.728 =
            // 12.096, so 12 units.
            group.unitsToSpawn = (int)(Random.Range(availGroups[index].RecommendedMinimum, availGroups[index].RecommendedMaximum) * Mathf.Pow(groupSizeMultiplier, GameManager.Instance.WaveIndex));
            unitsToSpawn += group.unitsToSpawn;
            groupsRemaining--;
        }
    }

    private bool CellInUse(HexCell cell) {
        foreach (AvailableGroup group in spawningGroups) {
            if (group.SpawnCell == cell) {
                return true;
            }
        }
        return false;
    }

    private void Spawn(AvailableGroup group) {
        GameObject unit = Instantiate(group.prefab);
        HexUnit hexUnit = unit.GetComponent<HexUnit>();
        // Health scales as levelUnitHitMultiplier^WaveIndex and truncates: 10 health at wave 5
        // becomes 10 × 1.61 = 16.1, so 16.
        hexUnit.unitHealth = (int)(hexUnit.unitHealth * Mathf.Pow(levelUnitHitMultiplier, GameManager.Instance.WaveIndex));
        // Every unit heads for the grid's middle cell; a unit with no path there is removed again.
        HexCell target = grid.GetCell(grid.cellCountX / 2, grid.cellCountZ / 2);
        grid.AddUnit(hexUnit, group.SpawnCell, 0);
        grid.FindPath(group.SpawnCell, target, hexUnit);
        if (grid.HasPath) {
            hexUnit.Travel(grid.GetPath());
        } else {
            grid.RemoveUnit(hexUnit);
        }
    }

    private void GameOver() {
        availGroups.Clear();
        spawningGroups.Clear();
        groupsRemaining = 0;
        unitsToSpawn = 0;
        grid.ClearUnits();
    }
}
