using System;
using System.IO;
using System.Text;
using CloverPitPolishMod;
using I2.Loc;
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
    // How often the game has been localized.
    protected int Localized;

    protected Host()
    {
        foreach (UnityEngine.Object obj in Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object))) UnityEngine.Object.DestroyImmediate(obj);
        LocalizationManager.Sources.Clear();
        LocalizationManager.CurrentLanguage = "English";
        LocalizationManager.OnLocalizeEvent += CountLocalize;
        Console.SetOut(Log);
    }

    public void Dispose()
    {
        LocalizationManager.OnLocalizeEvent -= CountLocalize;
        Console.SetOut(console);
    }

    private void CountLocalize() { Localized++; }

    // An I2 source in English with these terms, whose dictionary the game has not built yet.
    protected static LanguageSourceData AddSource(params string[] terms)
    {
        LanguageSourceData source = new LanguageSourceData();
        source.mLanguages.Add("English");
        foreach (string term in terms) source.mTerms.Add(new TermData { Term = term, Languages = new[] { "english " + term } });
        LocalizationManager.Sources.Add(source);
        return source;
    }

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
