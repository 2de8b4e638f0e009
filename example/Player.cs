/*
 * Drives the game from typed text commands. Start stores the server and socket addresses in
 * Configuration, registers the scenes and starts EngineHost, and it must run before Do. Do splits
 * each line into a command and its arguments, and Find looks up objects by name across
 * EngineHost.Roots. The command then acts through a UI component or through a method invoked by
 * reflection. Click, type and key end with one EngineHost.RunFrame. Type and wait also run frames
 * of their own through Frame, with a 10 ms sleep after each.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what a player does, one typed command at a time: click OBJECT METHOD [ARG], type OBJECT TEXT (or option),
/// key KEYCODE, wait SECONDS, show.
/// </summary>
public static class Player
{
    public static void Start(string sServerUrl, string sSocketHost, int iSocketPort)
    {
        // These are set before the scenes are registered and the engine is started, so anything
        // those two steps run already sees the given addresses.
        Configuration.Instance.sServerUrl = sServerUrl;
        Configuration.Instance.sSocketHost = sSocketHost;
        Configuration.Instance.iSocketPort = iSocketPort;
        Scenes.Register();
        EngineHost.Start();
    }

    /// <summary>
    /// Runs one command and a frame after it; show returns the screen, the others "".
    /// </summary>
    public static string Do(string sLine)
    {
        // Only the listed exception types are caught. They cover bad command lines: a missing
        // argument (IndexOutOfRangeException), a number that won't parse (FormatException), an
        // unknown name or key (ArgumentException) and a missing component
        // (NullReferenceException). Any other exception reaches the caller.
        try
        {
            return Run(sLine);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
        {
            Console.Error.WriteLine("Cannot do \"" + sLine.Trim() + "\": " + e.Message);
            return string.Empty;
        }
    }

    static string Run(string sLine)
    {
        string[] arr = sLine.Trim().Split(' ', 2);
        string sRest = arr.Length > 1 ? arr[1].Trim() : string.Empty;
        // The rest is split into at most three non-empty parts, and the last part keeps its inner
        // spaces. For example, "click Hub Send a b" gives ["Hub", "Send", "a b"].
        string[] arrArgs = sRest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (arr[0])
        {
            case "click":
                Click(Find(arrArgs[0]), arrArgs[1], arrArgs.Length > 2 ? arrArgs[2] : null);
                break;
            case "type":
                GameObject goField = Find(arrArgs[0]);
                // The text is cut from sRest rather than taken from arrArgs, so its spaces
                // survive. For example, "type NameField Jo Ann" gives "Jo Ann". This works because
                // sRest was trimmed and begins with the name.
                string sText = sRest.Substring(arrArgs[0].Length).Trim();
                Dropdown dropdown = goField.GetComponent<Dropdown>();
                // An exact option match on a Dropdown selects that index and skips typing.
                // Otherwise the object must have an InputField.
                int iOption = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == sText);
                if (iOption >= 0)
                {
                    dropdown.value = iOption;
                    break;
                }
                // A player types one key a frame into the focused field; letters and spaces also reach Input as key presses.
                InputField field = goField.GetComponent<InputField>();
                field.ActivateInputField();
                // The field is cleared first, so type replaces the field's text instead of adding
                // to it.
                field.text = "";
                foreach (char c in sText)
                {
                    field.text += c;
                    // Digits are skipped because Enum.TryParse would read "5" as the numeric enum
                    // value 5 rather than as a key name. A character that names no KeyCode, such
                    // as "@", only goes into the text.
                    if (!char.IsDigit(c) && Enum.TryParse(c == ' ' ? "Space" : c.ToString(), true, out KeyCode key)) EngineHost.PressKey(key);
                    Frame();
                }
                field.DeactivateInputField();
                break;
            case "key":
                // The key name is matched case-insensitively, so "key return" works. An unknown
                // name throws ArgumentException, which Do reports.
                EngineHost.PressKey(Enum.Parse<KeyCode>(sRest, true));
                break;
            case "wait":
                // The seconds are read in invariant culture, so "wait 1.5" runs frames for 1.5 s
                // of real time, or less if the game quits. Wait returns without the extra frame
                // below.
                DateTime dtEnd = DateTime.UtcNow.AddSeconds(double.Parse(sRest, CultureInfo.InvariantCulture));
                while (DateTime.UtcNow < dtEnd && !EngineHost.bQuit) Frame();
                return string.Empty;
            case "show":
                StringBuilder sb = new StringBuilder();
                // Show reports the current tree without advancing a frame.
                EngineHost.Roots.ForEach(go => Show(go, 0, sb));
                return sb.ToString();
            case "":
                return string.Empty;
            default:
                Console.Error.WriteLine("Unknown command: " + sLine);
                return string.Empty;
        }
        // Click, type and key fall through to here, so each of them advances the game by at least
        // one frame before returning.
        EngineHost.RunFrame();
        return string.Empty;
    }

    public static void Frame()
    {
        EngineHost.RunFrame();
        // The 10 ms sleep means typing n characters takes at least n × 10 ms of real time.
        Thread.Sleep(10);
    }

    /// <summary>
    /// The active object of that name where several share it, else an inactive one.
    /// </summary>
    public static GameObject Find(string sName)
    {
        // All objects are searched, inactive ones included. An active match wins, then the first
        // match in depth-first order.
        GameObject[] arrFound = EngineHost.Roots.SelectMany(All).Where(go => go.name == sName).ToArray();
        return arrFound.FirstOrDefault(go => go.activeInHierarchy) ?? arrFound.FirstOrDefault() ?? throw new ArgumentException("No object named " + sName);
    }

    static GameObject[] All(GameObject go)
    {
        // Returns the object followed by its descendants in pre-order, parents before children.
        return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => All(t.gameObject))).ToArray();
    }

    /// <summary>
    /// As a button's persistent call: a public method of the object or of one of its components, with
    /// at most one argument of the type that the method takes.
    /// </summary>
    static void Click(GameObject go, string sMethod, string sArg)
    {
        // A method is chosen by name and parameter count only. The object is tried first, then its
        // components in GetComponents order, and the first match is invoked. The text argument is
        // converted to the parameter's type in invariant culture. For example, "click Hub SetLevel
        // 3" passes the int 3.
        int iArgs = sArg == null ? 0 : 1;
        foreach (object target in new object[] { go }.Concat(go.GetComponents<Component>()))
        {
            MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == sMethod && x.GetParameters().Length == iArgs);
            if (m == null) continue;
            object[] arrArgs = iArgs == 0 ? null : new[] { Convert.ChangeType(sArg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            EngineHost.Try(() => m.Invoke(target, arrArgs));
            return;
        }
        throw new ArgumentException("No method " + sMethod + " on " + go.name);
    }

    static void Show(GameObject go, int iDepth, StringBuilder sb)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!go.activeSelf) return;
        StringBuilder sbLine = new StringBuilder(new string(' ', iDepth * 2) + go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text txt && txt.text != string.Empty) sbLine.Append("  \"" + txt.text + "\"");
            if (c is InputField field) sbLine.Append("  [" + field.text + "]");
            if (c is Dropdown dropdown) sbLine.Append("  <" + dropdown.options[dropdown.value].text + ">");
            // A sprite is shown as "picture", then the sprite's name when it has one, then its
            // texture's width and height, such as "64x64".
            if (c is Image img && img.sprite != null) sbLine.Append("  picture " + (img.sprite.name == null ? "" : img.sprite.name + " ") + img.sprite.texture.width + "x" + img.sprite.texture.height);
            if (c is Image fill && fill.fillAmount < 1f) sbLine.Append("  fill " + fill.fillAmount.ToString(CultureInfo.InvariantCulture));
            // Pure green and pure red are named. Any other non-white colour is printed with
            // Color.ToString.
            if (c is Graphic graphic && graphic.color != Color.white) sbLine.Append("  " + (graphic.color == Color.green ? "green" : graphic.color == Color.red ? "red" : graphic.color.ToString()));
            if (c is Button button && !button.interactable) sbLine.Append("  (disabled)");
            if (c is AudioSource audio && audio.isPlaying) sbLine.Append("  playing " + audio.clip.name);
        }
        sb.AppendLine(sbLine.ToString());
        foreach (Transform t in go.transform) Show(t.gameObject, iDepth + 1, sb);
    }
}
