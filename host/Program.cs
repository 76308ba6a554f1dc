/*
 * Drives the game from text instead of a screen and touch. Main builds a world with Start, then
 * hands each console line to Execute until input ends or the engine asks to quit. Execute picks a
 * command by its first word and word count. It turns taps into pixel positions, calls button
 * methods by reflection or sets sliders, then advances time with Step or with repeated frames of
 * FRAME seconds. DrawScreen maps object positions onto an 80 by 24 character grid through the main
 * camera and appends the UI labels, slider values and bar fills. Start must run before any
 * command.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. It builds the scenes, runs frames of 1/30 s and reads typed
/// commands, one a line: screen, tap COL ROW, key escape, click OBJECT METHOD, slide OBJECT VALUE,
/// wait SECONDS.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Each frame advances the world by this fixed step of about 0.0333 s, so game time depends
    /// only on the commands and never on wall-clock time.
    /// </summary>
    public const float FRAME = 1f / 30f;
    public const int COLUMNS = 80;
    public const int ROWS = 24;

    public static void Main()
    {
        // The tick count seeds the world, so each console run differs; a caller that wants a
        // repeatable run can call Start with a fixed seed.
        Start(null, Environment.TickCount);
        string line;
        // QuitRequested is tested before ReadLine, so a quit caused by the last command ends the
        // loop without waiting for another line.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Console.Write(Execute(line));
    }

    /// <summary>A fresh world at scene 0; dataPath, when given, holds the settings file.</summary>
    public static void Start(string dataPath, int seed)
    {
        Engine.Reset(seed);
        if (dataPath != null)
            Application.persistentDataPath = dataPath;
        // This resets the in-memory Play Games service, so each Start begins with no scores, no
        // unlocked achievements and no signed-in instance.
        Scenes.SetUpPlayGames();
        // The builder is assigned before LoadLevelNow(0), so Scenes.Build is in place for the very
        // first scene.
        Engine.SceneBuilder = Scenes.Build;
        Engine.LoadLevelNow(0);
    }

    /// <summary>Runs one command; returns what it prints besides the log.</summary>
    public static string Execute(string line)
    {
        // RemoveEmptyEntries means repeated spaces don't add words, so "tap  3   4" still has
        // three words.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        // The key joins the command and its word count; for example, "tap 3 4" gives "tap/3". A
        // wrong count, an unknown word or a number that fails to parse (through break) ends at the
        // usage text.
        switch (words[0] + "/" + words.Length)
        {
            case "screen/1":
                return DrawScreen();
            case "tap/3":
                if (!Number(words[1], out float col) || !Number(words[2], out float row))
                    break;
                // Aims at the centre of the character cell and flips the row, because screen y
                // grows upward. With an 800 x 480 screen, "tap 3 0" gives x = 3.5 * 10 = 35 and y
                // = 480 - 0.5 * 20 = 470, near the top-left corner.
                Input.Tap(new Vector2((col + 0.5f) * Screen.width / COLUMNS,
                    Screen.height - (row + 0.5f) * Screen.height / ROWS));
                Step();
                return "";
            case "key/2":
                // Escape is the only key accepted; any other name falls to the usage text.
                if (words[1] != "escape")
                    break;
                Input.PressKey(KeyCode.Escape);
                Step();
                return "";
            case "click/3":
                return Click(words[1], words[2]);
            case "slide/3":
                if (!Number(words[2], out float value))
                    break;
                GameObject bar = GameObject.Find(words[1]);
                if (bar == null || bar.GetComponent<Slider>() == null)
                    return "no slider " + words[1] + "\n";
                bar.GetComponent<Slider>().value = value;
                Step();
                return "";
            case "wait/2":
                if (!Number(words[1], out float seconds))
                    break;
                // The half-frame margin rounds to the nearest whole frame despite float build-up:
                // "wait 1" runs 30 frames, and "wait 0.01" runs none. Unlike Step, this adds no
                // extra frame after a scene change.
                for (float t = 0; t < seconds - FRAME / 2 && !Engine.QuitRequested; t += FRAME)
                    Engine.Frame(FRAME);
                return "";
        }
        return "commands: screen | tap COL ROW | key escape | click OBJECT METHOD | slide OBJECT VALUE | wait SECONDS\n";
    }

    /// <summary>One frame; when it loaded a scene, one more, so that the new scene has started.</summary>
    static void Step()
    {
        // Step compares the loaded level before and after its frame, so a tap or button that loads
        // a scene returns only after the new scene has had a frame of its own.
        int level = Application.loadedLevel;
        Engine.Frame(FRAME);
        if (Application.loadedLevel != level)
            Engine.Frame(FRAME);
    }

    static bool Number(string word, out float value)
    {
        // The invariant culture makes "." the decimal point whatever the machine's locale.
        // AllowThousands also accepts a value such as "1,000".
        return float.TryParse(word, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>A UI button: calls that public method on the object's script, then runs a frame.</summary>
    static string Click(string objectName, string method)
    {
        GameObject go = GameObject.Find(objectName);
        // A missing object yields an empty array, so the loop is skipped and the caller gets the
        // "no button" reply.
        foreach (MonoBehaviour script in go == null ? new MonoBehaviour[0] : go.GetComponents<MonoBehaviour>())
        {
            // Type.EmptyTypes matches only a parameterless overload. The first script on the
            // object that has one is invoked, and later scripts are not tried.
            MethodInfo handler = script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
            if (handler == null)
                continue;
            try
            {
                handler.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by the handler is logged with its inner message instead of
                // escaping, and the frame below still runs.
                Engine.Log("exception", script.GetType().Name + "." + method + ": " + e.InnerException.Message);
            }
            Step();
            return "";
        }
        return "no button " + objectName + " " + method + "\n";
    }

    /// <summary>The camera's view as characters, then the active UI by object name.</summary>
    public static string DrawScreen()
    {
        char[,] grid = new char[ROWS, COLUMNS];
        for (int r = 0; r < ROWS; r++)
            for (int c = 0; c < COLUMNS; c++)
                grid[r, c] = ' ';
        Camera cam = Camera.main;
        StringBuilder text = new StringBuilder();
        // The header gives the scene number and the seconds since that scene loaded, with one
        // decimal, for example "scene 2, 3.4 s".
        text.AppendFormat(CultureInfo.InvariantCulture, "scene {0}, {1:0.0} s\n", Application.loadedLevel, Time.timeSinceLevelLoad);
        // Strands first, so the creatures show on top of them.
        foreach (GameObject go in Engine.Objects())
            if (cam != null && go.GetComponent<RopeSegment>() != null)
                Draw(grid, cam, go);
        // The second pass also gathers the UI text. Lines appear in the order Engine.Objects
        // returns the objects.
        foreach (GameObject go in Engine.Objects())
        {
            if (cam != null && go.GetComponent<RopeSegment>() == null)
                Draw(grid, cam, go);
            Text label = go.GetComponent<Text>();
            if (label != null)
                text.AppendFormat("{0}: {1}\n", go.name, label.text.Replace("\n", " / "));
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
                text.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1:0.00}\n", go.name, slider.value);
            if (go.GetComponent<UIBarScript>() != null)
                text.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1:0.00}\n", go.name, go.GetComponent<Image>().fillAmount);
            if (go.GetComponent<Canvas>() != null)
                text.AppendFormat("{0}: shown\n", go.name);
        }
        StringBuilder screen = new StringBuilder();
        screen.Append('+').Append('-', COLUMNS).Append("+\n");
        for (int r = 0; r < ROWS; r++)
        {
            screen.Append('|');
            for (int c = 0; c < COLUMNS; c++)
                screen.Append(grid[r, c]);
            screen.Append("|\n");
        }
        screen.Append('+').Append('-', COLUMNS).Append("+\n");
        // Without a main camera, only the text is returned, with no framed grid.
        return cam == null ? text.ToString() : screen.Append(text).ToString();
    }

    static void Draw(char[,] grid, Camera cam, GameObject go)
    {
        if (go.GetComponent<RopeSegment>() != null)
        {
            BoxCollider2D box = go.GetComponent<BoxCollider2D>();
            Vector3 from = go.transform.position;
            // A strand runs from its pivot along local -y for the collider's height. Unrotated
            // with size.y 1, along is (0, -1, 0), which gives '|'. Turned 45 degrees, it is about
            // (0.707, -0.707); the components have opposite signs, so it gives '\'.
            Vector3 along = go.transform.rotation * new Vector3(0, -box.size.y, 0);
            char glyph = Math.Abs(along.y) < 0.01f ? '-' : Math.Abs(along.x) < 0.01f ? '|' : along.x * along.y > 0 ? '/' : '\\';
            // Nine evenly spaced samples from pivot to end mark every cell the strand crosses at
            // this grid's scale.
            for (int i = 0; i <= 8; i++)
                Put(grid, cam, from + along * (i / 8f), glyph);
            return;
        }
        FlyScript fly = go.GetComponent<FlyScript>();
        SharkAI shark = go.GetComponent<SharkAI>();
        // The first matching case wins: a Clouds tag, then a patrolling decor, then a fly, a shark
        // and the player. A mega shark shows as M even when it is also smart.
        if (go.tag == "Clouds")
            Put(grid, cam, go.transform.position, '~');
        else if (go.GetComponent<SimpleAnimControl>() != null)
            Put(grid, cam, go.transform.position, '*');
        else if (fly != null)
            Put(grid, cam, go.transform.position, fly.isHealthFly ? 'g' : 'f');
        else if (shark != null)
            Put(grid, cam, go.transform.position, shark.IsMegaShark ? 'M' : shark.SmartShark ? 'S' : 'W');
        else if (go.GetComponent<PlayerControl>() != null)
            Put(grid, cam, go.transform.position, '@');
    }

    static void Put(char[,] grid, Camera cam, Vector3 world, char glyph)
    {
        // An orthographic size is half the view height, and the aspect ratio gives the half width.
        float halfHeight = cam.orthographicSize, halfWidth = halfHeight * cam.aspect;
        Vector3 c = cam.transform.position;
        // For a 16.7 x 10 view with the camera at the origin, world (0, 0) gives col floor(8.35 /
        // 16.7 * 80) = 40 and row floor(5 / 10 * 24) = 12. Rows count downward from the top.
        // Points outside the view fail the bounds check and are dropped.
        int col = (int)Math.Floor((world.x - c.x + halfWidth) / (2 * halfWidth) * COLUMNS);
        int row = (int)Math.Floor((c.y + halfHeight - world.y) / (2 * halfHeight) * ROWS);
        if (col >= 0 && col < COLUMNS && row >= 0 && row < ROWS)
            grid[row, col] = glyph;
    }
}
