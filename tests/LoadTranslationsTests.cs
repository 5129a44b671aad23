/*
 * Checks how the plugin reads its translation file. Lines without a tab or with an empty key are
 * skipped, a repeated key keeps its last text, and an entry whose text is not Base64 stops the
 * load with an error while the entries read before it stay in effect. With the file gone, one
 * error is logged, the game stays in English, labels are untouched and no Polish glyphs reach the
 * font.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using I2.Loc;
using TMPro;
using Xunit;

public class LoadTranslationsTests : Host
{
    [Fact]
    public void SkipsLinesWithoutKeyOverwritesRepeatsAndStopsAtOneThatIsNotBase64()
    {
        // Five lines give two distinct keys: "no tab" and the empty key are skipped and the second
        // Menu/Play replaces the first, so the count is 2.
        string[] lines = { Entry("Menu/Play", "Graj"), "no tab", Entry("", "pusty"), Entry("Menu/Quit", "Wyjdź"), Entry("Menu/Play", "Zagraj") };
        WriteTranslations(lines);
        StartPlugin();
        Assert.Contains("Loaded Polish entries: 2", Log.ToString());

        // Empties the captured log so the asserts below see only the second start's output.
        Log.GetStringBuilder().Clear();
        WriteTranslations(lines.Concat(new[] { "Menu/Bad\tnie*base64", Entry("Menu/After", "Po") }).ToArray());
        StartPlugin();
        Assert.Contains("Can't read Polish translations", Log.ToString());
        Assert.DoesNotContain("Loaded Polish entries", Log.ToString());
        // What came before the bad entry is kept, the repeated key's last text among it.
        AddSource("Menu/Play", "Menu/After");
        Frame(0);
        Assert.Equal("Zagraj", LocalizationManager.GetTranslation("Menu/Play"));
        // Menu/After follows the bad line, so it is never read.
        Assert.Null(LocalizationManager.GetTranslation("Menu/After"));
    }

    [Fact]
    public void MissingFileIsLoggedAndNothingElseRuns()
    {
        AddSource("Menu/Play");
        TMP_FontAsset font = TMP_FontAsset.CreateFontAsset(new UnityEngine.Font());
        TMP_Text label = new TMP_Text { text = "zażółć", fontStyle = FontStyles.UpperCase, font = font };
        File.Delete(TranslationFile);
        StartPlugin();
        // Frames through ten seconds cover several timed passes, so the asserts below show that
        // none of them ran.
        for (int second = 0; second <= 10; second++) Frame(second);
        Assert.StartsWith("[Error: CloverPit Polish] Can't read Polish translations", Log.ToString());
        // The error's stack trace spans lines; no other line of the log is an entry of its own.
        Assert.Single(Regex.Matches(Log.ToString(), @"^\[", RegexOptions.Multiline));
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Equal("zażółć", label.text);
        Assert.False(font.HasCharacter('ż'));
    }
}
