/*
 * Keeps the settings as key=value lines in settings.ini under Application.persistentDataPath,
 * mirrored in the values dictionary. Awake makes the first instance the shared one and loads the
 * file. Each setter changes one entry and rewrites the whole file, while getters read only the
 * dictionary and fall back to a default. Floats are written and parsed with the invariant culture,
 * and the score table is stored as Base64 text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton keeping the volumes, the custom/default sfx ratio and the top-ten table in an ini-style
/// file under Application.persistentDataPath. The file is read in Awake and written on each set.
/// </summary>
public class IniFileManager : MonoBehaviour {
    public static IniFileManager instance = null;

    private const string FILE_NAME = "settings.ini";
    private const string SECTION = "[settings]";
    private const string MUSIC_VOLUME = "musicVolume";
    private const string SFX_VOLUME = "sfxVolume";
    private const string CUSTOM_SFX_RATIO = "customSfxRatio";
    private const string SCORE_TABLE = "scoreTable";

    private Dictionary<string, string> values = new Dictionary<string, string>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
        readFile();
    }

    public float getMusicVolume()
    {
        // Both volume getters give 0.7 when the key is missing or its text doesn't parse as a
        // float.
        return getFloat(MUSIC_VOLUME, 0.7f);
    }

    public void setMusicVolume(float value)
    {
        setFloat(MUSIC_VOLUME, value);
    }

    public float getSfxVolume()
    {
        return getFloat(SFX_VOLUME, 0.7f);
    }

    public void setSfxVolume(float value)
    {
        setFloat(SFX_VOLUME, value);
    }

    public float getCustomSfxRatio()
    {
        return getFloat(CUSTOM_SFX_RATIO, 1f);
    }

    public void setCustomSfxRatio(float value)
    {
        setFloat(CUSTOM_SFX_RATIO, value);
    }

    /// <summary>
    /// Null when nothing was saved.
    /// </summary>
    public byte[] getByteArray()
    {
        string value;
        if (values.TryGetValue(SCORE_TABLE, out value))
        {
            // A stored value that is not valid Base64 makes FromBase64String throw a
            // FormatException.
            return Convert.FromBase64String(value);
        }
        return null;
    }

    public void setByteArray(byte[] data)
    {
        values[SCORE_TABLE] = Convert.ToBase64String(data);
        writeFile();
    }

    private float getFloat(string key, float defaultValue)
    {
        string value;
        float result;
        if (values.TryGetValue(key, out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return defaultValue;
    }

    private void setFloat(string key, float value)
    {
        // The invariant culture writes 0.5 as "0.5" on every locale, so getFloat reads back the
        // same value.
        values[key] = value.ToString(CultureInfo.InvariantCulture);
        writeFile();
    }

    private string filePath()
    {
        return Path.Combine(Application.persistentDataPath, FILE_NAME);
    }

    private void readFile()
    {
        values.Clear();
        if (!File.Exists(filePath()))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(filePath()))
        {
            int separator = line.IndexOf('=');
            // A separator above zero skips lines with no '=' (such as "[settings]") and lines that
            // begin with '='. Keys and values are trimmed, and a key that repeats keeps its last
            // value.
            if (separator > 0)
            {
                values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }
    }

    private void writeFile()
    {
        // CreateDirectory does nothing when the folder already exists, so the write doesn't fail
        // on a first run.
        Directory.CreateDirectory(Application.persistentDataPath);
        List<string> lines = new List<string>();
        lines.Add(SECTION);
        foreach (KeyValuePair<string, string> pair in values)
        {
            lines.Add(pair.Key + "=" + pair.Value);
        }
        File.WriteAllLines(filePath(), lines);
    }
}
