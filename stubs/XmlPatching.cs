// Stand-in for the game's XML patcher: XmlPatcher (conditional blocks, then the patch commands
// set, setattribute, append, remove), XmlPatchConditionEvaluator (conditions evaluated with NCalc)
// and MicroStopwatch. Each game file of Data/Config is patched by every mod's Config file of the
// same name, in load order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using NCalc;

public class MicroStopwatch : System.Diagnostics.Stopwatch
{
    public MicroStopwatch(bool _start)
    {
        if (_start)
            Start();
    }
}

public static class XmlPatchConditionEvaluator
{
    public static bool Evaluate(string _condition)
    {
        var expression = new Expression(_condition, EvaluateOptions.IgnoreCase);
        expression.EvaluateFunction += (name, args) => NCalcEvaluateFunction(name, args, true);
        return Convert.ToBoolean(expression.Evaluate());
    }

    /// <summary>
    /// The game's own condition functions are not part of this stand-in; a function nothing
    /// answers makes NCalc throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void NCalcEvaluateFunction(string _name, FunctionArgs _args, bool _ignoreCase)
    {
    }
}

public static class XmlPatcher
{
    public enum EEvaluator
    {
        NCalc,
    }

    /// <summary>
    /// The patched game files of this run, by file name.
    /// </summary>
    public static readonly Dictionary<string, XmlFile> PatchedFiles = new Dictionary<string, XmlFile>();

    /// <summary>
    /// Replaces each conditional block of the patch file by the children of the first branch
    /// whose condition holds (or of its else). A condition that fails to evaluate stops the
    /// patch through the error callback.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IEnumerator ApplyConditionalXmlBlocks(string _xmlName, XmlFile _xmlFile, MicroStopwatch _timer, EEvaluator _evaluator, Action _errorCallback)
    {
        foreach (XElement conditional in _xmlFile.XmlDoc.Descendants("conditional").Reverse().ToList())
        {
            XElement chosen = null;
            foreach (XElement branch in conditional.Elements())
            {
                try
                {
                    if (branch.Name == "else" || (branch.Name == "if" && XmlPatchConditionEvaluator.Evaluate(branch.GetAttribute("cond"))))
                    {
                        chosen = branch;
                        break;
                    }
                }
                catch (Exception e)
                {
                    Log.Warning($"XML.{_xmlName} (line {((IXmlLineInfo)branch).LineNumber}): condition '{branch.GetAttribute("cond")}' failed: {e.Message}");
                    _errorCallback?.Invoke();
                    yield break;
                }
            }
            conditional.ReplaceWith(chosen?.Nodes().ToArray() ?? new object[0]);
            yield return null;
        }
    }

    /// <summary>
    /// The game's config folder that PatchGameXmls patched last.
    /// </summary>
    public static string ConfigDir;

    /// <summary>
    /// Patches each file of the game's config folder with the mods' files of the same name.
    /// </summary>
    public static void PatchGameXmls(string _configDir, List<Mod> _mods)
    {
        ConfigDir = _configDir;
        if (!Directory.Exists(_configDir))
            return;
        foreach (string gamePath in Directory.GetFiles(_configDir, "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            string fileName = Path.GetRelativePath(_configDir, gamePath).Replace('\\', '/');
            var gameFile = new XmlFile(Path.GetDirectoryName(gamePath), Path.GetFileName(gamePath), false, false);
            foreach (Mod mod in _mods)
            {
                if (File.Exists(mod.Path + "/Config/" + fileName))
                    PatchFile(gameFile, mod, fileName);
            }
            PatchedFiles[fileName] = gameFile;
            if (!fileName.Contains('/'))
                WorldStaticData.ConfigFiles[Path.GetFileNameWithoutExtension(fileName)] = System.Text.Encoding.UTF8.GetBytes(gameFile.XmlDoc.ToString());
        }
    }

    private static void PatchFile(XmlFile _gameFile, Mod _mod, string _fileName)
    {
        var patchFile = new XmlFile(Path.GetDirectoryName(_mod.Path + "/Config/" + _fileName), Path.GetFileName(_fileName), false, false);
        bool failed = false;
        try
        {
            Coroutines.RunToEnd(ApplyConditionalXmlBlocks(_fileName, patchFile, new MicroStopwatch(true), EEvaluator.NCalc, () => failed = true));
        }
        catch (Exception e)
        {
            Log.Error($"XML loader: Patching '{_fileName}' from mod '{_mod.Name}' failed: {e.Message}");
            return;
        }
        if (failed)
        {
            Log.Error($"XML loader: Patching '{_fileName}' from mod '{_mod.Name}' failed in a conditional block");
            return;
        }
        foreach (XElement command in patchFile.XmlDoc.Root.Elements())
            ApplyCommand(_gameFile, command);
        Log.Out($"XML loader: Patched '{_fileName}' from mod '{_mod.Name}'");
    }

    private static void ApplyCommand(XmlFile _gameFile, XElement _command)
    {
        string xpath = _command.GetAttribute("xpath");
        var targets = ((IEnumerable<object>)_gameFile.XmlDoc.XPathEvaluate(xpath)).ToList();
        if (targets.Count == 0)
            Log.Warning($"XML patch: {_command.Name} '{xpath}' matched nothing");
        foreach (object target in targets)
        {
            switch (_command.Name.LocalName)
            {
                case "set":
                    if (target is XAttribute attribute)
                        attribute.Value = _command.Value;
                    else if (target is XElement element)
                        element.Value = _command.Value;
                    break;
                case "setattribute":
                    ((XElement)target).SetAttributeValue(_command.GetAttribute("name"), _command.Value);
                    break;
                case "append":
                    ((XElement)target).Add(_command.Elements().Select(e => new XElement(e)));
                    break;
                case "remove":
                    (target as XNode)?.Remove();
                    (target as XAttribute)?.Remove();
                    break;
                default:
                    Log.Warning($"XML patch: unknown command {_command.Name}");
                    break;
            }
        }
    }
}
