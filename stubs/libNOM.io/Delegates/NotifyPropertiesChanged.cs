// Stand-in for libNOM.io's callback delegate (the library is not served here).

namespace libNOM.io.Delegates;

/// <summary>
/// Raised by a container after the platform loaded, reloaded, wrote, rebuilt, restored, backed up,
/// copied, moved, swapped or deleted it, so that its displayed properties can be read again.
/// </summary>
public delegate void NotifyPropertiesChanged();
