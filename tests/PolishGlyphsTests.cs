/*
 * Checks which fonts get Polish glyphs. A dynamic font takes the letters itself, and a static font
 * with a source font file gets them through one fallback asset derived from that file. Fonts with
 * neither get nothing, and a single warning is logged for all of them.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

public class PolishGlyphsTests : Host
{
    private const string PolishLetters = "ĄĆĘŁŃÓŚŹŻąćęłńóśźż";

    [Fact]
    public void GivesEachKindOfFontThePolishLettersItCanTake()
    {
        TMP_FontAsset dynamicFont = TMP_FontAsset.CreateFontAsset(new Font());
        TMP_FontAsset staticFont = new TMP_FontAsset { name = "Title SDF", sourceFontFile = new Font() };
        TMP_FontAsset[] bareFonts = { new TMP_FontAsset(), new TMP_FontAsset() };
        // Each font gets a label of its own; the test keeps none of these labels.
        foreach (TMP_FontAsset font in new[] { dynamicFont, staticFont, bareFonts[0], bareFonts[1] }) new TMP_Text { text = "Graj", font = font };
        WriteTranslations(Entry("Menu/Play", "Graj"));
        StartPlugin();
        Frame(0);
        // After this later frame, the static font still has a single fallback and the bare fonts
        // still have one warning.
        Frame(2);
        foreach (char letter in PolishLetters)
        {
            Assert.True(dynamicFont.HasCharacter(letter));
            Assert.False(staticFont.HasCharacter(letter));
            // Passing true also searches fallback fonts, where the static font's Polish letters
            // are.
            Assert.True(staticFont.HasCharacter(letter, true));
            Assert.False(bareFonts[0].HasCharacter(letter, true) || bareFonts[1].HasCharacter(letter, true));
        }
        Assert.Single(staticFont.fallbackFontAssetTable);
        Assert.Contains("Added Polish glyph fallback derived from original font: Title SDF", Log.ToString());
        // There are two bare fonts but one warning, so it is logged once, not per font.
        Assert.Single(Regex.Matches(Log.ToString(), "Font is static and has no sourceFontFile"));
    }
}
