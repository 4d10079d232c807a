/*
 * Helpers for enum types: listing all values, listing the values on one side of an integer limit,
 * and counting names.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CommonUtils
{
    //utility class for working on enums
    public static class enUtil
    {
        public static IEnumerable<T> GetValues<T>()
        {
            // T must be an enum type, otherwise Enum.GetValues throws.
            return (T[])Enum.GetValues(typeof(T));
        }

        public static IEnumerable<T> GetValues<T>(int limit, bool above)
        {
            List<T> returnlist = new List<T>();
            T[] sourcelist = (T[])Enum.GetValues(typeof(T));
            // The limit is inclusive: with above set, values >= limit are kept, otherwise values
            // <= limit; each value is converted with Convert.ToInt32.
            if (above) foreach (T obj in sourcelist) { if ( Convert.ToInt32(obj) >= limit) returnlist.Add(obj); }
            else foreach (T obj in sourcelist) { if (Convert.ToInt32(obj) <= limit) returnlist.Add(obj); }
            return returnlist;
        }

        public static int Count<T>()
        {
            return Enum.GetNames(typeof(T)).Length;
        }
    }
}
