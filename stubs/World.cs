// Stand-in for the game's world start and networking: GameManager.StartAsServer (which loads the
// game's XML files anew), WorldStaticData (the config files a host sends to a joining client),
// ClientInfo, NetPackage, NetPackageManager, NetPackageConfigFile. The network is a file: what a
// ClientInfo sends is appended to it as one line a package, and a client run reads it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

public class GameManager
{
    public static readonly GameManager Instance = new GameManager();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartAsServer(bool _offline)
    {
        Log.Out($"Server started: world '{GamePrefs.GetString(EnumGamePrefs.GameWorld)}', game '{GamePrefs.GetString(EnumGamePrefs.GameName)}', offline {_offline}");
        // The game loads its XML files anew for the game started, so they hold its world's settings.
        XmlPatcher.PatchGameXmls(XmlPatcher.ConfigDir, ModManager.GetLoadedMods());
    }
}

public static class WorldStaticData
{
    /// <summary>
    /// The game's own config files that a host sends to a client, by name.
    /// </summary>
    public static readonly Dictionary<string, byte[]> ConfigFiles = new Dictionary<string, byte[]>();

    private static readonly List<KeyValuePair<string, byte[]>> receivedConfigs = new List<KeyValuePair<string, byte[]>>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SendXmlsToClient(ClientInfo _cInfo)
    {
        foreach (var configFile in ConfigFiles)
            _cInfo.SendPackage(NetPackageManager.GetPackage<NetPackageConfigFile>().Setup(configFile.Key, configFile.Value));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ReceivedConfigFile(string _name, byte[] _data)
    {
        Log.Out($"Received config file '{_name}' from server. Len: {_data.Length}");
        receivedConfigs.Add(new KeyValuePair<string, byte[]>(_name, _data));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IEnumerator handleReceivedConfigs()
    {
        foreach (var config in receivedConfigs)
        {
            Log.Out($"Loaded received config '{config.Key}' ({config.Value.Length} bytes)");
            yield return null;
        }
        receivedConfigs.Clear();
    }
}

public class ClientInfo
{
    public readonly string ConnectionFile;

    public ClientInfo(string _connectionFile)
    {
        ConnectionFile = _connectionFile;
    }

    public void SendPackage(NetPackage _package)
    {
        File.AppendAllText(ConnectionFile, _package.GetType().Name + " " + _package.Write() + "\n");
    }

    /// <summary>
    /// The client's side: each package read from the connection file is processed in order.
    /// </summary>
    public static void ProcessReceived(string _connectionFile)
    {
        if (!File.Exists(_connectionFile))
            return;
        foreach (string line in File.ReadAllLines(_connectionFile))
        {
            string[] parts = line.Split(' ', 2);
            var package = (NetPackage)Activator.CreateInstance(Type.GetType(parts[0]));
            package.Read(parts.Length > 1 ? parts[1] : "");
            package.ProcessPackage();
        }
    }
}

public abstract class NetPackage
{
    public abstract string Write();
    public abstract void Read(string _data);
    public abstract void ProcessPackage();
}

public static class NetPackageManager
{
    public static T GetPackage<T>() where T : NetPackage, new()
    {
        return new T();
    }
}

public class NetPackageConfigFile : NetPackage
{
    private string name;
    private byte[] data;

    public NetPackageConfigFile Setup(string _name, byte[] _data)
    {
        name = _name;
        data = _data;
        return this;
    }

    public override string Write() => name + " " + Convert.ToBase64String(data ?? new byte[0]);

    public override void Read(string _data)
    {
        string[] parts = _data.Split(' ');
        name = parts[0];
        data = Convert.FromBase64String(parts[1]);
    }

    public override void ProcessPackage()
    {
        WorldStaticData.ReceivedConfigFile(name, data);
    }
}

public static class Coroutines
{
    /// <summary>
    /// Runs a coroutine as the engine does: an IEnumerator it yields runs to its end before the
    /// outer one goes on.
    /// </summary>
    public static void RunToEnd(IEnumerator _routine)
    {
        var stack = new Stack<IEnumerator>();
        stack.Push(_routine);
        while (stack.Count > 0)
        {
            IEnumerator top = stack.Peek();
            if (!top.MoveNext())
                stack.Pop();
            else if (top.Current is IEnumerator inner)
                stack.Push(inner);
        }
    }
}
