using System.Collections.Concurrent;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Счётчики использования возможностей программы за время работы
    /// </summary>
    public static class Metrics
    {
        private static readonly ConcurrentDictionary<string, long> counters = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// Увеличить счётчик <paramref name="name"/> на единицу
        /// </summary>
        public static void Inc(string name)
        {
            counters.AddOrUpdate(name, 1, (key, value) => value + 1);
        }
    }
}
