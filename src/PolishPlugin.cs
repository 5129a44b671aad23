/*
 * Adds Polish to the game's I2 Localization data and fixes how Polish letters show in TextMeshPro
 * labels, reaching both libraries only through reflection. Awake loads key/value pairs from a file
 * beside the plugin DLL. Update then runs two timed passes. One writes those values into a Polish
 * column of every I2 term source and switches the current language to Polish. The other uppercases
 * Polish letters in capitalised labels and gives each label font the Polish glyphs, either
 * directly or through a dynamic fallback font built from the font's source file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using UnityEngine;

namespace CloverPitPolishMod
{
    [BepInPlugin("pl.cloverpit.translation", "CloverPit Polish", "0.3.0")]
    public class PolishPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Ordinal keys match I2 term names exactly; values are UTF-8 text decoded from Base64 in
        /// Awake.
        /// </summary>
        private Dictionary<string, string> translations = new Dictionary<string, string>(StringComparer.Ordinal);
        private float nextRun;
        private float nextDisplayRun;
        private bool loggedUppercaseFix;
        private bool loggedSuccess;
        /// <summary>
        /// Instance IDs of fonts already handled, so each font asset is extended at most once, even
        /// if that attempt failed.
        /// </summary>
        private readonly HashSet<int> inspectedFonts = new HashSet<int>();
        /// <summary>
        /// Font instance ID to the fallback asset created for it.
        /// </summary>
        private readonly Dictionary<int, object> fallbackFonts = new Dictionary<int, object>();
        private string filePath;
        private Type managerType;
        private Type tmpTextType;
        private Type tmpFontAssetType;
        private bool fontInfoLogged;
        private float nextFontScan;
        /// <summary>
        /// Pairs by position with LowerPolish: the letter at index i here is the capital of the one
        /// at index i there.
        /// </summary>
        private static readonly string UpperPolish = "ĄĆĘŁŃÓŚŹŻ";
        private static readonly string LowerPolish = "ąćęłńóśźż";

        /// <summary>
        /// Each line is "key&lt;TAB&gt;base64"; a line with no tab, or a tab in the first column,
        /// is skipped, and a repeated key keeps its last value. A Base64 error ends the loop, but
        /// entries read before it stay loaded.
        /// </summary>
        void Awake()
        {
            string root = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            filePath = Path.Combine(root, "tlumaczenia_pl.txt");
            try
            {
                foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
                {
                    int tab = line.IndexOf('\t');
                    if (tab <= 0) continue;
                    string key = line.Substring(0, tab);
                    string value = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(tab + 1)));
                    translations[key] = value;
                }
                Logger.LogInfo("Loaded Polish entries: " + translations.Count);
            }
            catch (Exception ex)
            {
                Logger.LogError("Can't read Polish translations: " + ex);
            }
        }

        /// <summary>
        /// Unscaled time keeps both timers running when the game's time scale is zero. Translation
        /// runs every 4 seconds and the display pass every half second; nothing runs if no entries
        /// loaded.
        /// </summary>
        void Update()
        {
            if (translations.Count == 0) return;
            if (Time.unscaledTime >= nextRun)
            {
                nextRun = Time.unscaledTime + 4.0f;
                // Until the first full success, each failure is logged, since I2 may not be ready
                // yet; after that, failures are silent.
                try { ApplyTranslations(); } catch (Exception ex) { if (!loggedSuccess) Logger.LogWarning("I2 initialization pending: " + ex.Message); }
            }
            if (Time.unscaledTime >= nextDisplayRun)
            {
                nextDisplayRun = Time.unscaledTime + 0.5f;
                try { FixPolishTextAndFonts(); } catch (Exception ex) { Logger.LogWarning("TextMeshPro Polish display scan: " + ex.Message); }
            }
        }

        /// <summary>
        /// Passing a Type reads a static member, anything else an instance member. A property is
        /// tried before a field, and null comes back when neither exists.
        /// </summary>
        private static object GetMember(object obj, string name)
        {
            Type type = obj as Type;
            object instance = type == null ? obj : null;
            if (type == null) type = obj.GetType();
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            PropertyInfo prop = type.GetProperty(name, flags);
            if (prop != null) return prop.GetValue(instance, null);
            FieldInfo field = type.GetField(name, flags);
            return field == null ? null : field.GetValue(instance);
        }

        /// <summary>
        /// Same static/instance rule as GetMember; a read-only property falls through to a field of
        /// that name, and a missing member is silently ignored.
        /// </summary>
        private static void SetMember(object obj, string name, object value)
        {
            Type type = obj as Type;
            object instance = type == null ? obj : null;
            if (type == null) type = obj.GetType();
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            PropertyInfo prop = type.GetProperty(name, flags);
            if (prop != null && prop.CanWrite) { prop.SetValue(instance, value, null); return; }
            FieldInfo field = type.GetField(name, flags);
            if (field != null) field.SetValue(instance, value);
        }

        /// <summary>
        /// Invokes the first method with this name and argument count whose parameter types accept
        /// the arguments; an ArgumentException moves on to the next overload. Null means either no
        /// match or a null or void result.
        /// </summary>
        private static object Call(object obj, string name, params object[] args)
        {
            Type type = obj as Type;
            object instance = type == null ? obj : null;
            if (type == null) type = obj.GetType();
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name != name) continue;
                ParameterInfo[] pars = method.GetParameters();
                if (pars.Length != args.Length) continue;
                try { return method.Invoke(instance, args); }
                catch (ArgumentException) { continue; }
            }
            return null;
        }

        private void ApplyTranslations()
        {
            // The type is searched by name in every loaded assembly and cached once found, so
            // later runs skip the search.
            if (managerType == null)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    managerType = asm.GetType("I2.Loc.LocalizationManager", false);
                    if (managerType != null) break;
                }
            }
            if (managerType == null) return;

            IEnumerable sources = GetMember(managerType, "Sources") as IEnumerable;
            if (sources == null) return;
            int sourceCount = 0, updated = 0;
            foreach (object source in sources)
            {
                if (source == null) continue;
                sourceCount++;
                int lang = -1;
                // A missing Polish language is added to the source, then its index is looked up
                // again; a source still without it is skipped.
                object idx = Call(source, "GetLanguageIndex", "Polish", false, false);
                if (idx is int) lang = (int)idx;
                if (lang < 0)
                {
                    Call(source, "AddLanguage", "Polish", "pl");
                    idx = Call(source, "GetLanguageIndex", "Polish", false, false);
                    if (idx is int) lang = (int)idx;
                }
                if (lang < 0) continue;

                IEnumerable terms = GetMember(source, "mTerms") as IEnumerable;
                if (terms == null) continue;
                // Only terms with a loaded translation are touched, and the Polish slot is written
                // in place in the term's Languages array.
                foreach (object term in terms)
                {
                    if (term == null) continue;
                    string key = GetMember(term, "Term") as string;
                    string polish;
                    if (string.IsNullOrEmpty(key) || !translations.TryGetValue(key, out polish)) continue;
                    string[] values = GetMember(term, "Languages") as string[];
                    if (values == null) continue;
                    // A shorter array is grown and stored back first; for example, with 3
                    // languages and Polish at index 3, a new 4-slot array gets the 3 old values
                    // and the term is pointed at it.
                    if (values.Length <= lang)
                    {
                        string[] expanded = new string[lang + 1];
                        Array.Copy(values, expanded, values.Length);
                        values = expanded;
                        SetMember(term, "Languages", values);
                    }
                    if (values[lang] != polish)
                    {
                        values[lang] = polish;
                        updated++;
                    }
                }
                // The updated count is cumulative over sources, and any update rebuilds the
                // source's lookup data.
                if (updated > 0) Call(source, "UpdateDictionary", true);
            }
            if (sourceCount == 0) return;

            string current = GetMember(managerType, "CurrentLanguage") as string;
            // Switching language, or changing text while already Polish, triggers LocalizeAll so
            // visible text is refreshed.
            if (current != "Polish")
            {
                SetMember(managerType, "CurrentLanguage", "Polish");
                Call(managerType, "LocalizeAll", true);
            }
            else if (updated > 0)
            {
                Call(managerType, "LocalizeAll", true);
            }

            if (!loggedSuccess)
            {
                Logger.LogInfo("I2 found, sources: " + sourceCount + ", updated translations: " + updated + ", language: " + GetMember(managerType, "CurrentLanguage"));
                loggedSuccess = true;
            }
        }

        private void FixPolishTextAndFonts()
        {
            // Both TextMeshPro types are looked up together; the font asset type is needed later
            // by CreateDynamicAssetFromOriginal.
            if (tmpTextType == null)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (tmpTextType == null) tmpTextType = asm.GetType("TMPro.TMP_Text", false);
                    if (tmpFontAssetType == null) tmpFontAssetType = asm.GetType("TMPro.TMP_FontAsset", false);
                }
            }
            if (tmpTextType == null) return;
            // FindObjectsOfTypeAll also returns inactive labels, so text is fixed before it
            // appears.
            UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(tmpTextType);
            int fixedCount = 0;
            foreach (UnityEngine.Object obj in objects)
            {
                if (obj == null) continue;
                try
                {
                    object tmpFont = GetMember(obj, "font");
                    // Fonts are looked at only when the 2-second font timer is due; it is reset
                    // after the loop so every label in this pass can reach its font.
                    if (tmpFont != null && Time.unscaledTime >= nextFontScan) EnsureOriginalFontPolishGlyphs(tmpFont);
                    string value = GetMember(obj, "text") as string;
                    if (string.IsNullOrEmpty(value)) continue;
                    object fontStyle = GetMember(obj, "fontStyle");
                    bool uppercaseMode = false;
                    if (fontStyle != null)
                    {
                        // The style is tested against the 0x30 bits as an integer; if it can't be
                        // converted, its name is checked for UpperCase or SmallCaps instead.
                        try { uppercaseMode = (Convert.ToInt32(fontStyle) & 0x30) != 0; } catch { uppercaseMode = fontStyle.ToString().Contains("UpperCase") || fontStyle.ToString().Contains("SmallCaps"); }
                    }
                    bool hasUppercaseTag = value.IndexOf("<uppercase>", StringComparison.OrdinalIgnoreCase) >= 0 || value.IndexOf("<allcaps>", StringComparison.OrdinalIgnoreCase) >= 0;
                    // A label is changed only when its style, a case tag, or LooksLikeAllCaps says
                    // it is shown in capitals.
                    if (!uppercaseMode && !hasUppercaseTag && !LooksLikeAllCaps(value)) continue;
                    string converted = FixPolishUppercase(value);
                    // Writing back only changed text stops labels from being reset on every pass.
                    if (converted == value) continue;
                    SetMember(obj, "text", converted);
                    fixedCount++;
                    if (!loggedUppercaseFix)
                    {
                        Logger.LogInfo("Polish uppercase sample fixed: " + value + " => " + converted + "; TMP style=" + (fontStyle == null ? "unknown" : fontStyle.ToString()));
                        loggedUppercaseFix = true;
                    }
                }
                catch (Exception) { }
            }
            if (Time.unscaledTime >= nextFontScan) nextFontScan = Time.unscaledTime + 2.0f;
            if (fixedCount > 0) Logger.LogInfo("Fixed Polish uppercase display on " + fixedCount + " TMP labels");
        }

        /// <summary>
        /// Tags are removed first, and only ASCII letters are counted. "ZAMKNIJ" gives 7 upper and
        /// 0 lower, so true; "ABCDEFg" gives 6 and 1, and 6 &gt;= 1*6, so true; "Start" has only 1
        /// capital, so false.
        /// </summary>
        private static bool LooksLikeAllCaps(string value)
        {
            string stripped = Regex.Replace(value, "<[^>]*>", "");
            int upper = 0, lower = 0;
            foreach (char c in stripped) { if (c >= 'A' && c <= 'Z') upper++; if (c >= 'a' && c <= 'z') lower++; }
            return upper >= 2 && upper >= lower * 6;
        }

        private static string FixPolishUppercase(string value)
        {
            // Tags are matched as whole units and returned unchanged, so letters inside markup are
            // kept. Outside tags each lowercase Polish letter becomes its capital by index, so
            // "ŻÓłW" becomes "ŻÓŁW".
            return Regex.Replace(value, "(<[^>]*>)|([ąćęłńóśźż])", delegate(Match m) {
                if (m.Groups[1].Success) return m.Value;
                int idx = LowerPolish.IndexOf(m.Value[0]);
                return idx < 0 ? m.Value : UpperPolish[idx].ToString();
            });
        }

        private void EnsureOriginalFontPolishGlyphs(object font)
        {
            UnityEngine.Object fontObject = font as UnityEngine.Object;
            if (fontObject == null) return;
            int id = fontObject.GetInstanceID();
            // The ID is recorded before the attempt, so a font whose extension throws is not tried
            // again.
            if (!inspectedFonts.Add(id)) return;
            try
            {
                object mode = GetMember(font, "atlasPopulationMode");
                // A dynamic atlas can take new characters directly, so no fallback font is built.
                if (mode != null && mode.ToString() == "Dynamic") { TryAddCharacters(font); return; }
                object originalFile = GetMember(font, "sourceFontFile");
                if (!(originalFile is Font))
                {
                    if (!fontInfoLogged) { Logger.LogWarning("Font is static and has no sourceFontFile; cannot add missing glyphs while preserving original typeface."); fontInfoLogged = true; }
                    return;
                }
                // A static atlas can't gain glyphs, so a dynamic asset made from the same source
                // font file gets them and is appended to the font's fallback table, keeping the
                // original typeface. Without a fallback list the asset is not attached.
                object dynamicAsset = CreateDynamicAssetFromOriginal((Font)originalFile);
                if (dynamicAsset == null) return;
                TryAddCharacters(dynamicAsset);
                IList list = GetMember(font, "fallbackFontAssetTable") as IList;
                if (list != null)
                {
                    list.Add(dynamicAsset);
                    fallbackFonts[id] = dynamicAsset;
                    Logger.LogInfo("Added Polish glyph fallback derived from original font: " + fontObject.name);
                }
            }
            catch (Exception ex) { Logger.LogWarning("Original font extension skipped: " + ex.Message); }
        }

        /// <summary>
        /// Uses the first public static CreateFontAsset overload that takes a Font first and has
        /// only optional parameters after it; Type.Missing makes Invoke use their default values.
        /// Null when no overload fits or every call throws.
        /// </summary>
        private object CreateDynamicAssetFromOriginal(Font original)
        {
            if (tmpFontAssetType == null) return null;
            foreach (MethodInfo method in tmpFontAssetType.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name != "CreateFontAsset") continue;
                ParameterInfo[] pars = method.GetParameters();
                if (pars.Length == 0 || pars[0].ParameterType != typeof(Font)) continue;
                bool canFill = true;
                for (int i = 1; i < pars.Length; i++) if (!pars[i].IsOptional) canFill = false;
                if (!canFill) continue;
                object[] values = new object[pars.Length]; values[0]=original;
                for (int i = 1; i < pars.Length; i++) values[i] = Type.Missing;
                try { return method.Invoke(null, values); } catch { continue; }
            }
            return null;
        }

        /// <summary>
        /// Tries the single-string overload or the string-plus-out overload, whichever is found
        /// first; the out slot is passed as null and the result is not checked.
        /// </summary>
        private void TryAddCharacters(object font)
        {
            foreach (MethodInfo method in font.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != "TryAddCharacters") continue;
                ParameterInfo[] pars = method.GetParameters();
                if (pars.Length == 1 && pars[0].ParameterType == typeof(string)) { method.Invoke(font, new object[] { "ĄĆĘŁŃÓŚŹŻąćęłńóśźż" }); break; }
                if (pars.Length == 2 && pars[0].ParameterType == typeof(string) && pars[1].IsOut) { method.Invoke(font, new object[] { "ĄĆĘŁŃÓŚŹŻąćęłńóśźż", null }); break; }
            }
        }
    }
}
