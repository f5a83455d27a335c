// Stand-in for the native functions of the maker's NetUtils64 key library (C++/CLI); the native core is not available.
namespace NetUtils64
{
    internal static unsafe class Module1
    {
        /// <summary>
        /// Releases the native state; there is none.
        /// </summary>
        internal static void gc(CMain* main)
        {
        }

        internal static void delete(void* pointer)
        {
        }

        /// <summary>
        /// Station id; none is read, always 0.
        /// </summary>
        internal static uint gj(CMain* main)
        {
            return 0;
        }
    }
}
