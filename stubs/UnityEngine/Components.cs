// Stand-in for the Unity engine: sound, light, rendering and effects. Nothing is drawn or heard;
// each keeps what is set on it.
namespace UnityEngine {
    // A silent placeholder with a length.
    public class AudioClip : Object {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float startTime;

        // Playing until the clip's length has passed in frame time, or for ever when looping.
        public bool isPlaying {
            get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play() {
            playing = true;
            startTime = Time.time;
        }
    }

    public class Light : Behaviour {
        public Color color = Color.white;
    }

    public class Canvas : Behaviour {
    }

    public class Material : Object {
        public Color color = Color.white;
    }

    public class Renderer : Component {
        public Material sharedMaterial;
        [System.NonSerialized]
        bool ownMaterial;

        // As in Unity, the first read gives this renderer a copy of its own.
        public Material material {
            get {
                if (!ownMaterial) {
                    sharedMaterial = new Material { name = sharedMaterial?.name, color = sharedMaterial == null ? Color.white : sharedMaterial.color };
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set {
                sharedMaterial = value;
                ownMaterial = false;
            }
        }
    }

    public class LineRenderer : Renderer {
        public Gradient colorGradient;
        public bool useWorldSpace = true;
        Vector3[] positions = new Vector3[0];

        public int positionCount {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] newPositions) {
            System.Array.Copy(newPositions, positions, System.Math.Min(newPositions.Length, positions.Length));
        }
    }

    public class Gradient {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) {
            this.alpha = alpha;
            this.time = time;
        }
    }

    // Counts the particles it is asked to emit.
    public class ParticleSystem : Component {
        public int particleCount;
        public bool isPlaying;

        /// <summary>
        /// Only adds to particleCount, which nothing here lowers. In Unity, emitted particles die
        /// when their lifetime ends and the count falls again.
        /// </summary>
        public void Emit(int count) {
            particleCount += count;
        }

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }
    }
}
