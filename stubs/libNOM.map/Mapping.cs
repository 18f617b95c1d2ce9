// Stand-in for libNOM.map's Mapping (the library is not served here).
using System.Threading.Tasks;

namespace libNOM.map;

/// <summary>
/// The stand-in saves keep their keys in plain text, so there is no mapping to fetch or apply.
/// </summary>
public static class Mapping
{
    /// <summary>
    /// Would bring the key mapping up to date; here there is none, so it completes at once without
    /// going to the network and changes nothing.
    /// </summary>
    public static Task UpdateAsync() => Task.CompletedTask;
}
