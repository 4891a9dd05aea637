// Stand-in for NetTools, the outside library of language and conversion helpers:
// only the members that the server dialog calls.
using System;
using System.Globalization;

namespace NetTools
{
    public class Tools
    {
        public static bool IsLangKorean()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko";
        }

        public static bool IsLangChinese()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh";
        }
    }

    public class ConvertTool
    {
        public static int ToInt32(object value)
        {
            return Convert.ToInt32(value);
        }
    }
}
