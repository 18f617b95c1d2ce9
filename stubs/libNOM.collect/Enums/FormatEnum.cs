// Stand-in for libNOM.collect's FormatEnum (the library is not served here).

namespace libNOM.collect.Enums;

/// <summary>
/// How an exported file is written. Both hold the same JSON document; reading detects which one a
/// file uses, whatever its extension. Names are single words because the program shows
/// ToString() and parses it back with Enum.Parse or Humanizer's DehumanizeTo. The last member
/// listed in SUPPORTED_FORMATS is the program's default.
/// </summary>
public enum FormatEnum
{
    /// <summary>The JSON document, unindented and gzip-compressed.</summary>
    Compressed,
    /// <summary>The JSON document as indented UTF-8 text.</summary>
    Json,
}
