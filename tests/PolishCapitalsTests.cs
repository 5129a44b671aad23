/*
 * Checks the fix for Polish letters on labels shown in capitals. On such a label, each lowercase
 * Polish letter becomes its capital, while other letters and tags, with their attribute values,
 * stay as they are.
 */
using TMPro;
using Xunit;

public class PolishCapitalsTests : Host
{
    [Fact]
    public void CapitalizesPolishLettersOnAnUpperCaseLabel()
    {
        TMP_Text label = new TMP_Text { text = "Zakręć bębnem", fontStyle = FontStyles.UpperCase };
        WriteTranslations(Entry("Menu/Play", "Graj"));
        StartPlugin();
        Frame(0);
        // Only ę and ć change; the UpperCase style already draws the other letters as capitals, so
        // they stay lowercase in the text.
        Assert.Equal("ZakrĘĆ bĘbnem", label.text);
        Assert.Contains("Polish uppercase sample fixed: Zakręć bębnem => ZakrĘĆ bĘbnem", Log.ToString());
        Assert.Contains("Fixed Polish uppercase display on 1 TMP labels", Log.ToString());
    }

    /// <summary>
    /// The third case has no caps style or tag, but its other letters are already capitals, so it
    /// changes too; the fourth, in mixed case, does not.
    /// </summary>
    [Theory]
    [InlineData(FontStyles.SmallCaps, "ąćęłńóśźż", "ĄĆĘŁŃÓŚŹŻ")]
    [InlineData(FontStyles.Normal, "<allcaps><link=\"źródło\">Żółw</link>", "<allcaps><link=\"źródło\">ŻÓŁw</link>")]
    [InlineData(FontStyles.Normal, "<color=red>ZAKRęć BęBNEM</color>", "<color=red>ZAKRĘĆ BĘBNEM</color>")]
    [InlineData(FontStyles.Normal, "Zakręć Bębnem", "Zakręć Bębnem")]
    public void OnlyLabelsShownInCapitalsChangeAndTagsStayAsTheyAre(FontStyles style, string text, string shown)
    {
        TMP_Text label = new TMP_Text { text = text, fontStyle = style };
        WriteTranslations(Entry("Menu/Play", "Graj"));
        StartPlugin();
        Frame(0);
        Assert.Equal(shown, label.text);
    }
}
