/*
 * Maps icon names to glyph strings of a custom font; an unknown name yields "??" instead of null.
 */
using System.Collections.Generic;

namespace BradaRio.Fonts
{
    public static class CustomFonts
    {
        private static readonly Dictionary<string, string> _fonts = new()
        {
            { "menuIcon", "\uF0C9" }
        };


        public static string Font(string fontname)
        {
            _fonts.TryGetValue(fontname, out var fontValue);
            return fontValue ?? "??";
        }
    }
}
