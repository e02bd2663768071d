// Stands in for Stan's Assets' Android Native: Google Play sign-in, saved games kept in a file in the data folder, rate page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public class GooglePlayResult
{
    internal GooglePlayResult(bool isSucceeded, string message)
    {
        IsSucceeded = isSucceeded;
        Message = message;
    }

    public bool IsSucceeded { get; private set; }
    public string Message { get; private set; }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
    internal GP_SpanshotLoadResult(bool isSucceeded, string message, GP_Snapshot snapshot) : base(isSucceeded, message)
    {
        Snapshot = snapshot;
    }

    public GP_Snapshot Snapshot { get; private set; }
}

public class GP_SnapshotMeta
{
    public string Title { get; internal set; }
    public string Description { get; internal set; }
    public string CoverImageUrl { get; internal set; }
    public long LastModifiedTimestamp { get; internal set; }
}

public class GP_Snapshot
{
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
    public string stringData;
}

// Two versions of one snapshot; the cloud here has one device, so none arises, but the game handles it.
public class GP_SnapshotConflict
{
    internal GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        Snapshot = snapshot;
        ConflictingSnapshot = conflictingSnapshot;
    }

    public GP_Snapshot Snapshot { get; private set; }
    public GP_Snapshot ConflictingSnapshot { get; private set; }

    // Keeps the chosen version as the snapshot of its name.
    public void Resolve(GP_Snapshot snapshot)
    {
        GooglePlaySavedGamesManager.Store(snapshot.meta.Title, snapshot.meta.Description, snapshot.stringData, 0);
    }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;

    static GooglePlayConnection()
    {
        Engine.Resetting += () => ActionPlayerConnected = null;
    }

    // The player signs in on the next frame.
    public void Connect()
    {
        Engine.Later(() => ActionPlayerConnected?.Invoke());
    }
}

public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
    // Raised by no call here (the saved-games screen and a second device don't exist), but the game subscribes.
#pragma warning disable CS0414
    public static event Action ActionNewGameSaveRequest;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_SnapshotConflict> ActionConflict;
#pragma warning restore CS0414

    static GooglePlaySavedGamesManager()
    {
        Engine.Resetting += () =>
        {
            ActionNewGameSaveRequest = null;
            ActionGameSaveLoaded = ActionGameSaveResult = null;
            ActionConflict = null;
        };
    }

    // One snapshot as kept in DataPath/cloud/snapshots.json, keyed by name.
    class Stored
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Data { get; set; }
        public long PlayedTime { get; set; }
        public long LastModified { get; set; }
    }

    static string FilePath
    {
        get { return Path.Combine(Engine.DataPath, "cloud", "snapshots.json"); }
    }

    static Dictionary<string, Stored> ReadAll()
    {
        if (!File.Exists(FilePath)) return new Dictionary<string, Stored>();
        return JsonSerializer.Deserialize<Dictionary<string, Stored>>(File.ReadAllText(FilePath));
    }

    internal static GP_Snapshot Store(string name, string description, string data, long playedTime)
    {
        Dictionary<string, Stored> all = ReadAll();
        var stored = new Stored { Title = name, Description = description, Data = data, PlayedTime = playedTime,
            LastModified = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        all[name] = stored;
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        return ToSnapshot(stored);
    }

    static GP_Snapshot ToSnapshot(Stored stored)
    {
        var snapshot = new GP_Snapshot { stringData = stored.Data };
        snapshot.meta.Title = stored.Title;
        snapshot.meta.Description = stored.Description;
        snapshot.meta.CoverImageUrl = "";
        snapshot.meta.LastModifiedTimestamp = stored.LastModified;
        return snapshot;
    }

    public void LoadSpanshotByName(string name)
    {
        Engine.Later(() =>
        {
            // A snapshot that doesn't exist yet loads empty; nothing is stored until it is saved.
            Stored stored;
            if (!ReadAll().TryGetValue(name, out stored)) stored = new Stored { Title = name, Description = "", Data = "" };
            ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(true, "Snapshot loaded: " + name, ToSnapshot(stored)));
        });
    }

    // The cover picture is not kept.
    public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string spanshotData, long PlayedTime)
    {
        GP_Snapshot snapshot = Store(name, description, spanshotData, PlayedTime);
        Engine.Later(() => ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(true, "Snapshot saved: " + name, snapshot)));
    }
}

public static class AN_PoupsProxy
{
    public static void OpenAppRatePage(string url)
    {
        Application.OpenURL(url);
    }
}
