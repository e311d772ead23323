/*
 * Drives the game from text commands. The constructor resets the engine, registers the five scene
 * builders and loads the Warning scene. Each Run call parses one command, acts on the game, steps
 * whole frames of FrameTime and returns its result. A static constructor hooks the log and audio
 * playback into Note, which gathers each distinct line with a count; Run appends those lines to
 * its result and clears them, so each report covers only that command. Press, Hover, Show and call
 * arguments all look up scene objects by name through Find.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameJolt.API;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the game as the Unity player would: registers the scene builders, loads the first scene,
/// runs frames of 1/60 s and turns typed commands into mouse, keys and UI events.
/// </summary>
public class Host
{
    public const float FrameTime = 1f / 60f;

    // what the game logged and played during the current command, each line with its count
    private static readonly List<string> Lines = new List<string>();
    /// <summary>
    /// Lines keeps each distinct line in the order it was first seen and Counts how often it came;
    /// both are static, so every Host shares them and the constructor clears them.
    /// </summary>
    private static readonly Dictionary<string, int> Counts = new Dictionary<string, int>();

    /// <summary>
    /// Holds the object the pointer is over between Hover calls, so the next call can send it an
    /// exit event.
    /// </summary>
    private GameObject _hovered;

    static Host()
    {
        // Log lines become "type: message" with the type lower-cased, and exceptions add the first
        // line of their stack trace in brackets.
        Application.logMessageReceived += (condition, stackTrace, type) =>
            Note($"{type.ToString().ToLowerInvariant()}: {condition}" +
                 (type == LogType.Exception ? $" ({stackTrace.Split('\n')[0].Trim()})" : ""));
        // The source named "Music" is reported as music and any other as sound, with the clip's
        // name.
        AudioSource.Played += source => Note($"{(source.name == "Music" ? "music" : "sound")}: {source.clip.name}");
    }

    /// <param name="mobile">starts the game as a mobile platform (Application.isMobilePlatform)</param>
    public Host(string saveFolder, bool mobile = false)
    {
        // The engine is reset, and the mobile flag and save folder are set, before any scene is
        // loaded.
        Engine.Reset();
        Application.isMobilePlatform = mobile;
        Lines.Clear();
        Counts.Clear();
        Application.persistentDataPath = saveFolder;
        SceneManager.RegisterBuilder((int)Scenes.Warning, nameof(Scenes.Warning), WarningScene.Build);
        SceneManager.RegisterBuilder((int)Scenes.Menu, nameof(Scenes.Menu), MenuScene.Build);
        SceneManager.RegisterBuilder((int)Scenes.Game, nameof(Scenes.Game), GameScene.Build);
        SceneManager.RegisterBuilder((int)Scenes.GameOver, nameof(Scenes.GameOver), AfterGameScenes.GameOver);
        SceneManager.RegisterBuilder((int)Scenes.Scoreboard, nameof(Scenes.Scoreboard), AfterGameScenes.Scoreboard);
        // The Warning scene is loaded first, and one frame runs before the constructor returns.
        SceneManager.LoadScene((int)Scenes.Warning);
        Frames(1);
    }

    private static void Note(string line)
    {
        // A repeated line keeps its first place and only raises its count.
        if (!Counts.ContainsKey(line)) Lines.Add(line);
        Counts[line] = Counts.GetValueOrDefault(line) + 1;
    }

    /// <summary>Runs one command line and says what it did or found, then what the game logged and played meanwhile.</summary>
    public string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = string.Join(" ", words.Skip(1));
        // right is true only when there are at least three words ending in "right": "press
        // Tower.Cupcake right" is a right click on Tower.Cupcake, while "press right" presses an
        // object named right.
        bool right = words.Length > 2 && words[^1] == "right";

        string result;
        try
        {
            // Missing words make an index throw, and bad numbers or key names make a parse throw;
            // the catch below turns any of these into a "bad line" answer.
            result = words[0] switch
            {
                "wait" => Wait(Number(words[1])),
                "mouse" => Mouse(Number(words[1]), Number(words[2])),
                "click" => Input(() => UnityEngine.Input.PressMouseButton(words.Length > 1 ? int.Parse(words[1]) : 0), "clicked " + rest),
                "key" => Input(() => UnityEngine.Input.PressKey(Enum.Parse<KeyCode>(words[1], true)), "pressed key " + words[1]),
                "press" => Press(right ? string.Join(" ", words[1..^1]) : rest, right),
                "hover" => Hover(rest),
                "call" => Call(words[1], words[2..]),
                "show" => words.Length == 1 ? Status() : Show(rest),
                "signin" => SignIn(rest),
                _ => $"unknown command '{words[0]}'; commands: wait S, mouse X Y, click [0|1|2], key KEYCODE, " +
                     "press NAME [right], hover NAME, call Type.Method [args], show [NAME], signin USER"
            };
        }
        catch (Exception e)
        {
            result = $"bad line '{line}': {e.GetBaseException().Message}";
        }

        // Each noted line is indented two spaces and gets " (xN)" when it came N times with N
        // above 1, so three identical sound lines print once with " (x3)".
        string noted = string.Join("\n", Lines.Select(l => "  " + l + (Counts[l] > 1 ? $" (x{Counts[l]})" : "")));
        Lines.Clear();
        Counts.Clear();
        return noted.Length > 0 ? result + "\n" + noted : result;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static string Wait(float seconds)
    {
        // Seconds become a whole number of frames: 0.5 s is 30 frames, and anything under half a
        // frame, such as 0.005 s, runs none.
        Frames((int)Math.Round(seconds / FrameTime));
        return $"waited {seconds.ToString(CultureInfo.InvariantCulture)} s";
    }

    /// <summary>An input happens in the next frame; 0.1 s of play follows it.</summary>
    private static string Input(Action press, string done)
    {
        press();
        Frames(6);
        return done.Trim();
    }

    /// <summary>Moves the mouse to a world point (the screen point with the camera at rest: 100 pixels a unit).</summary>
    private static string Mouse(float x, float y)
    {
        // World units become pixels with the screen centre as origin: on a 1920 by 1080 screen,
        // (1.5, -2) becomes (1110, 340).
        UnityEngine.Input.SetMousePosition(new Vector3(x * 100f + Screen.width / 2f, y * 100f + Screen.height / 2f, 0f));
        Frames(1);
        return $"mouse at ({x.ToString(CultureInfo.InvariantCulture)}, {y.ToString(CultureInfo.InvariantCulture)})";
    }

    /// <summary>A scene object by name, the active one first; "NAME/2" is its child 2, "NAME/CHILD" its child by name.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        // Inactive objects are searched too; among several with the same first name, an active one
        // is preferred, otherwise the first found.
        Transform found = Object.FindObjectsOfType<Transform>(true).Where(t => t.name == parts[0])
            .OrderByDescending(t => t.gameObject.activeInHierarchy).FirstOrDefault();
        foreach (string part in parts.Skip(1))
        {
            if (found == null) return null;
            // A numeric part is always taken as an index, so a child whose name is digits cannot
            // be reached by name. An index past the last child, or a name not found, gives null,
            // and that null is returned at the next part or at the end.
            found = int.TryParse(part, out int index)
                ? (index < found.childCount ? found.GetChild(index) : null)
                : found.Cast<Transform>().FirstOrDefault(child => child.name == part);
        }
        return found == null ? null : found.gameObject;
    }

    private static IEnumerable<T> Handlers<T>(GameObject go)
    {
        // Only components that are enabled Behaviours on active objects count, so disabled
        // handlers get no events.
        return go.GetComponents<Component>().Where(c => c is Behaviour b && b.isActiveAndEnabled).OfType<T>();
    }

    /// <summary>Clicks a UI object: its pointer-click handlers then its Button, as the event system would.</summary>
    private static string Press(string name, bool right)
    {
        GameObject go = Find(name);
        if (go == null) return $"no object named '{name}'";
        if (!go.activeInHierarchy) return $"'{name}' is not active";

        IPointerClickHandler[] handlers = Handlers<IPointerClickHandler>(go).ToArray();
        Button button = go.GetComponent<Button>();
        // With no click handlers, the object needs a Button, and that Button must be enabled and
        // interactable.
        if (handlers.Length == 0 && button == null) return $"'{name}' has no button";
        if (handlers.Length == 0 && (!button.isActiveAndEnabled || !button.interactable)) return $"'{name}' is not interactable";

        PointerEventData data = new PointerEventData(null)
        {
            button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left
        };
        // Handlers get the event even when the Button is not interactable. The Button's onClick
        // runs after the handlers, and only on a left press while it is enabled and interactable.
        foreach (IPointerClickHandler handler in handlers) handler.OnPointerClick(data);
        if (button != null && !right && button.isActiveAndEnabled && button.interactable) button.onClick.Invoke();
        Frames(6);
        return $"pressed {name}{(right ? " (right)" : "")}";
    }

    /// <summary>Moves the pointer over a UI object (an empty name moves it away).</summary>
    private string Hover(string name)
    {
        // An empty name clears the hover, and a name that finds nothing returns before the current
        // hover is touched.
        GameObject go = name.Length == 0 ? null : Find(name);
        if (name.Length > 0 && go == null) return $"no object named '{name}'";

        PointerEventData data = new PointerEventData(null);
        // The old object gets its exit event before the new one gets enter, each only through its
        // enabled handlers.
        if (_hovered != null)
            foreach (IPointerExitHandler handler in Handlers<IPointerExitHandler>(_hovered)) handler.OnPointerExit(data);
        _hovered = go;
        if (go != null)
            foreach (IPointerEnterHandler handler in Handlers<IPointerEnterHandler>(go)) handler.OnPointerEnter(data);
        Frames(1);
        return go == null ? "hovering nothing" : $"hovering {name}";
    }

    /// <summary>Calls a public method of an active component, as a control wired to it in the scene does.</summary>
    private static string Call(string target, string[] args)
    {
        // The last dot splits type from method, so "PauseManager.PauseGame" gives type
        // PauseManager and method PauseGame.
        int dot = target.LastIndexOf('.');
        if (dot < 0) return $"'{target}' is not Type.Method";
        string typeName = target[..dot], methodName = target[(dot + 1)..];

        // Takes the first active component whose short type name matches, in the order
        // FindObjectsOfType returns them.
        Component component = Object.FindObjectsOfType<Component>(false).FirstOrDefault(c => c.GetType().Name == typeName);
        if (component == null) return $"no active {typeName}";
        // Overloads are told apart only by argument count; among public instance methods with that
        // name and count, the first one returned is called.
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (method == null) return $"{typeName} has no public {methodName} taking {args.Length} argument(s)";

        object[] values = method.GetParameters().Select((p, i) => Argument(args[i], p.ParameterType)).ToArray();
        object result = method.Invoke(component, values);
        Frames(6);
        // A non-void method's return value is appended after a colon.
        return $"called {target}" + (method.ReturnType == typeof(void) ? "" : $": {result}");
    }

    private static object Argument(string text, Type type)
    {
        // Enum names are parsed ignoring case, and GameObject and component arguments are found by
        // name with Find. Anything else goes through Convert.ChangeType with the invariant
        // culture, so "1.5" works for a float.
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(GameObject)) return Find(text);
        // If Find returns null, calling GetComponent on it throws, and Run reports a bad line.
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>What an object shows: active, text, value, fill, colour, interactable, alpha, tower level, and where not the default, position, rotation, scale, sprite and outline colour.</summary>
    private static string Show(string name)
    {
        GameObject go = Find(name);
        if (go == null) return $"no object named '{name}'";

        // Each component check adds one part when that component is on the object; the parts are
        // joined by commas after the name.
        List<string> parts = new List<string> { go.activeInHierarchy ? "active" : "inactive" };
        if (go.GetComponent<Text>() is Text text && text != null) parts.Add($"text \"{text.text}\"");
        if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp && tmp != null) parts.Add($"text \"{tmp.text}\"");
        if (go.GetComponent<Slider>() is Slider slider && slider != null) parts.Add($"value {slider.value}/{slider.maxValue}");
        if (go.GetComponent<Image>() is Image image && image != null) parts.Add($"fill {image.fillAmount}, colour {image.color}, enabled {image.enabled}");
        if (go.GetComponent<Button>() is Button button && button != null) parts.Add($"interactable {button.interactable}");
        if (go.GetComponent<CanvasGroup>() is CanvasGroup group && group != null) parts.Add($"alpha {group.alpha}");
        if (go.GetComponent<Tower>() is Tower tower && tower != null) parts.Add($"level {tower.CurrentTowerLevel}, placed {tower.placed}");
        if (go.GetComponent<AudioSource>() is AudioSource source && source != null) parts.Add($"clip {source.clip?.name}, volume {source.volume}, playing {source.isPlaying}");
        // Volumes are read from the mixer through the manager's MasterMix; a parameter that
        // GetFloat cannot read shows as 0 dB, and values are rounded to two decimals.
        if (go.GetComponent<AudioManager>() is AudioManager audio && audio != null)
            foreach (string volume in new[] { "MasterVol", "SoundVol", "MusicVol" })
                parts.Add($"{volume} {(audio.MasterMix.audioMixer.GetFloat(volume, out float db) ? db : 0f):0.##} dB");
        // UI objects report their anchored position and others their world position; only non-zero
        // positions are listed.
        Vector3 position = go.transform is RectTransform rect ? rect.anchoredPosition3D : go.transform.position;
        if (position != Vector3.zero) parts.Add($"position {position}");
        if (go.transform.eulerAngles.z != 0f) parts.Add($"rotation {go.transform.eulerAngles.z:0.#}");
        if (go.transform.localScale != Vector3.one) parts.Add($"scale {go.transform.localScale}");
        if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sprite && sprite != null && sprite.color != Color.white) parts.Add($"colour {sprite.color}");
        // The outline colour is listed only when it differs from black at half alpha.
        if (go.GetComponent<Outline>() is Outline outline && outline != null && outline.effectColor != new Color(0, 0, 0, 0.5f))
            parts.Add($"outline {outline.effectColor}");
        return $"{name}: {string.Join(", ", parts)}";
    }

    /// <summary>The scene, money, HP, round, FazCoins and level.</summary>
    private static string Status()
    {
        // The scene name comes from casting the active build index to Scenes, the enum the
        // constructor registers the builders with.
        List<string> parts = new List<string> { "scene " + (Scenes)SceneManager.GetActiveScene().buildIndex };
        GameManager game = GameManager.Instance;
        PlayerManager player = Object.FindObjectOfType<PlayerManager>();
        WaveManager waves = Object.FindObjectOfType<WaveManager>();
        // Mode, map, money and HP appear only while a PlayerManager exists, which only the game
        // scene creates; HP is read from the player's hp field through Build.Get.
        if (player != null)
        {
            parts.Add($"{game.Gamemode} on {game.Map}");
            parts.Add($"money ${player.money}");
            parts.Add($"HP {Build.Get<int>(player, "hp")}");
        }
        if (waves != null) parts.Add($"round {waves.CurrentRound} ({waves.state})");
        // FazCoins, level, XP and skill points come from shared instances and are listed in every
        // scene.
        parts.Add($"FazCoins {ShopManager.Instance.FazCoins}");
        parts.Add($"level {LevelManager.PlayerLevel} (XP {LevelManager.PlayerXP}/{LevelManager.XPToNextLevel})");
        parts.Add($"skill points {SkillManager.Instance.SkillPoints}");
        return string.Join(" | ", parts);
    }

    private static string SignIn(string user)
    {
        // The reply is the same whatever the sign-in does.
        GameJoltAPI.Instance.SignIn(user);
        return $"signed in to GameJolt as {user}";
    }
}
