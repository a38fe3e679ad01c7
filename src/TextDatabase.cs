/*
 * Holds localized strings, one column per entry in Languages, and switches the active language.
 * ApplyLanguageChange resolves a language to a column, sets the thread culture and re-localizes
 * every UITextLocalizer; Localize then reads that column with fallbacks. After import,
 * DoPostProcess writes the characters used to font text files. An inspector button runs
 * VerifyTranslations, which compares each item's columns and logs through the shared currentId and
 * currentLanguageIndex fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

public class TextDatabase : BaseDatabase<TextDatabase, TextData>
{
    /// <summary>
    /// Lazily loads or creates the asset named by AssetName on first access; later calls reuse the
    /// cached instance.
    /// </summary>
    public static TextDatabase Instance
    {
        get
        {
            if (instance == null)
                instance = DataAssetManager.LoadOrCreateDataAsset<TextDatabase>(AssetName);

            return instance;
        }
    }

    /// <summary>
    /// Column order of every TextData.Texts array. TextData.LoadFromJson sizes and fills Texts from
    /// this list, so reordering it changes which column each language reads.
    /// </summary>
    public SystemLanguage[] Languages;

    [SerializeField]
    [InspectorButton("Verify Translations", "VerifyTranslations")]
    private SystemLanguage defaultLanguage = SystemLanguage.English;
    /// <summary>
    /// Column of defaultLanguage, refreshed by UpdateDefaultLanguageIndex before verification.
    /// </summary>
    private int defaultLanguageIndex;

    public SystemLanguage DefaultLanguage { get { return defaultLanguage; } }
    public SystemLanguage CurrentLanguage { get; private set; }
    public bool IsEastAsianLanguage
    {
        get
        {
            return
                CurrentLanguage == SystemLanguage.Chinese ||
                CurrentLanguage == SystemLanguage.Korean ||
                CurrentLanguage == SystemLanguage.Japanese;
        }
    }
    /// <summary>
    /// Column read by Localize; only ApplyLanguageChange sets it, so it stays 0 until that is
    /// called.
    /// </summary>
    private int currentLangugeIndex;

    private const string AssetName = "TextDatabase";
    private const string MenuName = "This is the Police/Data/Text Database...";
    private static TextDatabase instance;

    /// <summary>
    /// Linear search over Instance.Languages. An unlisted language yields 0, so it silently
    /// resolves to the first column.
    /// </summary>
    public int GetLanguageIndex(SystemLanguage language)
    {
        for (int i = 0; i < Instance.Languages.Length; ++i)
        {
            if (Instance.Languages[i] == language)
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Chinese variants collapse to Chinese before lookup. For example, ChineseTraditional returns
    /// Chinese if that is listed, otherwise Languages[0].
    /// </summary>
    public SystemLanguage GetPossibleLanguage(SystemLanguage language)
    {
        if (language == SystemLanguage.ChineseSimplified
            || language == SystemLanguage.ChineseTraditional)
        {
            language = SystemLanguage.Chinese;
        }

        return Languages[GetLanguageIndex(language)];
    }

    public void ApplyLanguageChange(SystemLanguage language)
    {
        var languageIndex = GetLanguageIndex(language);
        // The culture is chosen from the resolved language and applied before the index is
        // changed, so a listed-but-unmapped language throws without altering the current state.
        ChangeCulture(Languages[languageIndex]);
        currentLangugeIndex = languageIndex;
        CurrentLanguage = Languages[currentLangugeIndex];

        // Every UITextLocalizer found in loaded scenes re-reads its text, so visible labels switch
        // at once.
        var textLocalizers = FindObjectsOfType<UITextLocalizer>();
        for (int i = 0; i < textLocalizers.Length; ++i)
        {
            textLocalizers[i].Localize();
        }
    }

    /// <summary>
    /// Sets only the current thread's culture, which governs culture-sensitive number and date
    /// formatting on that thread; a language without a case throws.
    /// </summary>
    private void ChangeCulture(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.English:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US"); break;

            case SystemLanguage.Russian:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("ru-RU"); break;

            case SystemLanguage.German:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE"); break;

            case SystemLanguage.Spanish:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("es-ES"); break;

            case SystemLanguage.French:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR"); break;

            case SystemLanguage.Portuguese:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("pt-BR"); break;

            case SystemLanguage.Chinese:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("zh-CN"); break;
            case SystemLanguage.Japanese:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("ja-JP"); break;
            case SystemLanguage.Korean:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("ko-KR"); break;

            case SystemLanguage.Polish:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("pl-PL"); break;

            case SystemLanguage.Italian:
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("it-IT"); break;

            default: throw new ApplicationException("Invalid language: " + language);
        }
    }

    /// <summary>
    /// Returns empty for an unknown id. With fallback, an empty entry in the current column is
    /// replaced by column 0, then by column 2 if column 0 is also empty. Without fallback, the raw
    /// entry is returned and may be null.
    /// </summary>
    public static string Localize(string id, bool fallback = true)
    {
        TextData item;
        if (Instance.TryGetValue(id, out item) == false)
            return string.Empty;

        var text = item.Texts[Instance.currentLangugeIndex];
        if (string.IsNullOrEmpty(text) && fallback)
            text = item.Texts[0];

        if (string.IsNullOrEmpty(text) && fallback)
            text = item.Texts[2];

        return text;
    }

    /// <summary>
    /// True when the id exists and any column has non-empty text, whatever the current language.
    /// </summary>
    public static bool HasLocalization(string id)
    {
        TextData item;
        if (Instance.TryGetValue(id, out item) == false)
            return false;

        for (int i = 0; i < item.Texts.Length; ++i)
        {
            if (string.IsNullOrEmpty(item.Texts[i]) == false)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Reads the row "LocalizedLanguageName" at the given language's column, so each language's
    /// name appears as written in that language. An empty cell falls back to column 0.
    /// </summary>
    public static string GetLocalizedLanguageName(SystemLanguage language)
    {
        const string LocalizedLanguageName = "LocalizedLanguageName";
        TextData textData;
        if (Instance.TryGetValue(LocalizedLanguageName, out textData) == false)
            return string.Empty;

        var actualLanguageName = textData.Texts[Instance.GetLanguageIndex(language)];
        if (string.IsNullOrEmpty(actualLanguageName))
            actualLanguageName = textData.Texts[0];

        return actualLanguageName;
    }

    private static readonly char[] defaultSeparators = new char[] { ' ' };
    private static readonly char[] chineseSeparators = new char[] { '·' };
    private static readonly char[] japaneseSeparators = new char[] { '・' };
    /// <summary>
    /// Chooses by GameSettings.Current.Language rather than CurrentLanguage. Japanese and Chinese
    /// names are split on their middle-dot characters; all other languages split on a space.
    /// </summary>
    public static char[] GetNameSeperator()
    {
        if (GameSettings.Current.Language == SystemLanguage.Japanese)
            return japaneseSeparators;
        else if (GameSettings.Current.Language == SystemLanguage.Chinese)
            return chineseSeparators;

        return defaultSeparators;
    }

    protected override void DoPostProcess()
    {
        ExportLetters();
    }

    /// <summary>
    /// Collects distinct characters from every item. Columns other than Chinese, Japanese and
    /// Korean merge into one shared set, and each column also gets its own set. Only the shared set
    /// and the Chinese, Japanese and Korean sets are written out.
    /// </summary>
    private void ExportLetters()
    {
        var all = new HashSet<char>();
        var letters = new HashSet<char>[Languages.Length];
        for (int i = 0; i < Languages.Length; ++i)
        {
            letters[i] = new HashSet<char>();
        }

        foreach (var item in Items)
        {
            for(int i = 0; i < item.Texts.Length; ++i)
            {
                var text = item.Texts[i];
                if (string.IsNullOrEmpty(text))
                    continue;

                foreach(var letter in text)
                {
                    if (Languages[i] != SystemLanguage.Chinese && Languages[i] != SystemLanguage.Japanese && Languages[i] != SystemLanguage.Korean &&
                        all.Contains(letter) == false)
                        all.Add(letter);

                    if (letters[i].Contains(letter) == false)
                        letters[i].Add(letter);
                }
            }
        }

        SaveLettersInFile(all, "AllLanguages");
        for (int i = 0; i < letters.Length; ++i)
        {
            if(Languages[i] == SystemLanguage.Chinese || Languages[i] == SystemLanguage.Japanese || Languages[i] == SystemLanguage.Korean)
                SaveLettersInFile(letters[i], Languages[i].ToString());
        }
    }

    /// <summary>
    /// Overwrites a UTF-8 file named after fileName with a .txt extension in Assets/Content/Fonts
    /// under the process working directory. Characters are written without separators, in set
    /// iteration order.
    /// </summary>
    private static void SaveLettersInFile(HashSet<char> letters, string fileName)
    {
        var currentDirectory = Directory.GetCurrentDirectory();
        var path = Path.Combine(currentDirectory, "Assets/Content/Fonts/" + fileName + ".txt");
        using (var writer = new StreamWriter(path, false, Encoding.UTF8))
        {
            foreach(var letter in letters)
            {
                writer.Write(letter);
            }
        }
    }

    /// <summary>
    /// Separate from currentLangugeIndex. Only the verification checks set it, and LogError reads
    /// it together with currentId to name the entry being reported.
    /// </summary>
    private int currentLanguageIndex;
    private string currentId;

    /// <summary>
    /// Falls back to 0 when defaultLanguage is not in Languages.
    /// </summary>
    private void UpdateDefaultLanguageIndex()
    {
        defaultLanguageIndex = 0;
        for (int i = 0; i < Languages.Length; ++i)
        {
            if (Languages[i] == defaultLanguage)
            {
                defaultLanguageIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Items whose columns disagree on being empty are skipped without any message; the rest get
    /// punctuation and formatting checks.
    /// </summary>
    private void VerifyTranslations()
    {
        if (Languages.Length < 2)
            return;

        UpdateDefaultLanguageIndex();
        foreach (var item in Items)
        {
            currentId = item.Id;

            if (HasAllLanguages(item) == false)
                continue;

            CheckPairedPunctuations(item);
            HasSameFormatting(item);
        }
    }

    /// <summary>
    /// Compares every column's emptiness with column 0. For example, English filled but one
    /// translation empty returns false.
    /// </summary>
    private bool HasAllLanguages(TextData item)
    {
        var englishExists = !string.IsNullOrEmpty(item.Texts[0]);
        for (int i = 1; i < item.Texts.Length; ++i)
        {
            currentLanguageIndex = i;
            var text = item.Texts[i];
            var exists = !string.IsNullOrEmpty(text);
            if (exists != englishExists)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Skips items whose default-language text is empty; otherwise it checks every column and logs
    /// problems as warnings.
    /// </summary>
    private void CheckPairedPunctuations(TextData item)
    {
        if (string.IsNullOrEmpty(item.Texts[defaultLanguageIndex]))
            return;

        for (int i = 0; i < item.Texts.Length; ++i)
        {
            currentLanguageIndex = i;
            var text = item.Texts[i];
            CheckPairedPunctuations(text);
        }
    }

    /// <summary>
    /// Flags an odd number of double quotes, or unequal counts of opening and closing parentheses.
    /// </summary>
    private void CheckPairedPunctuations(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;

        if (text.NumOfChar('\"') % 2 != 0)
            LogError("Odd number of quatation marks", false);
        if (text.NumOfChar('(') != text.NumOfChar(')'))
            LogError("Odd number of parentheses", false);
    }

    /// <summary>
    /// Bold-tag count mismatches are logged as warnings; mismatches for placeholders {0} to {3} are
    /// logged as errors.
    /// </summary>
    private void HasSameFormatting(TextData item)
    {
        if (string.IsNullOrEmpty(item.Texts[defaultLanguageIndex]))
            return;

        CheckForFormatting(item, "<b>", false);
        CheckForFormatting(item, "</b>", false);

        CheckFormattingNumbers(item);
        CheckForFormatting(item, "{0}", true);
        CheckForFormatting(item, "{1}", true);
        CheckForFormatting(item, "{2}", true);
        CheckForFormatting(item, "{3}", true);
    }

    /// <summary>
    /// Each brace pair must hold exactly one digit, and the first placeholder in a text must be 0.
    /// For example, "{0} of {1}" passes, while "{1} of {0}" and "{10}" are reported. Each text
    /// stops at its first problem.
    /// </summary>
    private void CheckFormattingNumbers(TextData item)
    {
        for (int i = 0; i < item.Texts.Length; ++i)
        {
            currentLanguageIndex = i;
            var text = item.Texts[i];
            var index = text.IndexOf('{');
            var firstNumber = true;
            while (index >= 0)
            {
                var lastIndex = text.IndexOf('}', index + 1);
                if (lastIndex < 0)
                {
                    LogError("Formatting number inside {} is wrong.");
                    break;
                }

                var numText = text.Substring(index + 1, lastIndex - index - 1);
                if (string.IsNullOrEmpty(numText))
                {
                    LogError("Formatting number inside {} is wrong.");
                    break;
                }

                int num = -1;
                if (numText.Length > 1 || int.TryParse(numText, NumberStyles.Integer, CultureInfo.InvariantCulture, out num) == false)
                {
                    LogError("Formatting number inside {} is wrong.");
                    break;
                }

                if(firstNumber && num != 0)
                {
                    LogError("Formatting number inside {} is wrong.");
                    break;
                }

                firstNumber = false;

                // The search resumes two characters after the opening brace, just past the single
                // digit.
                index = text.IndexOf('{', index + 2);
            }
        }
    }

    /// <summary>
    /// Counts str in column 0 and compares every other column, logging once, at the first column
    /// that differs.
    /// </summary>
    private void CheckForFormatting(TextData item, string str, bool error = true)
    {
        var num = item.Texts[0].NumOfString(str);
        for (int i = 1; i < item.Texts.Length; ++i)
        {
            currentLanguageIndex = i;
            if (item.Texts[i].NumOfString(str) != num)
            {
                LogError("The formatting text '" + str + "' isn't matched", error);
                break;
            }
        }
    }

    /// <summary>
    /// Uses Languages[currentLanguageIndex], so the calling check must have set that index first.
    /// </summary>
    private void LogError(string message, bool error = true)
    {
        var log = message + " in ID = " + currentId + " Language = " + Languages[currentLanguageIndex];
        if (error)
            Debug.LogError(log);
        else
            Debug.LogWarning(log);
    }
}

[Serializable]
public class TextData : BaseData
{
    /// <summary>
    /// One entry per Languages element, in the same order.
    /// </summary>
    public string[] Texts;

    /// <summary>
    /// Each column is read from the JSON key equal to the language enum name, such as "English".
    /// Missing keys leave that column null; present ones pass through CleanupText.
    /// </summary>
    protected override void LoadFromJson(LitJson.JsonData data)
    {
        var languages = TextDatabase.Instance.Languages;
        Texts = new string[languages.Length];
        for (int i = 0; i < languages.Length; ++i)
        {
            string text;
            if (data.TryGetValue(languages[i].ToString(), out text))
            {
                Texts[i] = CleanupText(text);
            }
        }
    }
}
