using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BRAVATRO.Tests")]
