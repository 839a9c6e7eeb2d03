/*
 * The game's texts in every language it ships. They come from Localization.csv, built into the
 * game's assembly: a header row "KEY,<language>,<language>..." and one row per key, fields quoted
 * when they hold commas or quotes, and \n standing for a line break. The chosen language is kept
 * in PlayerPrefs; until one is chosen the first column is used. The file is read on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Localization
{
    private const string DataFile = "Localization.csv";
    private const string LanguagePref = "Language";

    private static Dictionary<string, string[]> s_Texts;
    private static string[] s_Languages;
    private static int s_Current;

    public static string[] knownLanguages
    {
        get
        {
            Load();
            return s_Languages;
        }
    }

    /// <summary>
    /// The text of key in the chosen language, else in the first language. An unknown key comes
    /// back as it is, so texts that are not keys (e.g. server messages) still show.
    /// </summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        Load();
        string[] texts;
        if (s_Texts.TryGetValue(key, out texts))
        {
            if (!string.IsNullOrEmpty(texts[s_Current]))
            {
                return texts[s_Current];
            }
            if (!string.IsNullOrEmpty(texts[0]))
            {
                return texts[0];
            }
        }
        return key;
    }

    public static bool Exists(string key)
    {
        Load();
        return !string.IsNullOrEmpty(key) && s_Texts.ContainsKey(key);
    }

    /// <summary>
    /// Switches to one of knownLanguages and remembers the choice; an unknown name changes
    /// nothing.
    /// </summary>
    public static void SelectLanguage(string language)
    {
        Load();
        int index = Array.IndexOf(s_Languages, language);
        if (index < 0)
        {
            Debug.LogWarning("Localization :: unknown language " + language);
            return;
        }

        s_Current = index;
        PlayerPrefs.SetString(LanguagePref, language);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the texts once; later calls do nothing.
    /// </summary>
    public static void Load()
    {
        if (s_Texts != null)
        {
            return;
        }

        s_Texts = new Dictionary<string, string[]>();
        s_Languages = new string[0];
        s_Current = 0;

        var assembly = typeof(Localization).Assembly;
        var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(DataFile, StringComparison.Ordinal));
        if (resource == null)
        {
            Debug.LogError("Localization :: " + DataFile + " is missing from the game");
            return;
        }

        List<List<string>> rows;
        using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource), Encoding.UTF8))
        {
            rows = ParseCsv(reader.ReadToEnd());
        }
        if (rows.Count == 0)
        {
            return;
        }

        s_Languages = rows[0].Skip(1).ToArray();
        for (int i = 1; i < rows.Count; i++)
        {
            var row = rows[i];
            if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
            {
                continue;
            }
            var texts = new string[s_Languages.Length];
            for (int j = 0; j < texts.Length; j++)
            {
                texts[j] = j + 1 < row.Count ? row[j + 1].Replace("\\n", "\n") : string.Empty;
            }
            s_Texts[row[0]] = texts;
        }

        int saved = Array.IndexOf(s_Languages, PlayerPrefs.GetString(LanguagePref, string.Empty));
        s_Current = saved >= 0 ? saved : 0;
    }

    private static List<List<string>> ParseCsv(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
            }
            else if (c == '\n')
            {
                row.Add(field.ToString());
                field.Clear();
                rows.Add(row);
                row = new List<string>();
            }
            else if (c != '\r')
            {
                field.Append(c);
            }
        }

        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
