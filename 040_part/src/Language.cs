/*
 * Holds a fixed table of seven GUI languages and hands out Language objects that wrap a row index.
 * The static selectors find a row by its id column, ISO code or index and return null when nothing
 * matches, and each getter reads one column of that row.
 */
using System;

public class Language
{
    private const int I_ID64 = 0;
    private const int I_NAME = 1;
    private const int I_ISOCODE = 2;
    private const int I_MEGACODE = 3;
    private const int I_IMG = 4;

    /// <summary>
    /// Columns follow the I_ constants in order: id, display name, ISO code, Norvedex code, image.
    /// </summary>
    private readonly static string[,] GUI_LANGUAGES = new string[,] {
        {"00(6wlHmk400","English", "en", "us", ""},
        {"B0SNPuLckCQ3","Français", "fr", "fr", ""},
        {"nvMIpl4Bz4X0","Deutsch", "de", "al", ""},
        {"LXkm2GSbou10","Italiano", "it", "it", ""},
        {"n97OO26RrO00","Español", "es", "es", ""},
        {"(wPW2H8Fy460","Dutch", "nl", "nl", ""},
        {"9wMI)l4BzqX0","Japanese", "jp", "jp", ""}
    };

    public static Int32 GetGUILanguagesCount()
    {
        return GUI_LANGUAGES.GetLength(0);
    }

    public static Language SelectFromIdabs64(String szid64)
    {
        // Linear scan with ordinal string equality; a null or unknown id returns null, and the
        // first matching row wins.
        for (int i = 0; i < GetGUILanguagesCount(); i++)
            if (szid64 == GUI_LANGUAGES[i, I_ID64])
                return new Language(i);
        return null;
    }

    public static Language SelectFromIsoCode(String szIsoCode)
    {
        for (int i = 0; i < GetGUILanguagesCount(); i++)
            if (szIsoCode == GUI_LANGUAGES[i, I_ISOCODE])
                return new Language(i);
        return null;
    }

    public static Language SelectFromIndex(Int32 iLang)
    {
        if (iLang >= 0 && iLang < GetGUILanguagesCount())
            return new Language(iLang);
        return null;
    }

    private readonly Int32 m_iLang;

    /// <summary>
    /// Private, so m_iLang is always an index already checked by a selector, from 0 to 6.
    /// </summary>
    private Language(Int32 iLang)
    {
        this.m_iLang = iLang;
    }

    public String getIdabs64()
    {
        return GUI_LANGUAGES[this.m_iLang, I_ID64];
    }

    public String getName()
    {
        return GUI_LANGUAGES[this.m_iLang, I_NAME];
    }

    public String getIsoCode()
    {
        return GUI_LANGUAGES[this.m_iLang, I_ISOCODE];
    }

    public String getNorvedexCode()
    {
        return GUI_LANGUAGES[this.m_iLang, I_MEGACODE];
    }

    public String getImg()
    {
        return GUI_LANGUAGES[this.m_iLang, I_IMG];
    }
}
