// Stand-in for the native CMain object of the maker's NetUtils64 key library (C++/CLI); the native core is not available.
namespace NetUtils64
{
    /// <summary>
    /// Native state of the key library. The stand-in has none and is never allocated.
    /// </summary>
    internal struct CMain
    {
    }
}
