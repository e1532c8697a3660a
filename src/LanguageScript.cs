/*
 * Fills EZ GUI text on this object with translated strings from a shared dictionary, which is
 * loaded once per language from a text resource named Language- plus the language code. Reload
 * takes each sprite's key from names at the same index, or else from its GameObject name, and only
 * rewrites text that differs. For Japanese it swaps in the cinecaption font and shrinks the size,
 * and control labels are shrunk further until they fit on one line. Setting defaultLanguage
 * persists the choice and drops the dictionary, so the next lookup reads the new file.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageScript : MonoBehaviour
{
    //Sprite Object who has an AutoSpriteControlBase or SpriteText with a matching name. 
    //Multiple instances allowed.
    public MonoBehaviour[] sprites;

    //You can define your own naming sceme by a same-size list of strings in this same order as your sprite objects.
    //If no names set, the list is trying to find names by the gameObject's name of the object.
    public string[] names;


    /// <summary>
    /// Lets Awake reload at most once per instance; Start still calls Reload regardless.
    /// </summary>
    private bool initialized = false;

    //Define your language "english" for title
    private static string dlanguage = PlayerPrefs.GetString("Language1", "en");

    //Influences all scripts in the game. *Important*
    public static System.String defaultLanguage
    {
        get
        {
            // Read from PlayerPrefs once, when the class is first initialized, with en as the
            // fallback.
            return dlanguage;
        }
        set
        {
            // The preference is written on every set, but it is saved to disk only when the
            // language actually changes.
            PlayerPrefs.SetString("Language1", value);
            if (value != dlanguage)
            {
                dlanguage = value;
                if (lang != null)
                {
                    // Clearing and nulling the dictionary forces getLanguage to read the new
                    // language file on its next call.
                    lang.Clear();
                }
                lang = null;
                PlayerPrefs.Save();
            }
        }
    }

    //Dictionary object, all translation variables stored in here.
    public static Dictionary<string, string> lang;

    //loads the language file (make use of the name if set)
    public void Reload()
    {
        // With no sprites assigned, this falls back to one control on this GameObject, preferring
        // AutoSpriteControlBase over SpriteText; if neither exists, the slot stays null and is
        // skipped below.
        if (sprites == null || sprites.Length == 0)
        {
            sprites = new MonoBehaviour[1];
            AutoSpriteControlBase sc = GetComponent<AutoSpriteControlBase>();
            if (sc != null)
            {
                sprites[0] = sc;
            }
            else
            {
                sprites[0] = GetComponent<SpriteText>();
            }
        }
        for (int i = 0; i < sprites.Length; i++)
        {
            // Unity's bool conversion skips null or destroyed objects.
            if (sprites[i])
            {
                // A names entry at the same index wins; indexes past the end of names use the
                // GameObject name as the key.
                if (names != null && i < names.Length)
                {
                    if (sprites[i] is AutoSpriteControlBase)
                    {
                        AutoSpriteControlBase c = (AutoSpriteControlBase)sprites[i];
                        string translated = getLanguage(names[i]);
                        // Unchanged text skips all font and size work, so repeated Reload calls
                        // leave it alone.
                        if (!translated.Equals(c.Text))
                        {
                            if (!(c is UIStateToggleBtn))
                            {
                                // Text wraps 30 units inside the control's width, except on toggle
                                // buttons, which keep their own wrapping.
                                c.spriteText.maxWidth = c.width - 30;
                            }

                            // The font check limits the 20-unit size cut to the first switch to
                            // the Japanese font for each control.
                            if (defaultLanguage == "jp" && c.spriteText.font.name != "cinecaptiontxt")
                            {
                                c.spriteText.SetCharacterSize(c.spriteText.characterSize - 20f);
                                c.spriteText.SetFont((TextAsset)Resources.Load("cinecaptiontxt"), (Material)Resources.Load("cinecaptionmat"));

                            }
                            c.Text = translated;
                            // Text without an explicit line break is shrunk in 0.5 steps until it
                            // renders on one line; for example, a size 24 label that wraps to two
                            // lines tries 23.5, then 23, and so on.
                            while (!c.Text.Contains("\n") && c.spriteText.GetDisplayLineCount() > 1)
                            {
                                c.spriteText.SetCharacterSize(c.spriteText.characterSize - 0.5f);
                            }
                        }
                    }
                    else
                    {
                        SpriteText ts = (SpriteText)sprites[i];
                        string translated = getLanguage(names[i]);
                        if (!translated.Equals(ts.Text))
                        {
                            if (defaultLanguage == "jp" && ts.font.name != "cinecaptiontxt")
                            {
                                // Plain SpriteText gets a smaller 12-unit cut and no one-line
                                // fitting.
                                ts.SetCharacterSize(ts.characterSize - 12f);
                                ts.SetFont((TextAsset)Resources.Load("cinecaptiontxt"), (Material)Resources.Load("cinecaptionmat"));
                            }
                            ts.Text = translated;
                        }
                    }
                }
                else
                {
                    // Same handling as the named branch above, keyed by the GameObject name
                    // instead.
                    string sname = sprites[i].gameObject.name;
                    if (sprites[i] is AutoSpriteControlBase)
                    {
                        AutoSpriteControlBase c = (AutoSpriteControlBase)sprites[i];
                        string translated = getLanguage(sname);
                        if (!translated.Equals(c.Text))
                        {
                            if (!(c is UIStateToggleBtn))
                            {
                                c.spriteText.maxWidth = c.width - 30;
                            }

                            if (defaultLanguage == "jp" && c.spriteText.font.name != "cinecaptiontxt")
                            {
                                c.spriteText.SetCharacterSize(c.spriteText.characterSize - 20f);
                                c.spriteText.SetFont((TextAsset)Resources.Load("cinecaptiontxt"), (Material)Resources.Load("cinecaptionmat"));
                            }
                            c.Text = translated;
                            while (!c.Text.Contains("\n") && c.spriteText.GetDisplayLineCount() > 1)
                            {
                                c.spriteText.SetCharacterSize(c.spriteText.characterSize - 0.5f);
                            }
                        }
                    }
                    else
                    {
                        SpriteText ts = (SpriteText)sprites[i];
                        string translated = getLanguage(sname);
                        if (!translated.Equals(ts.Text))
                        {
                            if (defaultLanguage == "jp" && ts.font.name != "cinecaptiontxt")
                            {
                                ts.SetCharacterSize(ts.characterSize - 12f);
                                ts.SetFont((TextAsset)Resources.Load("cinecaptiontxt"), (Material)Resources.Load("cinecaptionmat"));
                            }
                            ts.Text = translated;
                        }
                    }
                }
            }
        }
    }
    void Start()
    {
        Reload();
    }

    /// <summary>
    /// Awake fills text early only if a dictionary is already loaded; Start reloads anyway, and
    /// text that already matches is skipped then.
    /// </summary>
    void Awake()
    {
        if (!initialized && lang != null)
        {
            initialized = true;
            Reload();
        }
    }

    //loads one language variable from the dictionary - slow
    public static string getLanguage(string key, SpriteText t)
    {
        // Switches the given text to the Japanese font without changing its size, then does the
        // plain lookup.
        if (defaultLanguage == "jp" && t.font.name != "cinecaptiontxt")
        {
            t.SetFont((TextAsset)Resources.Load("cinecaptiontxt"), (Material)Resources.Load("cinecaptionmat"));
        }
        return getLanguage(key);
    }
    /// <summary>
    /// Returns the translation, the key itself when it has no entry, or an empty string when
    /// loading throws.
    /// </summary>
    public static string getLanguage(string key)
    {
        try
        {
            //if the language is not set, read in the complete file.
            if (lang == null)
            {
                // The dictionary is assigned before the file is read, so if the resource is
                // missing, the empty dictionary stays in place and later calls do not retry the file.
                lang = new Dictionary<string, string>();
                TextAsset txtAsset = (TextAsset)Resources.Load("Language-" + defaultLanguage);
                // Each non-empty line is a key, a space and the value; a backslash-n in the value
                // becomes a line break, and a backslash-b becomes a space.
                string[] lines = txtAsset.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string l in lines)
                {
                    // Splitting into at most two parts keeps the spaces inside the value; a later
                    // duplicate key overwrites the earlier one.
                    string[] keyvalue = l.Split(new string[] { " " }, 2, System.StringSplitOptions.RemoveEmptyEntries);
                    // A line with a key but no value is skipped, so the key shows as itself.
                    if (keyvalue.Length < 2) continue;
                    lang[keyvalue[0]] = keyvalue[1].Replace("\\n", "\n").Replace("\\b", " ");
                }
            }
            if (!lang.ContainsKey(key))
            {
                return key;
            }
            //and selects one variable from the dictionary
            return lang[key];

        }
        catch (System.Exception e)
        {
            // The exception is logged and swallowed, and this call returns an empty string.
            Debug.Log(e.ToString());
        }
        return string.Empty;
    }
}
