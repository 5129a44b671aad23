/*
 * Checks how the plugin writes its translations into the game's I2 Localization sources. It adds
 * Polish as a language, fills the terms the file has text for, switches the game to Polish and
 * re-localizes. Passes repeat every four seconds and pick up sources that appear later, and a pass
 * re-localizes only when it changed some text.
 */
using I2.Loc;
using Xunit;

public class TranslateGameTests : Host
{
    [Fact]
    public void AddsPolishTranslatesTermsAndSwitchesTheGame()
    {
        LanguageSourceData source = AddSource("Menu/Play", "Menu/Credits");
        WriteTranslations(Entry("Menu/Play", "Graj"));
        StartPlugin();
        Frame(0);
        Assert.Equal(1, source.GetLanguageIndex("Polish", false, false));
        // Polish is added at index 1, after English, so Graj fills the term's second slot.
        Assert.Equal(new[] { "english Menu/Play", "Graj" }, source.mTerms[0].Languages);
        // Menu/Credits has no entry in the file, so its languages array is left with the English
        // text alone.
        Assert.Single(source.mTerms[1].Languages);
        Assert.Equal("Polish", LocalizationManager.CurrentLanguage);
        Assert.Equal("Graj", LocalizationManager.GetTranslation("Menu/Play"));
        Assert.Equal(1, Localized);
        Assert.Contains("I2 found, sources: 1, updated translations: 1, language: Polish", Log.ToString());
    }

    [Fact]
    public void RetriesEvery4SecondsAndRelocalizesOnlyWhenSomethingChanged()
    {
        WriteTranslations(Entry("Menu/Play", "Graj"));
        StartPlugin();
        Frame(0);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        LanguageSourceData source = AddSource("Menu/Play");
        // At 3.9 seconds the next pass is still due, so the source added late is untouched.
        Frame(3.9f);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Frame(4);
        Assert.Equal("Graj", LocalizationManager.GetTranslation("Menu/Play"));
        Assert.Equal(1, Localized);

        Frame(8);
        // The pass at 8 seconds finds the translation already in place and changes nothing, so it
        // does not re-localize.
        Assert.Equal(1, Localized);
        // The game puts back a text of its own: the next pass writes the translation again and re-localizes.
        source.mTerms[0].Languages[1] = "Play";
        Frame(12);
        Assert.Equal("Graj", LocalizationManager.GetTranslation("Menu/Play"));
        Assert.Equal(2, Localized);
    }
}
