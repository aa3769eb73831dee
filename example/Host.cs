using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps the scene 60 frames a game second and feeds it a player's input: taps and holds at screen
/// pixels (origin bottom left), clicks on buttons by object path, released keys. Show prints the
/// screen as text.
/// </summary>
public class Host
{
    public const string USAGE = "commands: wait S | tap X Y | hold X Y S | click PATH | key NAME | autoplay on|off | show";

    public Host(string saveFolder)
    {
        if (saveFolder != null) Application.persistentDataPath = saveFolder;
        Scene.Build();
        Engine.Step();
    }

    public bool Quit => Application.isQuitting;

    /// <summary>Runs one command line; returns null, or what was wrong with it.</summary>
    public string Run(string line)
    {
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return null;
        float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        try
        {
            switch (a[0])
            {
                case "wait": Wait(F(1)); return null;
                case "tap": Hold(F(1), F(2), 0); return null;
                case "hold": Hold(F(1), F(2), F(3)); return null;
                case "click": return Click(string.Join(" ", a.Skip(1))) ? null : "no clickable button at " + string.Join(" ", a.Skip(1));
                case "key": Key(Enum.Parse<KeyCode>(a[1])); return null;
                case "autoplay": ScreenController.Instance.gameController.AUTOPLAYER = a[1] == "on"; return null;
                case "show": Console.Write(Show()); return null;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
        }
        return USAGE;
    }

    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60) && !Quit; i++) Engine.Step();
    }

    /// <summary>A finger down at the pixel for one frame, held S seconds more, then up.</summary>
    public void Hold(float x, float y, float seconds)
    {
        Input.SetFinger(new Vector2(x, y));
        Engine.Step();
        Wait(seconds);
        Input.SetFinger(null);
        Engine.Step();
    }

    /// <summary>A click on the Button at that path, when it is active and enabled; then one frame.</summary>
    public bool Click(string path)
    {
        Button button = Find(path)?.GetComponent<Button>();
        if (button == null || !button.enabled || !button.gameObject.activeInHierarchy) return false;
        button.onClick.Invoke();
        Engine.Step();
        return true;
    }

    public void Key(KeyCode key)
    {
        Input.ReleaseKey(key);
        Engine.Step();
    }

    public static GameObject Find(string path)
    {
        IEnumerable<GameObject> level = Engine.Objects.Where(o => o.transform.parent == null);
        GameObject found = null;
        foreach (string part in path.Split('/'))
        {
            found = level.FirstOrDefault(o => Segment(o) == part);
            if (found == null) return null;
            level = Enumerable.Range(0, found.transform.childCount).Select(i => found.transform.GetChild(i).gameObject);
        }
        return found;
    }

    /// <summary>The object's name; among siblings of the same name, with its index among them.</summary>
    static string Segment(GameObject o)
    {
        List<GameObject> same = (o.transform.parent == null
            ? Engine.Objects.Where(s => s.transform.parent == null)
            : Enumerable.Range(0, o.transform.parent.childCount).Select(i => o.transform.parent.GetChild(i).gameObject))
            .Where(s => s.name == o.name).ToList();
        return same.Count > 1 ? o.name + "[" + same.IndexOf(o) + "]" : o.name;
    }

    public static string PathOf(GameObject o) =>
        o.transform.parent == null ? Segment(o) : PathOf(o.transform.parent.gameObject) + "/" + Segment(o);

    /// <summary>UI on the screen, or below it where the song list runs on; tabs slid aside and dialogs parked above are not.</summary>
    static bool OnScreen(Component c) => Math.Abs(c.transform.position.x) < 600 && c.transform.position.y < 1000;

    static string Hex(Color c) => "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));

    /// <summary>
    /// Each active Text that is not faded out (path: text, and its colour when not white), each active Button, the star
    /// rows, each tile on screen with its pixel rectangle, and each playing AudioSource.
    /// </summary>
    public string Show()
    {
        StringBuilder s = new StringBuilder();
        List<GameObject> live = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
        foreach (GameObject o in live)
        {
            Text text = o.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0 && OnScreen(text))
                s.AppendLine(PathOf(o) + ": " + text.text + (Hex(text.color) == "#FFFFFF" ? "" : "  " + Hex(text.color)));
            Button button = o.GetComponent<Button>();
            if (button != null && OnScreen(button))
                s.AppendLine("[" + PathOf(o) + "]" + (button.enabled ? "" : " (disabled)"));
            StarCrownGraphicsSetter stars = o.GetComponent<StarCrownGraphicsSetter>();
            if (stars != null && stars.starHolder.activeInHierarchy && OnScreen(stars.starHolder.transform))
                s.AppendLine(PathOf(stars.starHolder) + ": " + string.Join(" ", stars.stars.Select(i => i.sprite?.name)));
            AudioSource audio = o.GetComponents<AudioSource>().FirstOrDefault(a => a.isPlaying);
            if (audio != null)
                s.AppendLine(string.Format(CultureInfo.InvariantCulture, "audio {0}: {1} pitch {2:F2} volume {3:F2}", PathOf(o), audio.clip?.name, audio.pitch, audio.volume));
        }
        foreach (Cube cube in live.Select(o => o.GetComponent<Cube>()).Where(c => c != null && c.tag == "pianotile"))
        {
            Vector3 centre = Camera.main.WorldToScreenPoint(cube.t.position);
            Vector3 corner = Camera.main.WorldToScreenPoint(cube.t.position + cube.t.lossyScale / 2) - centre;
            if (centre.y + corner.y < 0 || centre.y - corner.y > Screen.height || Math.Abs(centre.x) > Screen.width) continue;
            s.AppendLine(string.Format(CultureInfo.InvariantCulture, "tile {0} ({1}): x {2:F0}..{3:F0} y {4:F0}..{5:F0}{6}", cube.ID,
                cube.getRenderer().material.name, centre.x - corner.x, centre.x + corner.x, centre.y - corner.y, centre.y + corner.y,
                cube.wasClicked ? " tapped" : ""));
        }
        return s.ToString();
    }
}
