using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DALRETRO.Tests")]
