using System;

namespace Yaulw.Tools
{
    /// <summary>
    /// Word helpers for wrapping text: a word runs to the first blank, or from the last one.
    /// </summary>
    public static class StringTool
    {
        public static bool StringStartsWithLetter(string str)
        {
            return !String.IsNullOrEmpty(str) && Char.IsLetter(str[0]);
        }

        public static bool StringEndsWithLetter(string str)
        {
            return !String.IsNullOrEmpty(str) && Char.IsLetter(str[str.Length - 1]);
        }

        public static string StringFetchFirstWord(string str)
        {
            int n = str.IndexOf(' ');
            return (n == -1) ? str : str.Substring(0, n);
        }

        public static string StringFetchLastWord(string str)
        {
            int n = str.LastIndexOf(' ');
            return (n == -1) ? str : str.Substring(n + 1);
        }

        /// <summary>
        /// Removes the first word and keeps the blank after it, i.e. "ab cd" becomes " cd".
        /// </summary>
        public static void StringStripeFirstWord(ref string str)
        {
            int n = str.IndexOf(' ');
            str = (n == -1) ? String.Empty : str.Substring(n);
        }

        /// <summary>
        /// Removes the last word and keeps the blank before it, i.e. "ab cd" becomes "ab ".
        /// </summary>
        public static void StringStripeLastWord(ref string str)
        {
            int n = str.LastIndexOf(' ');
            str = (n == -1) ? String.Empty : str.Substring(0, n + 1);
        }
    }
}
