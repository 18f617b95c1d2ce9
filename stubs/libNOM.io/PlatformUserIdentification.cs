// Stand-in for libNOM.io's PlatformUserIdentification (the library is not served here).
using System;

namespace libNOM.io;

/// <summary>
/// The user a platform folder belongs to, as the account file names them.
/// </summary>
public sealed class PlatformUserIdentification
{
    private readonly Func<string?> _usn;

    internal PlatformUserIdentification(Func<string?> usn) => _usn = usn;

    /// <summary>
    /// The user's screen name: the account file's top-level "UserName" string, read when the account
    /// was last read or written; null without an account file or without that field.
    /// </summary>
    public string? USN => _usn();
}
