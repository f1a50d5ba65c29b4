using System.Globalization;

namespace General
{
    /// <summary>
    /// Two-language texts written as "English_中文". The first '_' splits them; where the part of
    /// the current language is empty, the other part is shown.
    /// </summary>
    public static class Local
    {
        public static string Text(string sText, int nReserved)
        {
            int n = sText.IndexOf('_');
            if (n == -1)
                return sText;
            string sEnglish = sText.Substring(0, n);
            string sChinese = sText.Substring(n + 1);
            bool bChinese = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh";
            if (bChinese && sChinese != "" || sEnglish == "")
                return sChinese;
            return sEnglish;
        }

        public static string Text(string sText, bool bReserved)
        {
            return Text(sText, 0);
        }
    }
}
