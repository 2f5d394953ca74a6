// Stand-in for the game: its mod loader (IModApi, Mod, ModManager, ModEvents, ReflectionHelpers).
// It loads each folder under Mods/ from its ModInfo.xml and DLLs, and raises GameAwake.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

public class Mod
{
    public string Name;
    public string DisplayName;
    public string Description;
    public string Author;
    public string VersionString;
    public string Website;
    public string Path;
    public readonly List<Assembly> AllAssemblies = new List<Assembly>();

    /// <summary>
    /// Reads ModInfo.xml: root children with value attributes. Returns null without one.
    /// </summary>
    public static Mod LoadFromFolder(string folder)
    {
        string infoPath = folder + "/ModInfo.xml";
        if (!File.Exists(infoPath))
        {
            Log.Warning($"Mod folder {folder} has no ModInfo.xml, skipped");
            return null;
        }
        XElement root = XDocument.Load(infoPath).Root;
        string Value(string name) => root.Element(name)?.Attribute("value")?.Value ?? "";
        var mod = new Mod
        {
            Name = Value("Name"),
            DisplayName = Value("DisplayName"),
            Description = Value("Description"),
            Author = Value("Author"),
            VersionString = Value("Version"),
            Website = Value("Website"),
            Path = folder.Replace('\\', '/'),
        };
        if (string.IsNullOrEmpty(mod.DisplayName))
            mod.DisplayName = mod.Name;
        return mod;
    }
}

public static class ModManager
{
    private static readonly List<Mod> loadedMods = new List<Mod>();

    public static List<Mod> GetLoadedMods()
    {
        return loadedMods;
    }

    /// <summary>
    /// Loads every folder of modsDir in name order: its DLLs, then an instance of each IModApi
    /// type, whose InitMod is called.
    /// </summary>
    public static void LoadMods(string modsDir)
    {
        AppDomain.CurrentDomain.AssemblyResolve += ResolveLoadedAssembly;
        if (!Directory.Exists(modsDir))
            return;
        // Every mod's DLLs are loaded before any mod code starts, so a mod may use another's.
        foreach (string folder in Directory.GetDirectories(modsDir).OrderBy(f => f, StringComparer.Ordinal))
        {
            Mod mod = Mod.LoadFromFolder(folder);
            if (mod == null)
                continue;
            Log.Out($"[MODS] Loading mod {mod.Name} from {folder}");
            foreach (string dll in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = AssemblyName.GetAssemblyName(dll).Name;
                mod.AllAssemblies.Add(AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.LoadFrom(dll));
            }
            loadedMods.Add(mod);
        }
        foreach (Mod mod in loadedMods)
        {
            foreach (Assembly assembly in mod.AllAssemblies)
            {
                foreach (Type type in assembly.GetTypes().Where(t => typeof(IModApi).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    Log.Out($"[MODS] Initializing mod code {type.FullName}");
                    ((IModApi)Activator.CreateInstance(type)).InitMod(mod);
                }
            }
        }
    }

    /// <summary>
    /// An assembly that one mod references and another holds resolves to the one loaded.
    /// </summary>
    private static Assembly ResolveLoadedAssembly(object sender, ResolveEventArgs args)
    {
        string name = new AssemblyName(args.Name).Name;
        return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
    }
}

public static class ModEvents
{
    public struct SGameAwakeData
    {
    }

    public delegate void GameAwakeHandler(ref SGameAwakeData _data);

    public class ModEvent
    {
        private readonly List<GameAwakeHandler> handlers = new List<GameAwakeHandler>();

        public void RegisterHandler(GameAwakeHandler _handler)
        {
            handlers.Add(_handler);
        }

        public void Invoke()
        {
            var data = new SGameAwakeData();
            foreach (var handler in handlers)
                handler(ref data);
        }
    }

    public static readonly ModEvent GameAwake = new ModEvent();
}

public static class ReflectionHelpers
{
    public static string GetAssemblyNameWithLocation(Assembly _assembly)
    {
        return $"{_assembly.GetName().Name} ({_assembly.Location})";
    }
}
