/*
 * Plays sound effects and background music through AudioSource components it adds to its own
 * object, as a singleton kept across scene loads. Effects borrow a source from a pool that starts
 * at five and grows when empty; Update returns each source once its clip stops. A separate source
 * plays music: when a track ends it moves on, loops or raises OnMusicFinished, and when nothing
 * plays a random track follows after 30 to 60 seconds. Volumes are the SettingsManager value times
 * each file's Volume, and music can fade in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {
    public delegate void MusicFinished();
    /// <summary>
    /// Invoked when a track ends with neither sequential play nor looping on.
    /// </summary>
    public static MusicFinished OnMusicFinished;
    [SerializeField]
    private Slider musicSlider, soundSlider;
    public List<SoundFile> soundFiles = new List<SoundFile>();
    public List<SoundFile> musicFiles = new List<SoundFile>();
    public bool LoopMusic;
    private int songIndex = 0;

    public bool PlaySequentialMusic = true;


    /// <summary>
    /// Sources with a clip playing; unusedSources holds idle ones whose CurrentFile is null.
    /// </summary>
    private List<SoundSource> usedSources = new List<SoundSource>();
    private List<SoundSource> unusedSources = new List<SoundSource>();
    private SoundSource musicSource;

    private float fadeTime;
    private float fadeElapsed;
    private bool fadeIn;
    private SoundFile nextSong;
    private SoundFile currentSong;
    private float delayTime;
    private float delayElapsed;

    private bool delaying;
    private float destVolume;

    /// <summary>
    /// True until Start ends, so assigning the sliders there plays no volume preview.
    /// </summary>
    private bool isStarting = true;

    private float menuSoundDelay = 0f;

    private static SoundManager _instance;
    public static SoundManager Instance {
        get {
            return _instance;
        }
    }

    public float SoundVolume {
        get {
            return SettingsManager.SoundVolume;
        }
    }

    public float MusicVolume {
        get {
            return SettingsManager.MusicVolume;
        }
    }

    private void Awake() {
        // A duplicate destroys its own GameObject, so the first manager and its audio sources
        // remain.
        if (_instance != null) {
            Destroy(gameObject);
            enabled = false;
        } else {
            _instance = this;
            musicSource = new SoundSource();
            musicSource.Source = gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < 5; i++) {
                SoundSource source = new SoundSource();
                source.CurrentFile = null;
                source.Source = gameObject.AddComponent<AudioSource>();
                unusedSources.Add(source);
            }
        }
    }


    private void Start() {
        DontDestroyOnLoad(this);
        if (PlaySequentialMusic) {
            PlayMusic(1);
        } else {
            PlayMusic("Title");
        }

        if (musicSlider != null) {
            musicSlider.value = MusicVolume;
        }
        if (soundSlider != null) {
            soundSlider.value = SoundVolume;
        }

        isStarting = false;
    }

    public void Update() {
        menuSoundDelay -= Time.deltaTime;
        if (menuSoundDelay < 0) {
            menuSoundDelay = 0;
        }
        // Walks backwards so RemoveAt does not skip entries; finished sources are cleared and
        // returned to the pool.
        for (int x = usedSources.Count-1; x >= 0; x--) {
            if (!usedSources[x].Source.isPlaying) {
                usedSources[x].CurrentFile = null;
                unusedSources.Add(usedSources[x]);
                usedSources.RemoveAt(x);
            }
        }

        // CurrentFile null means no track was set or its ending was already handled.
        if (!musicSource.Source.isPlaying && musicSource.CurrentFile != null) {
            if (PlaySequentialMusic) {
                PlayNext();
            } else if (LoopMusic) {
                musicSource.Source.Play();
            } else {
                musicSource.CurrentFile = null;
                OnMusicFinished?.Invoke();
            }
        }

        if (fadeIn) {
            fadeElapsed += Time.deltaTime;
            // Volume ramps linearly from 0; with fadeTime 2, one second in it is half of
            // destVolume.
            musicSource.Source.volume = Mathf.Lerp(0, destVolume, Mathf.Clamp01(fadeElapsed / fadeTime)); 
            if (fadeElapsed > fadeTime) {
                fadeIn = false;
            }
        }

        // Whenever music is silent, including after OnMusicFinished, a random song is chosen 30 to
        // 60 seconds later.
        if (!delaying && !musicSource.Source.isPlaying) {
            delayElapsed = 0;
            delayTime = Random.Range(30f, 60f);
            delaying = true;
        }

        if (delaying) {
            delayElapsed += Time.deltaTime;
            if (delayElapsed > delayTime) {
                delaying = false;
                ChooseSong();
            }
        }
    }

    public void UpdateSoundVolume() {
        SetSoundVolume(soundSlider.value);
    }

    public void UpdateMusicVolume() {
        SetMusicVolume(musicSlider.value);
    }

    /// <summary>
    /// Rescales each playing effect by its file's Volume, then plays Pew as a preview at most once
    /// every half second.
    /// </summary>
    public void SetSoundVolume(float volume) {
        SettingsManager.SoundVolume = volume;

        for (int i = 0; i < usedSources.Count; i++) {
            usedSources[i].Source.volume = volume * usedSources[i].CurrentFile.Volume;
        }

        if (!isStarting && menuSoundDelay <= 0) {
            PlaySound("Pew");
            menuSoundDelay = .5f;
        }
    }

    public void SetMusicVolume(float volume) {
        SettingsManager.MusicVolume = volume;
        if (musicSource.CurrentFile == null) {
            return;
        }
        // During a fade only the target changes, so the ramp continues toward the new level.
        if (fadeIn) {
            destVolume = volume * musicSource.CurrentFile.Volume;
        } else {
            musicSource.Source.volume = volume * musicSource.CurrentFile.Volume;
        }
    }

    public void PlaySound(string name) {
        SoundSource source = null;
        // Borrows an idle source, or adds a new AudioSource when all are busy; the pool never
        // shrinks.
        if (unusedSources.Count > 0) {
            source = unusedSources[0];
            unusedSources.RemoveAt(0);
        } else {
            source = new SoundSource();
            source.Source = gameObject.AddComponent<AudioSource>();
        }
        foreach (SoundFile file in soundFiles) {
            if (file.Name == name) {
                source.CurrentFile = file;
                source.Source.clip = file.audioClip;
                source.Source.volume = SettingsManager.SoundVolume * file.Volume;
                source.Source.loop = false;
                source.Source.Play();
                usedSources.Add(source);
                return;
            }
        }
        // An unknown name plays nothing and the source goes to the idle pool, even one just
        // created.
        unusedSources.Add(source);
    }

    public void ChooseSong(List<string> disallow = null) {
        // Stops when there is no music or the disallow list is as long as musicFiles; otherwise
        // rerolls until the pick is not disallowed.
        if (musicFiles.Count == 0 || disallow != null && disallow.Count == musicFiles.Count) {
            return;
        }

        int songInd = Random.Range(0, musicFiles.Count);
        while (disallow != null && disallow.Contains(musicFiles[songInd].Name)) {
            songInd = Random.Range(0, musicFiles.Count);
        }
        PlayMusic(musicFiles[songInd].Name, true, 1f);
    }

    public bool PlayNext() {
        return PlayMusic(songIndex + 1);
    }

    /// <summary>
    /// The index wraps modulo the track count, and 0 becomes 1 when there are several tracks, so
    /// track 0 plays here only when it is the only one. With 4 tracks, PlayNext from 3 goes to 1.
    /// </summary>
    public bool PlayMusic(int index, bool fade = false, float time = .1f) {
        if (musicFiles.Count == 0) {
            return false;
        }
        songIndex = index;
        songIndex %= musicFiles.Count;
        if (musicFiles.Count > 1 && songIndex == 0) {
            songIndex = 1;
        }
        return PlayMusic(musicFiles[songIndex].Name, fade, time);
    }

    public bool PlayMusic(string name, bool fade = false, float time = .1f) {
        // Asking for the track already playing leaves it running and reports success.
        if (currentSong != null && name == currentSong.Name && musicSource.Source.isPlaying) {
            return true;
        }
        foreach (SoundFile file in musicFiles) {
            if (file.Name == name) {
                musicSource.CurrentFile = file;
                currentSong = file;
                musicSource.Source.clip = file.audioClip;
                musicSource.Source.volume = SettingsManager.MusicVolume * file.Volume;
                musicSource.Source.loop = false;
                musicSource.Source.Play();
                // A fade starts at volume 0 and Update raises it to destVolume over time seconds.
                if (fade) {
                    fadeIn = true;
                    fadeTime = time;
                    fadeElapsed = 0;
                    destVolume = SettingsManager.MusicVolume * file.Volume;
                    musicSource.Source.volume = 0;
                }
                return true;
            }
        }
        // False when the name is not in musicFiles; the current music is left as it was.
        return false;
    }
}

[System.Serializable]
public class SoundFile {
    public string Name;
    public AudioClip audioClip;
    /// <summary>
    /// Per-clip multiplier applied on top of the global sound or music volume.
    /// </summary>
    public float Volume = 1;
}

public class SoundSource {
    public AudioSource Source;
    /// <summary>
    /// Null marks an effect source as idle, or the music as finished.
    /// </summary>
    public SoundFile CurrentFile;
    
}
