// Stand-in for the Unity engine's UI and TextMesh Pro widgets: they hold their values.
namespace UnityEngine.UI {
    public class Slider : Behaviour {
        /// <summary>
        /// Plain fields in this stub: changing the bounds doesn't re-clamp value, unlike Unity's
        /// Slider.
        /// </summary>
        public float minValue = 0f, maxValue = 1f;
        float current;

        public float value {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class Text : Behaviour {
        public string text = "";
    }

    public class Toggle : Behaviour {
        public bool isOn;
    }

    public class InputField : Behaviour {
        public string text = "";
    }

    public class Dropdown : Behaviour {
        public int value;
    }
}

namespace TMPro {
    public class TextMeshProUGUI : UnityEngine.Behaviour {
        public string text = "";
    }
}
