/*
 * Process-wide settings held in static fields: the active key bindings, which layout they came
 * from, and the sound and music volumes that SoundManager reads and writes. The static constructor
 * sets the QWERTY layout before first use.
 */
using UnityEngine;

public static class SettingsManager {
    public static Keyset CurrentKeyset;

    public static KeySets Keyset;

    public static float SoundVolume = 1f;
    public static float MusicVolume = 1;

    static SettingsManager() {
        SetQwertyKeys();
    }

    /// <summary>
    /// Same bindings as QWERTY, moved to where those keys sit on an AZERTY keyboard: Q and Z take
    /// the place of A and W.
    /// </summary>
    public static void SetAzertyKeys() {
        // A new Keyset is built each time, so code holding the old CurrentKeyset reference keeps
        // the previous bindings.
        CurrentKeyset = new Keyset();
        CurrentKeyset.Left = KeyCode.Q;
        CurrentKeyset.Right = KeyCode.D;
        CurrentKeyset.Up = KeyCode.Z;
        CurrentKeyset.Down = KeyCode.S;

        CurrentKeyset.SwingLeft = KeyCode.LeftArrow;
        CurrentKeyset.SwingRight = KeyCode.RightArrow;
        CurrentKeyset.SwingUp = KeyCode.UpArrow;
        CurrentKeyset.SwingDown = KeyCode.DownArrow;

        CurrentKeyset.Ladder = KeyCode.L;
        CurrentKeyset.Jump = KeyCode.Space;

        Keyset = KeySets.Azerty;
    }

    public static void SetQwertyKeys() {
        CurrentKeyset = new Keyset();
        CurrentKeyset.Left = KeyCode.A;
        CurrentKeyset.Right = KeyCode.D;
        CurrentKeyset.Up = KeyCode.W;
        CurrentKeyset.Down = KeyCode.S;

        CurrentKeyset.SwingLeft = KeyCode.LeftArrow;
        CurrentKeyset.SwingRight = KeyCode.RightArrow;
        CurrentKeyset.SwingUp = KeyCode.UpArrow;
        CurrentKeyset.SwingDown = KeyCode.DownArrow;

        CurrentKeyset.Ladder = KeyCode.L;
        CurrentKeyset.Jump = KeyCode.Space;

        Keyset = KeySets.Qwerty;
    }
}

public class Keyset {
    public KeyCode Left;
    public KeyCode Right;
    public KeyCode Up;
    public KeyCode Down;

    public KeyCode SwingLeft;
    public KeyCode SwingRight;
    public KeyCode SwingUp;
    public KeyCode SwingDown;

    public KeyCode Ladder;
    public KeyCode Jump;
}
