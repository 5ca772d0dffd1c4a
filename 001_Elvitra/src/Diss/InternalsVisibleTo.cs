using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZenroTia.Tests")]
