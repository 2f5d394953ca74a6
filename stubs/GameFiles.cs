// Stand-in for the game: its file, XML, text and preference helpers (SdFile, SdDirectory, XmlFile,
// XElement and string extensions, DictionaryList, Log, Localization, StringParsers, Utils, GameIO,
// GameUtils, GamePrefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using UnityEngine;

public static class SdFile
{
    public static bool Exists(string _path) => File.Exists(_path);
    public static string ReadAllText(string _path) => File.ReadAllText(_path);
}

public static class SdDirectory
{
    public static bool Exists(string _path) => Directory.Exists(_path);
    public static DirectoryInfo CreateDirectory(string _path) => Directory.CreateDirectory(_path);
}

public class XmlFile
{
    public XDocument XmlDoc;
    private List<XObject> xpathResults;

    public XmlFile(string _directory, string _filename, bool _loadAsync, bool _throwExc)
    {
        XmlDoc = XDocument.Load(_directory + "/" + _filename, LoadOptions.SetLineInfo);
    }

    public XmlFile(Stream _stream)
    {
        XmlDoc = XDocument.Load(_stream, LoadOptions.SetLineInfo);
    }

    /// <summary>
    /// Results of an XPath query as elements and attributes; false when nothing matches.
    /// </summary>
    public bool GetXpathResults(string _xpath, ref List<XObject> _results)
    {
        var found = (IEnumerable<object>)XmlDoc.XPathEvaluate(_xpath);
        xpathResults = found.OfType<XObject>().ToList();
        _results = xpathResults;
        return xpathResults.Count > 0;
    }

    public void ClearXpathResults()
    {
        xpathResults = null;
    }

    public void SerializeToStream(Stream _stream, bool _minified, System.Text.Encoding _encoding)
    {
        XmlDoc.Save(_stream, _minified ? SaveOptions.DisableFormatting : SaveOptions.None);
    }
}

public static class XElementExtensions
{
    /// <summary>
    /// The attribute's value, or "" when it is absent.
    /// </summary>
    public static string GetAttribute(this XElement _element, string _name)
    {
        return _element.Attribute(_name)?.Value ?? "";
    }
}

public static class StringExtensions
{
    public static bool EqualsCaseInsensitive(this string _a, string _b)
    {
        return string.Equals(_a, _b, StringComparison.OrdinalIgnoreCase);
    }

    public static bool ContainsCaseInsensitive(this string _a, string _b)
    {
        return _a.IndexOf(_b, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}

/// <summary>
/// A dictionary that also keeps its values in insertion order.
/// </summary>
public class DictionaryList<TKey, TValue>
{
    public readonly Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
    public readonly List<TValue> list = new List<TValue>();

    public int Count => list.Count;

    public void Add(TKey _key, TValue _value)
    {
        dict.Add(_key, _value);
        list.Add(_value);
    }
}

public static class Log
{
    public static void Out(string _s) => Console.WriteLine("INF " + _s);
    public static void Warning(string _s) => Console.WriteLine("WRN " + _s);
    public static void Error(string _s) => Console.WriteLine("ERR " + _s);
    public static void Exception(Exception _e) => Console.WriteLine("EXC " + _e.Message);
}

/// <summary>
/// Reads the Config/Localization.txt of the game and of each mod: a header line starting with
/// "Key", then key,...,english lines. A key without a text gives the key itself.
/// </summary>
public static class Localization
{
    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public static void LoadFile(string _path)
    {
        if (!File.Exists(_path))
            return;
        string[] lines = File.ReadAllLines(_path);
        int english = Array.IndexOf(lines[0].Split(','), "english");
        foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
        {
            string[] columns = line.Split(',');
            texts[columns[0]] = columns.Length > english ? columns[english] : columns[columns.Length - 1];
        }
    }

    public static string Get(string _key, bool _caseInsensitive = false)
    {
        if (string.IsNullOrEmpty(_key))
            return "";
        return texts.TryGetValue(_key, out string text) ? text : _key;
    }
}

public static class StringParsers
{
    /// <summary>
    /// "r,g,b" or "r,g,b,a", each part clamped to 0-255; fewer than three parts give clear, and a
    /// part that is not a whole number throws.
    /// </summary>
    public static Color32 ParseColor32(string _input)
    {
        string[] parts = (_input ?? "").Split(',');
        if (parts.Length < 3)
            return new Color32(0, 0, 0, 0);
        byte Part(int i) => (byte)Mathf.Clamp(int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture), 0, 255);
        return new Color32(Part(0), Part(1), Part(2), parts.Length > 3 ? Part(3) : (byte)255);
    }
}

public static class Utils
{
    public static readonly CultureInfo StandardCulture = CultureInfo.InvariantCulture;
}

public static class GameIO
{
    public static string UserDataDir = "UserData";

    public static string GetUserGameDataDir() => UserDataDir;

    public static string GetSaveGameDir() => GetSaveGameDir(GamePrefs.GetString(EnumGamePrefs.GameWorld), GamePrefs.GetString(EnumGamePrefs.GameName));

    public static string GetSaveGameDir(string _worldName, string _gameName) => $"{UserDataDir}/Saves/{_worldName}/{_gameName}";

    public static void OpenExplorer(string _path)
    {
        Console.WriteLine("Explorer opened at " + _path);
    }
}

public static class GameUtils
{
    public static char ValidateHexInput(string _text, int _charIndex, char _addedChar)
    {
        return Uri.IsHexDigit(_addedChar) ? _addedChar : '\0';
    }
}

public enum EnumGamePrefs
{
    GameWorld,
    GameName,
}

public static class GamePrefs
{
    private static readonly Dictionary<EnumGamePrefs, string> values = new Dictionary<EnumGamePrefs, string>();

    public static string GetString(EnumGamePrefs _pref) => values.TryGetValue(_pref, out string value) ? value : "";

    public static void Set(EnumGamePrefs _pref, string _value) => values[_pref] = _value;
}
