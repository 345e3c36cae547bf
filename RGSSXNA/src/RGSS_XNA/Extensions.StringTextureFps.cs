/*
 * Adds Ruby-style string helpers (substitution, scanning, regex matching and line iteration) as
 * extension methods, plus two texture-cropping helpers and a frame-rate meter. The regex helpers
 * pass group lists with the whole match at index 0, followed by each capture group. FPS keeps
 * static state: Start sizes a ring buffer of frame times, and each Update writes one duration into
 * it and recomputes value, max and min. Start must therefore run before the first Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content;
using GenericsPlus;

public static class StringExtensions
{
    public static string gsub(this string text, string pattern, string value)
    {
        return text.Replace(pattern, value);
    }
    /// <summary>
    /// Each match's group texts go to func. The result replaces every literal occurrence of that
    /// match's text in the current string, so a repeated match text is replaced by the first call's
    /// result.
    /// </summary>
    public static string gsub(this string text, string pattern, Func<string[], string> func)
    {
        MatchCollection mc=Regex.Matches(text, pattern);     

        foreach (Match m in mc)
        {            
            List<string> matches = new List<string>();
            foreach (Group g in m.Groups)
                matches.Add(g.Value);

            text =  text.Replace(m.Value, func(matches.ToArray()));
        }
        return text;
    }
    /// <summary>
    /// Calls func once per match, with the same group layout as gsub, only for its side effects;
    /// text comes back unchanged.
    /// </summary>
    public static string regfun(this string text, string pattern, Action<string[]> func)
    {
        MatchCollection mc = Regex.Matches(text, pattern);
        foreach (Match m in mc)
        {
            List<string> matches = new List<string>();
            foreach (Group g in m.Groups)
                matches.Add(g.Value);

            func(matches.ToArray());
        }
        return text;
    }
    public static string upcase(this string text)
    {
        return text.ToUpperInvariant();
    }
    /// <summary>string.Format, as GM.sprintf.</summary>
    public static string f(this string format, params object[] args) { return string.Format(format, args); }
    /// <summary>Regex split, as GM.split.</summary>
    public static RList<string> split(this string s, string pattern) { return new RList<string>(Regex.Split(s, pattern)); }

    /// <summary>
    /// Splits on \n only and drops empty entries, so blank lines are skipped and any \r stays at
    /// the line end; Each_line below keeps empty lines.
    /// </summary>
    public static void each_line(this string text, Action<string> action)
    {
        foreach (var s in text.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
            action(s);
    }

    public static Match Match(this string text, string pattern)
    {
        return Regex.Match(text, pattern);
    }
    public static bool Matches(this string text, string pattern)
    {
        return Regex.Match(text, pattern).Success;
    }

    /// <summary>
    /// On success, matches holds one entry per group, with index 0 the whole match and null for
    /// groups that did not take part. On failure it is an empty array and the method returns false.
    /// </summary>
    public static bool Matches(this string text, string pattern, out string[] matches)
    {
        List<string> getter = new List<string>();
        var m = Regex.Match(text, pattern);
        if (!m.Success)
        {
            matches = new string[0];
            return false;
        }

        foreach (Group g in m.Groups)
        {
            if (g.Success)
                 getter.Add(g.Value);
            else
                getter.Add(null);
        }


        matches = getter.ToArray();
        return true;
    }
}


namespace RGSS_XNA
{
    public static class TextExtensions
    {
        /// <summary>
        /// ASCII only: subtracting 32 maps 'a'..'z' to 'A'..'Z', so 'q' (113) becomes 'Q' (81).
        /// </summary>
        public static char Upcase(this char character)
        {
            if (character >= 'a' && character <= 'z')
                character -= (char)32;

            return character;
        }
            
        public static string scan_one(this string text, string pattern)
        {
            Regex rx = new Regex(pattern);
            var m=rx.Match(text);
            return m.Value;
        }

        public static string MyReplace(this string originale, string oldValue, string newValue)
        {
            return originale.Replace(oldValue, newValue);
        }

        public static RList<string> scan(this string text, string pattern)
        {
            Regex rx = new Regex(pattern);
            var mc = rx.Matches(text);
            RList<string> list = new RList<string>();
            foreach (Match m in mc)
                list.Add(m.Value);
            return list;
        }
        /// <summary>
        /// Action(string line)
        /// </summary>
        public static void Each_line(this string text, Action<string> action)
        {
            // Keeps empty entries, so the text a\n\nb gives three calls: "a", "" and "b".
            string[] lines = text.Split(new string[]{"\n"}, StringSplitOptions.None);
            foreach (string line in lines)
                action(line);
        }
    }

    static class Texture_ext
    {
        public static Texture2D Crop(this Texture2D source,GraphicsDevice device,Rectangle rect)
        {
            Texture2D crop = new Texture2D(device, rect.Width, rect.Height);

            Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[crop.Width * crop.Height];
            source.GetData(0, rect, data, 0, data.Length);

            crop.SetData(data);
            return crop;
        }

        /// <summary>
        /// Reads n frames of rect's size, the first at rect and each next one source.Width / n
        /// pixels to the right, and lays them side by side. Example: for a 384-wide source, n 3 and
        /// a 32x48 rect at (10,0), reads happen at X 10, 138 and 266, and writes at X 0, 32 and 64
        /// of a 96x48 result.
        /// </summary>
        public static Texture2D MultiCrop(this Texture2D source, GraphicsDevice device, Rectangle rect, int n)
        {
            Texture2D crop = new Texture2D(device, rect.Width*n , rect.Height);
            // fix is the write position in the result; it starts at the left edge and moves one
            // frame width per step.
            var fix = rect;
            fix.X =0;
            fix.Y = 0;

            for (int i = 0; i < n; i++)
            {
                Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[rect.Width * rect.Height];
                source.GetData(0, rect, data, 0, data.Length);
                rect.Offset(source.Width / n, 0);
                crop.SetData(0, fix, data, 0, data.Length);
                fix.Offset(fix.Width, 0);
            }
            return crop;
        }
    }

    static class FPS
    {
        static double[] steps;
        
        private static int _average_count;

        internal static int value = 0,max=0,min=0;
        
        static int index=0;
        
        /// <summary>
        /// Setting the count allocates a fresh all-zero buffer, which discards earlier samples.
        /// </summary>
        static int average_count 
        { 
            get{return _average_count;} 
            set {
                _average_count = value;
                steps = new double[average_count];
                }
        }

        internal static void Start(int new_average_count)
        {
            average_count = new_average_count;
        }

        /// <summary>
        /// Stores this frame's seconds at index and advances index with wraparound. value is then
        /// the reciprocal of the mean. Example: four slots of 0.016 give (int)62.5 = 62. Until the
        /// buffer fills, the zero slots lower the mean and raise value.
        /// </summary>
        internal static void Update(GameTime gameTime)
        {
            steps[index] = gameTime.ElapsedGameTime.TotalSeconds;
            index = (index + 1) % _average_count;
            value = (int)(1 / (steps.Sum() / _average_count));
            max = Math.Max(max, value);
            min = Math.Min(min, value);
            // While Input.keyHold reports Back held, max and min are pinned to the current value.
            if (Input.keyHold(Microsoft.Xna.Framework.Input.Keys.Back))
            {
                max = value;
                min = value;
            }
        }
    }
}
