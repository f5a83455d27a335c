/*
 * Adds In, which reports whether a value equals any listed argument; with no arguments it is
 * false.
 */
using System;
using System.Linq;

namespace Sector.Registry.Extensions
{
    internal static class LanguageExtensions
    {
        public static bool In<T>(this T source, params T[] list)
        {
            return list.Contains(source);
        }
    }
}
