// Stand-in for the game: the program that starts it. It loads the mods of <game folder>/Mods as
// the game's mod loader does, raises GameAwake, patches the game's XML files with the mods' ones,
// builds the UI, then reads the player's and the host's actions as commands, one a line, from
// standard input until `quit` or its end. It calls nothing of a mod directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class Program
{
    private const string Usage = "usage: Game <game folder> <user-data folder>";

    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        string gameDir = args[0];
        GameIO.UserDataDir = args[1];
        Directory.CreateDirectory(GameIO.UserDataDir);

        Localization.LoadFile(gameDir + "/Data/Config/Localization.txt");
        ModManager.LoadMods(gameDir + "/Mods");
        foreach (Mod mod in ModManager.GetLoadedMods())
            Localization.LoadFile(mod.Path + "/Config/Localization.txt");
        ModEvents.GameAwake.Invoke();
        XmlPatcher.PatchGameXmls(gameDir + "/Data/Config", ModManager.GetLoadedMods());
        Log.Out("Game ready");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            if (line == "quit")
                break;
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                Log.Error($"Command '{line}' failed: {e.GetType().Name}: {e.Message}");
            }
        }
        return 0;
    }

    /// <summary>
    /// One command: the word, then its arguments.
    /// </summary>
    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "start":
                // start <world> <game name>: the host starts a game
                GamePrefs.Set(EnumGamePrefs.GameWorld, words[1]);
                GamePrefs.Set(EnumGamePrefs.GameName, words.Length > 2 ? words[2] : "Game");
                GameManager.Instance.StartAsServer(false);
                break;
            case "join":
                // join <connection file>: a client joins the host; what it is sent goes into the file
                WorldStaticData.SendXmlsToClient(new ClientInfo(words[1]));
                break;
            case "connect":
                // connect <connection file>: this run is a client that gets what the host sent
                ClientInfo.ProcessReceived(words[1]);
                Coroutines.RunToEnd(WorldStaticData.handleReceivedConfigs());
                break;
            case "xml":
                // xml <file name>: prints a patched game XML file
                Console.WriteLine(XmlPatcher.PatchedFiles[words[1]].XmlDoc.ToString());
                break;
            default:
                Log.Warning($"Unknown command '{words[0]}'");
                break;
        }
    }
}
