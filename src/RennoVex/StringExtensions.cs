/*
 * Joins whitespace-separated words into camelCase or PascalCase. Camelise walks the text once,
 * dropping whitespace, upper-casing the first character after each run of whitespace, and setting
 * the case of the very first character by the style; every other character keeps its case.
 */
using System;

namespace RennoVex
{
    public static class StringExtensions
    {
        private static string Camelise(this string text, bool isPascalCase)
        {
            string result = string.Empty;
            bool hasSpace = false, toUpper = false, firstWord = true;
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    hasSpace = true;
                }
                else
                {
                    // The first character follows the style, later ones rise only after
                    // whitespace. E.g. "HELLO big world" gives camel "hELLOBigWorld" and Pascal
                    // "HELLOBigWorld": only the very first character is lowered.
                    toUpper = firstWord ? isPascalCase : hasSpace;
                    result += toUpper ? char.ToUpper(text[i]) : firstWord ? char.ToLower(text[i]) : text[i];
                    // Reset after each kept character, so only the first character after
                    // whitespace is raised.
                    hasSpace = toUpper = firstWord = false;
                }
            }
            return result;
        }

        public static string Camelise(this string text)
        {
            return Camelise(text, false);
        }

        public static string Pascalise(this string text)
        {
            return Camelise(text, true);
        }
    }
}
