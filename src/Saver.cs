using System.Collections.Generic;
using System.IO;
using utils;

/// <summary>
/// Keeps what every IWantSave holds in one JSON file, under each one's WanterName.
/// </summary>
public class Saver
{
    // The start or a test may point this elsewhere.
    public static string FilePath = "save.json";

    private readonly List<IWantSave> _wanters = new List<IWantSave>();

    public static Saver Instance { get; private set; }

    public Saver()
    {
        Instance = this;
    }

    public void AddWanter(IWantSave wanter)
    {
        _wanters.Add(wanter);
    }

    // A missing file or section loads as empty, so each wanter takes its defaults.
    public void Load()
    {
        var root = File.Exists(FilePath) ? JSON.Parse(File.ReadAllText(FilePath)) : null;
        foreach (var wanter in _wanters)
            wanter.Load((root == null ? null : root[wanter.WanterName]) ?? new JSONClass());
    }

    public static void DoSave()
    {
        var root = new JSONClass();
        foreach (var wanter in Instance._wanters)
        {
            var data = new JSONClass();
            wanter.Save(data);
            root.Add(wanter.WanterName, data);
        }
        File.WriteAllText(FilePath, root.ToString());
    }
}
