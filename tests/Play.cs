/*
 * Restarts the program inside the test process for each test, the way the example starts. Menu
 * resets the engine and clears static event handlers and singletons by reflection. It then sets
 * full volumes and the invariant culture, loads the main menu and fixes the generator's seed to 7.
 * Game goes on into the Game scene, fixes the seed again and resets the game so it has a map. Do
 * feeds text commands to the program and fails the test on any error output, and the other helpers
 * find components by object name and place enemies.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program afresh as the example does, on maps made from a fixed seed.
static class Play {
    public static void Menu() {
        Engine.Reset();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes()) {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                // Every static delegate field and every static field named _instance in the game's
                // assembly is set to null, which drops handlers and singletons left by earlier
                // tests. Open generic types are skipped because their static fields cannot be set.
                if (!type.IsGenericTypeDefinition && (typeof(Delegate).IsAssignableFrom(field.FieldType) || field.Name == "_instance")) {
                    field.SetValue(null, null);
                }
            }
        }
        SettingsManager.SoundVolume = SettingsManager.MusicVolume = 1f;
        // The invariant culture fixes number formats both for the game's text and for parsing
        // commands such as "wait 0.05".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        FixSeed();
    }

    public static GameManager Game() {
        Menu();
        Do("wait 0.05", "send MainMenu Play");
        // The seed is fixed again because the HexGrid object is looked up anew once the Game scene
        // has loaded.
        FixSeed();
        Do("send GameManager Reset");
        return GameManager.Instance;
    }

    static void FixSeed() {
        HexMapGenerator generator = Find<HexMapGenerator>("HexGrid");
        generator.useFixedSeed = true;
        generator.seed = 7;
    }

    public static string Do(params string[] commands) {
        StringWriter output = new StringWriter();
        foreach (string command in commands) {
            Program.Command(command, output);
        }
        // Only the lowercase word "error" in the commands' output fails the test.
        Assert.DoesNotContain("error", output.ToString());
        return output.ToString();
    }

    public static T Find<T>(string name) {
        return Program.Find(name).GetComponent<T>();
    }

    public static HexGrid Grid {
        get { return Find<HexGrid>("HexGrid"); }
    }

    // An enemy of the first group, standing on the cell.
    public static HexUnit EnemyAt(int x, int z) {
        // A copy of the first wave group's prefab is put on the cell facing 0 degrees.
        HexUnit unit = UnityEngine.Object.Instantiate(GameManager.Instance.WaveGroups[0].prefab).GetComponent<HexUnit>();
        Grid.AddUnit(unit, Grid.GetCell(x, z), 0f);
        return unit;
    }
}
