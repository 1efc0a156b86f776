using System;
using System.IO;
using UnityEngine;
using Xunit;

// the engine's state is static, so tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene through the example's own code, in a data folder of its own.
public abstract class SceneTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("game-test").FullName;

    protected SceneTest()
    {
        Engine.Reset();
        Application.persistentDataPath = data;
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(data, true);
    }

    protected static void Run(params string[] lines) => Host.Run(lines);

    protected static Transform Find(string path) => GameObject.Find(path).transform;

    protected static void Level(string blueprint) => PlayerPrefs.SetString("level", blueprint);

    protected string Log => File.ReadAllText(Path.Combine(data, "log.json"));
}
