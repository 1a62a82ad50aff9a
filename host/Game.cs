// The player's part: loads the levels into the engine stand-in, turns typed commands into taps,
// touches and keys over simulated frames, and prints the log and the screen after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    static readonly string[] Dialogs = { "paytable_screen", "menu", "message", "exit", "stars", "minigame" };

    /// <summary>Starts level 0: the cross-promo screen, or the Preloader.</summary>
    public Game(string serverUrl, string dataPath, bool preloader)
    {
        Player.Reset();
        // Unity's data folder always exists.
        Application.persistentDataPath = System.IO.Directory.CreateDirectory(dataPath).FullName;
        Player.Levels[0] = preloader ? (Action)Scenes.Preloader : () => Scenes.CrossPromo(serverUrl);
        Player.Levels[1] = () => Scenes.Slots(serverUrl);
        Player.LoadLevel(0);
    }

    /// <summary>The N-th (from 1) active object of that name, or null.</summary>
    public static GameObject Find(string name, int n = 1)
    {
        return Player.Objects.Where(o => o.name == name && o.activeInHierarchy).Skip(n - 1).FirstOrDefault();
    }

    /// <summary>Runs one typed command; returns the log lines since the last one, then the screen.</summary>
    public string Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string refused = words.Length == 0 ? null : Do(words);
        var lines = new List<string>(Player.Log);
        Player.Log.Clear();
        if (refused != null) lines.Add(refused);
        return string.Join("\n", lines.Concat(Screen()));
    }

    string Do(string[] words)
    {
        switch (words[0])
        {
            case "tap":
            case "touch":
                GameObject target = Find(words.Length > 1 ? words[1] : "", words.Length > 2 ? int.Parse(words[2]) : 1);
                if (target == null) return "no active object " + (words.Length > 1 ? words[1] : "");
                if (target.GetComponent<Button>() != null)
                {
                    // The UI event system's part: a click on a button invokes it.
                    target.GetComponent<Button>().onClick.Invoke();
                    Player.Step();
                    return null;
                }
                Vector3 at = Camera.main.WorldToScreenPoint(target.transform.position);
                if (at.x < 0 || at.y < 0 || at.x > UnityEngine.Screen.width || at.y > UnityEngine.Screen.height)
                    return words[1] + " is not on the screen";
                if (words[0] == "touch")
                {
                    Touch(at, TouchPhase.Began);
                    return null;
                }
                Player.MousePosition = new Vector3(at.x, at.y, 0);
                Player.MouseDown = true;
                Player.Step();
                Player.MousePosition = new Vector3(at.x, at.y, 0);
                Player.MouseUp = true;
                Player.Step();
                return null;
            case "swipe":
                GameObject scroller = Find("scroller");
                if (scroller == null) return "no icon scroller on the screen";
                Vector3 from = Camera.main.WorldToScreenPoint(scroller.transform.position);
                float dx = float.Parse(words[1], CultureInfo.InvariantCulture);
                Touch(from, TouchPhase.Began);
                for (int i = 1; i <= 10; i++) Touch(from + new Vector3(dx * i / 10, 0, 0), TouchPhase.Moved);
                Touch(from + new Vector3(dx, 0, 0), TouchPhase.Ended);
                return null;
            case "back":
                Player.EscapeDown = true;
                Player.Step();
                return null;
            case "wait":
                for (int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Player.FrameTime); frames > 0; frames--)
                    Player.Step();
                return null;
            case "focus":
                Player.Broadcast("OnApplicationFocus", words.Length > 1 && words[1] == "on");
                return null;
            case "look":
                return null;
            default:
                return "commands: tap NAME [N], touch NAME, swipe DX, back, wait SECONDS, focus on|off, look, quit";
        }
    }

    /// <summary>The object's name, and its sprite's where that is named otherwise.</summary>
    static string Named(GameObject o)
    {
        SpriteRenderer renderer = o.GetComponent<SpriteRenderer>();
        return renderer == null || renderer.sprite == null || renderer.sprite.name == o.name ? o.name : o.name + "=" + renderer.sprite.name;
    }

    static void Touch(Vector3 at, TouchPhase phase)
    {
        Player.Touches = new[] { new Touch { position = new Vector2(at.x, at.y), phase = phase, deltaTime = Player.FrameTime } };
        Player.Step();
    }

    /// <summary>The level, the visible symbols of each reel, the active texts, buttons, the bonus bar,
    /// dialogs and drawn pay lines.</summary>
    public static IEnumerable<string> Screen()
    {
        yield return "level " + Player.LoadedLevel;
        List<Wheel> wheels = Player.Objects.Select(o => o.GetComponent<Wheel>()).Where(w => w != null).ToList();
        if (wheels.Count > 0 && wheels[0].getSymbolAt(8) != null)
            yield return "reels: " + string.Join(" | ", wheels.Select(w => string.Join(" ", new[] { 4, 6, 8 }.Select(i => w.getSymbolAt(i).GetComponent<Symbol>().Sprite.name))));
        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
            yield return text.gameObject.name + ": " + text.text.Replace("\n", " ");
        // The UI buttons, then the objects that the game hit-tests, but for the menu's apps.
        string buttons = string.Join(" ", UnityEngine.Object.FindObjectsOfType(typeof(Button)).Select(b => ((Button)b).gameObject.name)
            .Concat(Player.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Collider2D>() != null && o.GetComponent<IconExtras>() == null).Select(Named)));
        if (buttons.Length > 0) yield return "buttons: " + buttons;
        // bonus_line's height reaches 0.98 when the recharge period is over; until the game first
        // sets it, it keeps the scene's 1.
        GameObject bonusLine = Find("bonus_line");
        if (bonusLine != null && bonusLine.transform.localScale.y < 1) yield return "bonus bar: " + Math.Round(100 * bonusLine.transform.localScale.y / 0.98f) + "%";
        string dialogs = string.Join(", ", Dialogs.Where(d => Find(d) != null)
            .Select(d => d == "message" ? d + " " + Find(d).GetComponent<MessageDialog>().Type : d));
        if (dialogs.Length > 0) yield return "dialogs: " + dialogs;
        // The promoted apps in the menu's icon panel, 39 units either side of its centre.
        string apps = string.Join(" ", UnityEngine.Object.FindObjectsOfType(typeof(IconExtras)).Select(i => (IconExtras)i)
            .Where(i => Math.Abs(i.transform.position.x) < 40).Select(i => i.Package));
        if (apps.Length > 0) yield return "apps: " + apps;
        string drawn = string.Join(" ", UnityEngine.Object.FindObjectsOfType(typeof(LinesWinGR)).Where(l => ((LinesWinGR)l).Points.Count > 0).Select(l => ((LinesWinGR)l).gameObject.name));
        if (drawn.Length > 0) yield return "pay lines drawn: " + drawn;
    }
}
