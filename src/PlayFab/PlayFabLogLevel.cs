/*
 * Log levels marked as flags, each a distinct bit, so levels combine with bitwise OR.
 */
using System;
using System.Diagnostics;

namespace PlayFab
{
    [Flags]
    public enum PlayFabLogLevel
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        /// <summary>
        /// All is 1 | 2 | 4 | 8, which equals 15.
        /// </summary>
        All = Debug | Info | Warning | Error
    }
}
