using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

// Plays the Unity player's part: loads the first scene, runs the frames and passes on the
// player's input, read as one command a line.
public static class Program {
    public const float FrameTime = 0.05f;

    public static void Main() {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
            Command(line, Console.Out);
        }
    }

    public static void Command(string line, TextWriter output) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try {
            switch (words.Length > 0 ? words[0] : "") {
                case "wait":
                    for (float left = float.Parse(words[1], CultureInfo.InvariantCulture); left > 1e-4f && !Engine.QuitRequested; left -= FrameTime) {
                        Engine.RunFrame(FrameTime);
                    }
                    break;
                case "send":
                    Send(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "set":
                    Set(Find(words[1]), words[2]);
                    break;
                case "mouse":
                    Vector3 centre = Grid().GetCell(int.Parse(words[1]), int.Parse(words[2])).Position;
                    Input.mousePosition = new Vector3(centre.x, centre.z, 0f);
                    break;
                case "click":
                    Input.PressMouseButton(words[1] == "right" ? 1 : 0);
                    Engine.RunFrame(FrameTime);
                    break;
                case "show":
                    Show(output);
                    break;
                case "":
                    break;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
        } catch (Exception e) {
            output.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    public static GameObject Find(string name) {
        foreach (GameObject go in Engine.Objects) {
            if (go.name == name) {
                return go;
            }
        }
        throw new ArgumentException("no object " + name);
    }

    static HexGrid Grid() {
        return GameObject.FindGameObjectWithTag("HexGrid").GetComponent<HexGrid>();
    }

    // What a button, slider, toggle or dropdown wired to METHOD does; a static class's method too.
    static void Send(string objectName, string methodName, string argument) {
        Type staticClass = typeof(GameManager).Assembly.GetType(objectName);
        if (staticClass != null && staticClass.IsAbstract) {
            Invoke(null, staticClass, methodName, argument);
            return;
        }
        GameObject go = Find(objectName);
        foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>()) {
            if (Invoke(script, script.GetType(), methodName, argument)) {
                return;
            }
        }
        if (!Invoke(go, typeof(GameObject), methodName, argument)) {
            throw new ArgumentException("no method " + methodName + " on " + objectName);
        }
    }

    static bool Invoke(object target, Type type, string methodName, string argument) {
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)) {
            ParameterInfo[] parameters = method.GetParameters();
            if (method.Name == methodName && parameters.Length == (argument == null ? 0 : 1)) {
                object[] arguments = argument == null ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
                method.Invoke(target, arguments);
                return true;
            }
        }
        return false;
    }

    static void Set(GameObject go, string value) {
        if (go.GetComponent<Slider>() is Slider slider) {
            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        } else if (go.GetComponent<Toggle>() is Toggle toggle) {
            toggle.isOn = bool.Parse(value);
        } else if (go.GetComponent<Dropdown>() is Dropdown dropdown) {
            dropdown.value = int.Parse(value);
        } else {
            go.GetComponent<InputField>().text = value;
        }
    }

    static void Show(TextWriter output) {
        output.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in Engine.Objects) {
            if (!go.activeInHierarchy) {
                continue;
            }
            if (go.GetComponent<Text>() is Text text) {
                output.WriteLine(go.name + ": " + text.text);
            } else if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp) {
                output.WriteLine(go.name + ": " + tmp.text);
            } else if (go.GetComponent<Slider>() is Slider slider) {
                output.WriteLine(go.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }
        ShowMap(output);
    }

    // Two marks a cell: what stands there (E enemy, 1-4 placement), else river (=), water (~) or
    // terrain (s sand, g grass, m mud, t stone, w snow); then the elevation (- below 0).
    static void ShowMap(TextWriter output) {
        GameObject gridObject = GameObject.FindGameObjectWithTag("HexGrid");
        if (gridObject == null) {
            return;
        }
        HexGrid grid = gridObject.GetComponent<HexGrid>();
        char[,] marks = new char[grid.cellCountX, grid.cellCountZ];
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy")) {
            HexCell cell = grid.GetCell(new Ray(enemy.transform.position + Vector3.up * 1000f, Vector3.down));
            if (cell != null) {
                marks[cell.X, cell.Z] = 'E';
            }
        }
        for (int z = grid.cellCountZ - 1; z >= 0; z--) {
            StringBuilder row = new StringBuilder((z & 1) == 1 ? " " : "");
            for (int x = 0; x < grid.cellCountX; x++) {
                HexCell cell = grid.GetCell(x, z);
                char mark = marks[x, z];
                if (mark == '\0') {
                    mark = cell.SpecialIndex > 0 ? (char)('0' + cell.SpecialIndex) : cell.HasRiver ? '=' : cell.IsUnderwater ? '~' : "sgmtw"[cell.TerrainTypeIndex];
                }
                row.Append(mark).Append(cell.Elevation < 0 ? '-' : (char)('0' + Math.Min(cell.Elevation, 9)));
            }
            output.WriteLine(row);
        }
    }
}
