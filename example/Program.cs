// The host's part: the game's scene, then the loader adds the plugin to its GameObject and the engine runs the frames.
using System;
using System.Linq;
using CloverPitPolishMod;
using I2.Loc;
using TMPro;
using UnityEngine;

// The game's text: one I2 source in English, with a term that the translation file leaves alone.
LanguageSourceData source = new LanguageSourceData();
source.mLanguages.Add("English");
string[][] english = { new[] { "Menu/Play", "Play" }, new[] { "Menu/Options", "Options" }, new[] { "Menu/Quit", "Quit game" },
    new[] { "Game/Spin", "Spin the drum" }, new[] { "Game/Luck", "Luck was on your side" }, new[] { "Game/Debt", "Debt to pay" }, new[] { "Menu/Credits", "Credits" } };
foreach (string[] term in english) source.mTerms.Add(new TermData { Term = term[0], Languages = new[] { term[1] } });
source.UpdateDictionary();
LocalizationManager.Sources.Add(source);
LocalizationManager.CurrentLanguage = "English";

// Its fonts: a dynamic one, a static one with its source font, and a static one without.
TMP_FontAsset dynamicFont = TMP_FontAsset.CreateFontAsset(new Font { name = "Body" });
TMP_FontAsset staticFont = new TMP_FontAsset { name = "Title SDF", sourceFontFile = new Font { name = "Title" } };
TMP_FontAsset bareFont = new TMP_FontAsset { name = "Pixel SDF" };

// Its labels, each named after its term and set again whenever the game is localized; one with no text in the
// current language keeps what it shows.
TMP_Text[] labels =
{
    new TMP_Text { name = "Menu/Play", font = dynamicFont },
    new TMP_Text { name = "Game/Spin", font = dynamicFont, fontStyle = FontStyles.UpperCase },
    new TMP_Text { name = "Game/Luck", font = staticFont },
    new TMP_Text { name = "Game/Debt", font = bareFont },
    new TMP_Text { name = "Menu/Credits", font = staticFont },
};
LocalizationManager.OnLocalizeEvent += () => { foreach (TMP_Text label in labels) label.text = LocalizationManager.GetTranslation(label.name) ?? label.text; };
LocalizationManager.LocalizeAll();

GameObject loader = new GameObject("BepInEx_Manager");
loader.AddComponent<PolishPlugin>();
// About ten seconds of game time at 60 frames a second.
for (int frame = 0; frame <= 600; frame++)
{
    Time.unscaledTime = frame / 60f;
    loader.SendMessage("Update");
}

foreach (TMP_Text label in labels)
{
    bool glyphs = "ĄĆĘŁŃÓŚŹŻąćęłńóśźż".All(c => label.font.HasCharacter(c, true));
    Console.WriteLine(label.name + " [" + label.fontStyle + "] " + label.text + " | font " + label.font.name + (glyphs ? " has" : " lacks") + " the Polish letters");
}
