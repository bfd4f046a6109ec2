using System.Linq;
using Xunit;

// Die Tests teilen statischen Zustand (SolvaviaClient.serverLocation)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solvavia.Tests
{
    internal static class ServerLines
    {
        // JSON-Zeilen des Servers, in den Tests mit ' statt " geschrieben, je mit \n abgeschlossen
        internal static string Of(params string[] lines)
        {
            // Writing ' avoids escaping quotes in C# literals. The client splits its input at \n,
            // so every line needs one.
            return string.Concat(lines.Select(line => line.Replace('\'', '"') + "\n"));
        }
    }
}
