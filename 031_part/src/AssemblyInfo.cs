using System.Runtime.CompilerServices;

// The native host's side of the bridge lives in the host stand-in, which calls the internal service.
[assembly: InternalsVisibleTo("PassHost")]
[assembly: InternalsVisibleTo("031_part.Tests")]
