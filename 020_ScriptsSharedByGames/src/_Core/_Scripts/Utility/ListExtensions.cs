using System.Collections.Generic;

namespace _Core._Scripts.Utility
{
    public static class ListExtensions
    {
        /// <summary>
        /// One item picked at random; default for a null or empty list.
        /// </summary>
        public static T GetRandom<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
                return default;
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
