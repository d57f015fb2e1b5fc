/*
 * Read-only contract exposing a single version string to callers.
 */
using System;

namespace BillApp.Data
{
    public interface IVersion
    {
        string Version { get; }
    }
}
