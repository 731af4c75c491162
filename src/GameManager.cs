/*
 * Central game state in a static singleton: money, the wave counter, the placeable items and the
 * enemy groups unlocked so far. Other components learn of changes through its static events
 * instead of polling. A wave cycle runs OnWaveComplete, which advances the wave, unlocks groups
 * and pays for the preparation time, then OnPreparationComplete, which WaveManager answers by
 * spawning; WaveManager calls OnWaveComplete again once every enemy is gone. Reset rebuilds the
 * map and restores the starting state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class GameManager : MonoBehaviour {
    public static GameManager _instance;
    public static GameManager Instance {
        get {
            return _instance;
        }
    }

    public delegate void MoneyChangedHandler(float newMoney);
    public static event MoneyChangedHandler MoneyChanged;

    public delegate void GameResetHandler();
    public static event GameResetHandler GameReset;

    public delegate void SelectionChangedHandler(Placement selectedPlacement);
    public static event SelectionChangedHandler SelectionChanged;

    public delegate void WaveCompleteHandler();
    public static event WaveCompleteHandler WaveComplete;

    public delegate void PreparationCompleteHandler();
    public static event PreparationCompleteHandler PreparationComplete;

    public delegate void GameOverHandler();
    public static event GameOverHandler GameOver;

    public float MoneyPerSecond = 10f;

    private float money;


    /// <summary>
    /// -1 means no wave has started; CurrentWave is then null and WaveIndex is 0.
    /// </summary>
    public int currentWave = -1;

    public static bool IsGameOver { get; private set; }

    /// <summary>
    /// The setter raises MoneyChanged on every assignment, including the reset to initialMoney, so
    /// money displays stay in step.
    /// </summary>
    public float Money { get { return money; } set { money = value; if (MoneyChanged != null) { MoneyChanged(money); } } }

    public List<Placement> Placements = new List<Placement>();

    [SerializeField]
    private List<Wave> Waves = new List<Wave>();
    [SerializeField]
    private List<EnemyGroup> EnemyGroups = new List<EnemyGroup>();

    private List<AvailableGroup> AvailableGroups = new List<AvailableGroup>();

    [SerializeField]
    private HexMapGenerator generator;
    [SerializeField]
    private Material terrainMaterial;

    public Canvas GameOverCanvas;
    public TextMeshProUGUI WaveText;
    [SerializeField]
    private float initialMoney;

    private bool inPreparation;

    public List<AvailableGroup> WaveGroups {
        get {
            return AvailableGroups;
        }
    }

    public int GetPlacementIndex(Placement placement) {
        return Placements.IndexOf(placement);
    }

    public Wave CurrentWave { 
        get {
            if (currentWave == -1) {
                return null;
            }
            // Waves repeat once the list runs out: with 3 waves, currentWave 4 uses Waves[1].
            return Waves[currentWave%Waves.Count];
        }
    }

    public int WaveIndex { get { return currentWave + 1; } }



    public static void OnSelectionChanged(Placement placement) {
        if (SelectionChanged != null) {
            SelectionChanged(placement);
        }
    }

    public static void OnWaveComplete() {
        // The counter moves first so AddGroups and CurrentWave below see the new wave, and
        // WaveComplete listeners see the new wave's groups.
        Instance.currentWave++;
        Instance.AddGroups();
        Instance.inPreparation = true;
        if (WaveComplete != null) {
            WaveComplete();
        }
        // Pays for the coming preparation: 10 per second over 30 seconds adds 300.
        Instance.Money += Instance.MoneyPerSecond * Instance.CurrentWave.PreparationTime;
    }

    /// <summary>
    /// Unlocks every EnemyGroup whose minWave equals the new WaveIndex. If anything was unlocked
    /// and the earliest group unlocks before this wave, every available group, new ones included,
    /// has its range multiplied by 1.2 and truncated, so 5 to 10 becomes 6 to 12.
    /// </summary>
    private void AddGroups() {
        int lowest = int.MaxValue;
        int groupsAdded = 0;
        foreach (EnemyGroup group in EnemyGroups) {
            if (group.minWave < lowest) {
                lowest = group.minWave;
            }
            if (group.minWave == currentWave + 1) {
                AvailableGroups.Add(new AvailableGroup(group));
                groupsAdded++;
            }
        }
        if (groupsAdded != 0 && lowest < currentWave + 1) {
            foreach (AvailableGroup group in AvailableGroups) {
                group.RecommendedMaximum = (int) (group.RecommendedMaximum * 1.2f);
                group.RecommendedMinimum = (int) (group.RecommendedMinimum * 1.2f);
            }
        }
    }

    public static void OnPreparationComplete() {
        Instance.inPreparation = false;
        if (PreparationComplete != null) {
            PreparationComplete();
        }
    }

    private void Awake() {
        // A second instance is disabled, not destroyed, and leaves the existing singleton in
        // place.
        if (_instance != null) {
            enabled = false;
        } else {
            _instance = this;
            Reset();
        }
    }

    private void OnEnable() {
        GameReset += OnReset;
    }

    private void OnDisable() {
        GameReset -= OnReset;
    }

    private void OnReset() {
        
    }

    private void Update() {
        
    }

    public void Reset() { 
        Base.Reset();
        // Marks cell (12, 12) with SpecialIndex 4, which Placement treats as occupied because it
        // accepts only 0 or 3.
        generator.GenerateMap(25, 25, false);
        generator.grid.GetCell(12, 12).SpecialIndex = 4;

        // Unlocked groups are dropped; the next OnWaveComplete starts again from wave 1's groups.
        AvailableGroups.Clear();

        GameOverCanvas.gameObject.SetActive(false);
        IsGameOver = false;
        currentWave = -1;
        Money = initialMoney;

        if (GameReset != null) {
            GameReset();
        }
    }

    public void OnGameOver() {
        IsGameOver = true;
        WaveText.text = string.Format("You made it to Wave {0}!", currentWave + 1);
        GameOverCanvas.gameObject.SetActive(true);
        if (GameOver != null) {
            GameOver();
        }
    }

    public void Exit() {
        Application.Quit();
    }
}
