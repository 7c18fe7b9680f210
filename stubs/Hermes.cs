// Stand-in for Hermes.Functional (not served here): ForEach over any sequence.
using System;
using System.Collections.Generic;

namespace Hermes.Functional
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
