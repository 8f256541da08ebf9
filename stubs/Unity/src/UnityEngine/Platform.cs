// Stands in for the Unity engine: math, random numbers, cursor, system and display facts.
using System;

namespace UnityEngine
{
    public static partial class Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    public static partial class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// An int from min up to, but not including, max.
        /// </summary>
        public static int Range(int min, int max)
        {
            lock (random)
                return max > min ? random.Next(min, max) : min;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;

        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    /// <summary>
    /// No screen is drawn: the one display reports the size it would have.
    /// </summary>
    public partial class Display
    {
        public static Display[] displays { get; } = { new Display() };

        public int systemWidth => 1920;

        public int systemHeight => 1080;
    }
}
