using System;

namespace ZalriLio.Logging.Interfaces
{
    /// <summary>
    /// Hands out one ILog per name. A Type gives its full name.
    /// </summary>
    public interface ILogManager
    {
        ILog GetLogger<T>();
        ILog GetLogger(Type type);
        ILog GetLogger(string name);
    }
}
