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
    private const int FramesPerCommand = 3;
    private static XUi xui;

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
        if (XmlPatcher.PatchedFiles.TryGetValue("XUi/windows.xml", out XmlFile layout))
            xui = XUiLoader.Load(layout);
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
                // join <connection file>: a client joins the host; what it is sent goes into the file,
                // which each join starts afresh
                File.WriteAllText(words[1], "");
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
            case "open":
                // open <window group>: e.g. mainMenu, inGameMenu
                xui.playerUI.windowManager.Open(words[1], true);
                break;
            case "press":
                // press <id>[#n]: the player clicks the n-th shown control of that id (from 0)
                XUiController pressed = Find(words[1]);
                pressed.Pressed(-1);
                UIEventListener.Get(pressed.ViewComponent.UiTransform.gameObject).onClick?.Invoke(pressed.ViewComponent.UiTransform.gameObject);
                break;
            case "hover":
                // hover <id>[#n]: the pointer moves over the control
                Find(words[1]).Hovered(true);
                break;
            case "set":
                // set <id>[#n] <value>: picks a value of a combo box (selector or slider)
                SetComboBox(Find(words[1]), string.Join(" ", words.Skip(2)));
                break;
            case "type":
                // type <id>[#n] <text>: replaces the text of a text input, e.g. the mods search
                ((XUiC_TextInput)Find(words[1])).TypeByPlayer(string.Join(" ", words.Skip(2)));
                break;
            case "pick":
                // pick <id>[#n] <r,g,b>: picks a colour in a colour picker
                ((XUiC_ColorPicker)Find(words[1])).PickByPlayer(StringParsers.ParseColor32(words[2]));
                break;
            case "key":
                // key <name>: the key pressed while the new-binding dialog waits
                ((XUiC_OptionsControlsNewBinding)xui.WindowGroups[XUiC_OptionsControlsNewBinding.ID].Controller).KeyPressed(words[1]);
                break;
            case "cancel":
                // cancel: the player presses Escape
                xui.playerUI.playerInput.PermanentActions.Cancel.WasReleased = true;
                break;
            case "show":
                // show: prints the open windows as text
                Console.Write(XUiRenderer.Dump(xui));
                break;
            default:
                Log.Warning($"Unknown command '{words[0]}'");
                break;
        }
        for (int i = 0; xui != null && i < FramesPerCommand; i++)
            xui.UpdateFrame(0.1f);
    }

    /// <summary>
    /// The n-th shown controller with that id, in the window group opened last that has one.
    /// </summary>
    private static XUiController Find(string idWithIndex)
    {
        string[] parts = idWithIndex.Split('#');
        int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        foreach (XUiWindowGroup group in Enumerable.Reverse(xui.playerUI.windowManager.OpenGroups))
        {
            var found = Shown(group.Controller).Where(c => c.ViewComponent.ID == parts[0]).ToList();
            if (found.Count > index)
                return found[index];
        }
        throw new ArgumentException($"no shown control '{idWithIndex}'");
    }

    private static IEnumerable<XUiController> Shown(XUiController controller)
    {
        if (!controller.ViewComponent.IsVisible)
            yield break;
        yield return controller;
        foreach (XUiController child in controller.Children)
        {
            foreach (XUiController shown in Shown(child))
                yield return shown;
        }
    }

    private static void SetComboBox(XUiController control, string text)
    {
        switch (control)
        {
            case XUiC_ComboBoxList<string> list when list.TryParse(text, out string value):
                list.ChangeValueByPlayer(value);
                break;
            case XUiC_ComboBoxInt slider when slider.TryParse(text, out long value):
                slider.ChangeValueByPlayer(value);
                break;
            case XUiC_ComboBoxFloat slider when slider.TryParse(text, out double value):
                slider.ChangeValueByPlayer(value);
                break;
            default:
                Log.Warning($"'{text}' is not a value of {control.ViewComponent.ID}");
                break;
        }
    }
}
