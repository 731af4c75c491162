/*
 * Main menu: builds a 25 by 25 map on the first frame only, and answers the Play and Quit buttons.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
    public HexMapGenerator generator;

    private void Update() {
        generator.GenerateMap(25, 25, false);
        enabled = false;
    }

    public void Quit() {
        Application.Quit();
    }

    public void Play() {
        // Starts track 1 with a two-second fade, then sequential play carries on through later
        // tracks.
        SoundManager.Instance.PlayMusic(1, true, 2f);
        SoundManager.Instance.LoopMusic = false;
        SoundManager.Instance.PlaySequentialMusic = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
    }
}
