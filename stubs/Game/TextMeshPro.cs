// Stand-in for the game's TextMeshPro: text labels and the font assets whose atlases hold the glyphs they show.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles { Normal = 0, UpperCase = 0x10, SmallCaps = 0x20 }

    public enum AtlasPopulationMode { Static, Dynamic }

    public class TMP_Text : Object
    {
        public string text { get; set; }
        public TMP_FontAsset font { get; set; }
        public FontStyles fontStyle { get; set; }
    }

    public class TMP_FontAsset : Object
    {
        private readonly HashSet<char> characters = new HashSet<char>();

        public AtlasPopulationMode atlasPopulationMode { get; set; }
        public Font sourceFontFile { get; set; }
        public List<TMP_FontAsset> fallbackFontAssetTable { get; set; } = new List<TMP_FontAsset>();

        // A dynamic asset over the font, which draws glyphs from it as they are asked for.
        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            return new TMP_FontAsset { name = font.name, sourceFontFile = font, atlasPopulationMode = AtlasPopulationMode.Dynamic };
        }

        // Only a dynamic atlas with a source font can take new glyphs.
        public bool TryAddCharacters(string characters)
        {
            if (atlasPopulationMode != AtlasPopulationMode.Dynamic || sourceFontFile == null) return false;
            this.characters.UnionWith(characters);
            return true;
        }

        public bool HasCharacter(char character, bool searchFallbacks = false)
        {
            return characters.Contains(character) || searchFallbacks && fallbackFontAssetTable.Exists(fallback => fallback.HasCharacter(character, true));
        }
    }
}
