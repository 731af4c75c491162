/*
 * Tests the game's features end to end through Play's text commands. "wait" moves simulated time
 * forward, "send" calls a method on a named object, "mouse" and "click" drive the cursor, and
 * "set" changes a slider. The tests cover the menu and its music, quitting, resets, the wave
 * cycle, the money display and placing towers with the mouse. They also cover each tower's attack
 * and death, damage to the base and game over, the terrain panel, sound, keyboard layouts and the
 * sun. Every test starts from Play.Menu or Play.Game, which clear the engine and static state, so
 * no test depends on another.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// One test a job of the game, run through the example's scenes and commands.
public class JobTests {
    [Fact]
    public void MenuMakesItsMapAndPlayLoadsTheGameWithMusic() {
        Play.Menu();
        // The menu's map exists only after a frame has run, so right after loading the grid has no
        // cells.
        Assert.Null(Play.Grid.GetCell(0, 0));
        Play.Do("wait 0.05");
        Assert.NotNull(Play.Grid.GetCell(24, 24));
        // The map is 25 by 25, so (24, 24) is its last cell and column 25 lies outside it.
        Assert.Null(Play.Grid.GetCell(25, 0));
        AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
        Assert.Equal("Title", music.clip.name);

        // The Play button loads the Game scene while the same SoundManager lives on, and the music
        // changes from Title to March.
        Play.Do("send MainMenu Play");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(SoundManager.Instance);
        Assert.Equal("March", music.clip.name);
        // The new track fades in: about half volume after 1 s and full volume after 2.1 s, so the
        // fade takes about 2 s.
        Play.Do("wait 1");
        Assert.InRange(music.volume, 0.45f, 0.55f);
        Play.Do("wait 1.1");
        Assert.Equal(1f, music.volume);
        // The track changes to Siege within 92 s of entering the game.
        Play.Do("wait 90");
        Assert.Equal("Siege", music.clip.name);
    }

    [Fact]
    public void QuitEndsTheProgram() {
        Play.Menu();
        Play.Do("send MainMenu Quit");
        Assert.True(Engine.QuitRequested);
        // Play.Game resets the engine, which clears the quit flag before the in-game Exit is
        // checked.
        Play.Game();
        Assert.False(Engine.QuitRequested);
        Play.Do("send GameManager Exit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void NewGameStartsFromScratch() {
        GameManager manager = Play.Game();
        int resets = 0;
        // Play.Menu cleared all static event handlers, so this handler is the only one counting
        // resets.
        GameManager.GameReset += () => resets++;
        manager.Money = 300f;
        manager.currentWave = 4;
        manager.GameOverCanvas.gameObject.SetActive(true);
        Play.Do("send GameManager Reset");

        Assert.Equal(1, resets);
        Assert.Equal(0f, manager.Money);
        // Right after a reset the money is 0 and the wave is -1; the first wave and its 200 money
        // arrive with the next frame, as the wave test shows.
        Assert.Equal(-1, manager.currentWave);
        Assert.False(manager.GameOverCanvas.gameObject.activeSelf);
        Assert.NotNull(Play.Grid.GetCell(24, 24));
        HexCell centre = Play.Grid.GetCell(12, 12);
        // The centre of the 25 by 25 map, (12, 12), gets special index 4, which is the base.
        Assert.Equal(4, centre.SpecialIndex);
        Assert.NotNull(centre.GetComponentInChildren<Base>());
        Play.Do("wait 0.05");
        // The base health bar starts full once a frame has updated it.
        Assert.Equal(1f, Play.Find<Slider>("BaseSlider").value);
    }

    [Fact]
    public void WaveGoesFromPreparationThroughSpawningToTheNextWave() {
        GameManager manager = Play.Game();
        Play.Do("wait 0.05");
        Assert.Equal("1", Play.Find<TextMeshProUGUI>("WaveNumber").text);
        Assert.Equal(200f, manager.Money);
        Assert.Equal("Scouts", Assert.Single(manager.WaveGroups).Name);
        // After 10 s the preparation bar is at about a half, so preparation lasts about 20 s.
        Play.Do("wait 10");
        Assert.InRange(Play.Find<Slider>("TimeSlider").value, 0.45f, 0.55f);

        // The first group waits out the group delay of at least 2 s, then sends its units one by one.
        Play.Do("wait 11.5");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        // This steps at most 80 frames of 0.05 s, which is 4 s, until the first enemy appears.
        for (int frame = 0; frame < 80 && GameObject.FindGameObjectsWithTag("Enemy").Length == 0; frame++) {
            Play.Do("wait 0.05");
        }
        Play.Do("wait 0.1");
        // Exactly one enemy must exist here, so units come out one by one; this Scouts unit has 11
        // health.
        HexUnit unit = Assert.Single(GameObject.FindGameObjectsWithTag("Enemy")).GetComponent<HexUnit>();
        Assert.Equal(11, unit.unitHealth);
        HexCell spawn = unit.Location;
        // Spawns happen on the map's outer rows and columns, 0 or 24.
        Assert.True(spawn.X == 0 || spawn.Z == 0 || spawn.X == 24 || spawn.Z == 24);
        Vector3 start = unit.transform.position;
        Play.Do("wait 1");
        // A move of more than 5 units in one second shows the unit is walking its path.
        Assert.True((unit.transform.position - start).magnitude > 5f);

        Play.Do("wait 30");
        Assert.Equal(2, manager.WaveIndex);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        // The bar below 1 shows that enemies of wave 1 reached the base before the wave ended.
        Assert.True(Play.Find<Slider>("BaseSlider").value < 1f);

        // Raiders come at wave 3, and then the groups already there grow by a fifth.
        manager.WaveGroups[0].RecommendedMaximum = 10;
        // Completing a wave here moves from wave 2 to wave 3, and the Scouts' maximum grows from
        // 10 by a fifth to 12.
        GameManager.OnWaveComplete();
        Assert.Equal("Raiders", manager.WaveGroups[1].Name);
        Assert.Equal(12, manager.WaveGroups[0].RecommendedMaximum);
    }

    [Fact]
    public void MoneyTextFollowsEveryChange() {
        GameManager manager = Play.Game();
        manager.Money = 1234.9f;
        // Play set the invariant culture, so the money shows with a comma for thousands and with
        // any fraction cut off: 1234.9 shows as 1,234 and 0.5 as 0.
        Assert.Equal("1,234", Play.Find<TextMeshProUGUI>("Money").text);
        manager.Money = 0.5f;
        Assert.Equal("0", Play.Find<TextMeshProUGUI>("Money").text);
    }

    static GameObject Preview() {
        // The preview is the tower at the root of the scene; placed towers sit under their cells.
        return Engine.Objects.FirstOrDefault(go => go.transform.parent == null && go.GetComponent<Tower>() != null);
    }

    [Fact]
    public void PlacingATowerWithTheMouse() {
        GameManager manager = Play.Game();
        HexCell cell = Play.Grid.GetCell(5, 5);
        // Button 0 picks the laser, and the cursor over (5, 5) shows a green preview at the cell's
        // perturbed centre where placing is allowed.
        Play.Do("wait 0.05", "send LaserButton Click 0", "mouse 5 5", "wait 0.05");
        Assert.Equal(Color.green, Preview().GetComponent<Renderer>().material.color);
        Assert.Equal(HexMetrics.Perturb(cell.Position), Preview().transform.position);

        // The left click places the laser for 50 of the 200 money.
        Play.Do("click left");
        Assert.Equal(1, cell.SpecialIndex);
        Assert.Equal(150f, manager.Money);
        Assert.Equal(cell, cell.GetComponentInChildren<LaserTower>().cell);
        // Clicking the occupied cell, or (6, 5) next to the new laser, places nothing and costs
        // nothing, and the preview turns red there.
        Play.Do("click left", "mouse 6 5", "click left");
        Assert.Equal(150f, manager.Money);
        Assert.Equal(Color.red, Preview().GetComponent<Renderer>().material.color);

        // With the missile tower picked and only 50 money, the click places nothing, so the
        // missile tower costs more than 50.
        Play.Do("send MissileButton Click 1", "mouse 10 10");
        manager.Money = 50f;
        // Button indexes -1 and 4 have no placement, so the missile choice stays.
        Play.Do("click left", "send LaserButton Click -1", "send LaserButton Click 4");
        Assert.Equal(0, Play.Grid.GetCell(10, 10).SpecialIndex);
        Assert.NotNull(Preview().GetComponent<MissileTower>());
        // A right click drops the choice and its preview.
        Play.Do("click right");
        Assert.Null(Preview());
    }

    // A new game with placement n - 1 standing on cell (5, 5).
    static HexCell PlacedOnCell(int specialIndex) {
        Play.Game();
        // One step lets the new game set up before a tower or enemies are placed.
        Play.Do("wait 0.05");
        HexCell cell = Play.Grid.GetCell(5, 5);
        cell.SpecialIndex = specialIndex;
        return cell;
    }

    [Fact]
    public void LaserTowerShootsAndDies() {
        HexCell cell = PlacedOnCell(1);
        // The laser on (5, 5) takes 4 health in one 0.05 s step from the enemy next to it at (6,
        // 5). The enemy at (5, 9) is out of range and keeps all 10.
        HexUnit near = Play.EnemyAt(6, 5), far = Play.EnemyAt(5, 9);
        Play.Do("wait 0.05");
        Assert.Equal(6, near.unitHealth);
        Assert.Equal(10, far.unitHealth);
        LaserTower tower = cell.GetComponentInChildren<LaserTower>();
        // The beam is drawn as a line of more than 10 points.
        Assert.True(tower.GetComponentInChildren<LineRenderer>().positionCount > 10);

        float height = tower.transform.position.y;
        // At zero health the tower sinks 19 units in one step and its explosion gives off 500
        // particles.
        tower.health = 0;
        Play.Do("wait 0.05");
        Assert.Equal(height - 19f, tower.transform.position.y);
        Assert.Equal(500, tower.boom.particleCount);
        // The cell keeps its index until about 1 s after the death, and by 1.15 s the cell is
        // cleared and the tower destroyed.
        Play.Do("wait 0.9");
        Assert.Equal(1, cell.SpecialIndex);
        Play.Do("wait 0.2");
        Assert.Equal(0, cell.SpecialIndex);
        Assert.False(tower);
    }

    [Fact]
    public void MissileTowerHitsWithAProjectileAndDies() {
        HexCell cell = PlacedOnCell(2);
        HexUnit enemy = Play.EnemyAt(6, 5);
        // The missile needs more than 0.1 s to arrive, and by 0.5 s it has taken 8 health and
        // played the Dead particles.
        Play.Do("wait 0.1");
        Assert.Equal(10, enemy.unitHealth);
        Play.Do("wait 0.4");
        Assert.Equal(2, enemy.unitHealth);
        Assert.Equal(200, cell.GetComponentsInChildren<ParticleSystem>().Single(p => p.gameObject.name == "Dead").particleCount);

        MissileTower tower = cell.GetComponentInChildren<MissileTower>();
        tower.health = 0;
        // The missile tower is gone and its cell cleared within 1.1 s of reaching zero health.
        Play.Do("wait 1.1");
        Assert.Equal(0, cell.SpecialIndex);
        Assert.False(tower);
    }

    [Fact]
    public void MineGoesOffWhenAnEnemyComesNear() {
        HexCell cell = PlacedOnCell(3);
        // An enemy two columns away does not set off the mine in half a second.
        HexUnit distant = Play.EnemyAt(7, 5);
        Play.Do("wait 0.5");
        Assert.Equal(3, cell.SpecialIndex);
        HexUnit near = Play.EnemyAt(5, 5);
        Play.Do("wait 0.05");
        // An enemy on the mine's own cell is destroyed in one step, while the one two columns away
        // keeps all 10 health.
        Assert.False(near);
        Assert.Equal(10, distant.unitHealth);
        // The used mine keeps its index for about 2 s after going off and is cleared within 2.15
        // s.
        Play.Do("wait 1.9");
        Assert.Equal(3, cell.SpecialIndex);
        Play.Do("wait 0.2");
        Assert.Equal(0, cell.SpecialIndex);
    }

    [Fact]
    public void EnemiesAtTheBaseCostHitPointsUntilGameOver() {
        GameManager manager = Play.Game();
        // After the 20 s of preparation, an enemy placed on the base cell is removed in one step
        // and takes a tenth of the base's health.
        Play.Do("wait 20.5");
        HexUnit first = Play.EnemyAt(12, 12);
        Play.Do("wait 0.05");
        Assert.False(first);
        Assert.Equal(0.9f, Play.Find<Slider>("BaseSlider").value, 3);

        // The 9 enemies at the base empty the bar. The game over also removes the enemy at (3, 3),
        // and no new enemies come in the 25 s after.
        Play.EnemyAt(3, 3);
        for (int i = 0; i < 9; i++) {
            Play.EnemyAt(12, 12);
        }
        Play.Do("wait 0.05");
        Assert.Equal(0f, Play.Find<Slider>("BaseSlider").value);
        Assert.True(manager.GameOverCanvas.gameObject.activeSelf);
        Assert.Equal("You made it to Wave 1!", manager.WaveText.text);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Play.Do("wait 25");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
    }

    [Fact]
    public void RestartAfterGameOverMakesANewMapWithTheCurrentSettings() {
        GameManager manager = Play.Game();
        // The wait passes the preparation before the game over is forced.
        Play.Do("wait 20.1");
        manager.OnGameOver();
        HexCell oldCentre = Play.Grid.GetCell(12, 12);
        // The water level is changed after the game over to show that the next reset reads the
        // generator's current settings.
        Play.Find<HexMapGenerator>("HexGrid").waterLevel = 4;
        Play.Do("send GameManager Reset", "wait 0.05");

        // The reset builds a new map, so the old centre cell has been destroyed.
        Assert.False(oldCentre);
        Assert.False(manager.GameOverCanvas.gameObject.activeSelf);
        Assert.Equal(4, Play.Grid.GetCell(0, 0).WaterLevel);
        Assert.Equal(4, Play.Grid.GetCell(12, 12).SpecialIndex);
        // The restart goes back to wave 1 with 200 money.
        Assert.Equal(1, manager.WaveIndex);
        Assert.Equal(200f, manager.Money);
    }

    [Fact]
    public void TerrainPanelShowsAndSetsTheGeneratorSettings() {
        Play.Game();
        HexMapGenerator generator = Play.Find<HexMapGenerator>("HexGrid");
        // Opening the panel fills it from the generator: land 50, jitter 0.25 and Play's seed 7.
        Play.Do("send TerrainGenerationUI SetActive true");
        Assert.Equal("50", Play.Find<Text>("landPercentText").text);
        Assert.Equal(0.25f, Play.Find<Slider>("jitterProbabilitySlider").value);
        Assert.Equal("7", Play.Find<InputField>("seedValue").text);

        // A land percent of 70.6 becomes 70, cut and not rounded. Hemisphere option 2 is South,
        // and the dropdown is kept in step with it.
        Play.Do("send TerrainGenerationUI UpdateLandPercent 70.6", "send TerrainGenerationUI UpdateHemisphere 2");
        Assert.Equal(70, generator.landPercentage);
        Assert.Equal("70", Play.Find<Text>("landPercentText").text);
        Assert.Equal(HexMapGenerator.HemisphereMode.South, generator.hemisphere);
        Assert.Equal(2, Play.Find<Dropdown>("hemisphere").value);

        // Reset puts the land percentage back to 50 and turns off the fixed seed.
        Play.Do("send TerrainGenerationUI Reset");
        Assert.Equal(50, generator.landPercentage);
        Assert.Equal("50", Play.Find<Text>("landPercentText").text);
        Assert.False(generator.useFixedSeed);
        Play.Do("send TerrainGenerationUI Close");
        Assert.False(Program.Find("TerrainGenerationUI").activeSelf);
    }

    [Fact]
    public void SoundEffectsAndVolumeSliders() {
        Play.Menu();
        // Updating the sound volume plays the Pew sample, which comes out at 0.4 with the setting
        // at 0.5 and has ended within 0.6 s.
        Play.Do("wait 0.05", "set SoundSlider 0.5", "send SoundManager UpdateSoundVolume");
        Assert.Equal(0.5f, SettingsManager.SoundVolume);
        AudioSource pew = SoundManager.Instance.GetComponents<AudioSource>().Single(source => source.isPlaying && source.clip.name == "Pew");
        Assert.Equal(0.4f, pew.volume, 3);
        Play.Do("wait 0.6");
        Assert.False(pew.isPlaying);

        // The music slider's value goes straight to the music source's volume.
        Play.Do("set MusicSlider 0.25", "send SoundManager UpdateMusicVolume");
        Assert.Equal(0.25f, SettingsManager.MusicVolume);
        Assert.Equal(0.25f, SoundManager.Instance.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void MusicLoopsOrEndsAndASongFollowsTheSilence() {
        Play.Menu();
        Play.Do("wait 0.05");
        AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
        // With looping on, the title music is still playing after 100 s.
        SoundManager.Instance.LoopMusic = true;
        Play.Do("wait 100");
        Assert.True(music.isPlaying);
        Assert.Equal("Title", music.clip.name);

        int finished = 0;
        SoundManager.OnMusicFinished += () => finished++;
        // With looping off, the title ends once within 90 s, the finished event fires once and the
        // music goes quiet.
        SoundManager.Instance.LoopMusic = false;
        Play.Do("wait 90");
        Assert.Equal(1, finished);
        Assert.False(music.isPlaying);
        Play.Do("set MusicSlider 0.5", "send SoundManager UpdateMusicVolume");
        Assert.Equal(0.5f, SettingsManager.MusicVolume);
        // Within 61 s of quiet a song other than the title starts.
        Play.Do("wait 61");
        Assert.True(music.isPlaying);
        Assert.NotEqual("Title", music.clip.name);

        // A single song played in sequence starts again when it ends.
        SoundManager.Instance.musicFiles.RemoveAll(song => song.Name != music.clip.name);
        SoundManager.Instance.PlaySequentialMusic = true;
        Play.Do("wait 90");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void KeyboardLayouts() {
        Play.Menu();
        // AZERTY maps Up and Left to Z and Q, and QWERTY maps Up back to W.
        Play.Do("send SettingsManager SetAzertyKeys");
        Assert.Equal(KeySets.Azerty, SettingsManager.Keyset);
        Assert.Equal(KeyCode.Z, SettingsManager.CurrentKeyset.Up);
        Assert.Equal(KeyCode.Q, SettingsManager.CurrentKeyset.Left);
        Play.Do("send SettingsManager SetQwertyKeys");
        Assert.Equal(KeySets.Qwerty, SettingsManager.Keyset);
        Assert.Equal(KeyCode.W, SettingsManager.CurrentKeyset.Up);
    }

    [Fact]
    public void SunColourMovesWithTheWaves() {
        GameManager manager = Play.Game();
        Light sun = Play.Find<Light>("Sun");
        Play.Do("wait 0.05");
        // On wave 1 the sun's green is 0.95; by wave 9 the red is full and the green has fallen to
        // 0.5, so the light reddens as the waves go on.
        Assert.Equal(0.95f, sun.color.g, 2);
        manager.currentWave = 9;
        Play.Do("wait 0.05");
        Assert.Equal(1f, sun.color.r);
        Assert.Equal(0.5f, sun.color.g, 2);
    }
}
