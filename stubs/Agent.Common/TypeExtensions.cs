// Stand-in for the outside Agent.Common library: the one array extension this project calls.
using System;

namespace Agent.Common.TypeExtensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// A new array holding the items of this one and then item.
        /// </summary>
        public static T[] Append<T>(this T[] array, T item)
        {
            var result = new T[array.Length + 1];
            Array.Copy(array, result, array.Length);
            result[array.Length] = item;
            return result;
        }
    }
}
