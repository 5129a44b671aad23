using System;
using System.IO;
using System.Text;
using CloverPitPolishMod;
using UnityEngine;
using Xunit;

// The stand-ins' state and the plugin's translation file are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the host: the loader's GameObject with the plugin on it, frames at set times, the console as the log.
public abstract class Host : IDisposable
{
    protected static readonly string TranslationFile = Path.Combine(Path.GetDirectoryName(typeof(PolishPlugin).Assembly.Location), "tlumaczenia_pl.txt");
    protected readonly StringWriter Log = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private GameObject loader;

    protected Host()
    {
        foreach (UnityEngine.Object obj in Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object))) UnityEngine.Object.DestroyImmediate(obj);
        Console.SetOut(Log);
    }

    public virtual void Dispose() { Console.SetOut(console); }

    protected static string Entry(string key, string text) { return key + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }

    protected static void WriteTranslations(params string[] lines) { File.WriteAllLines(TranslationFile, lines); }

    protected void StartPlugin()
    {
        loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<PolishPlugin>();
    }

    protected void Frame(float time)
    {
        Time.unscaledTime = time;
        loader.SendMessage("Update");
    }
}
