using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class LoadTranslationsTests : Host
{
    [Fact]
    public void CountsGoodEntriesAndStopsAtOneThatIsNotBase64()
    {
        WriteTranslations(Entry("Menu/Play", "Graj"), "no tab", Entry("", "pusty"), Entry("Menu/Quit", "Wyjdź"), Entry("Menu/Play", "Zagraj"));
        StartPlugin();
        Assert.Contains("Loaded Polish entries: 2", Log.ToString());

        Log.GetStringBuilder().Clear();
        WriteTranslations(Entry("Menu/Play", "Graj"), "Menu/Bad\tnie*base64", Entry("Menu/After", "Po"));
        StartPlugin();
        Assert.Contains("Can't read Polish translations", Log.ToString());
        Assert.DoesNotContain("Loaded Polish entries", Log.ToString());
    }

    [Fact]
    public void MissingFileIsLoggedAndNothingElseRuns()
    {
        File.Delete(TranslationFile);
        StartPlugin();
        for (int second = 0; second <= 10; second++) Frame(second);
        // The error's stack trace spans lines; no other line of the log is an entry of its own.
        Assert.Single(Regex.Matches(Log.ToString(), @"^\[", RegexOptions.Multiline));
        Assert.StartsWith("[Error: CloverPit Polish] Can't read Polish translations", Log.ToString());
    }
}
