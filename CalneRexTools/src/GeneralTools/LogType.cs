/*
 * Two categories a log entry can be written under.
 */
using System;

namespace GeneralTools
{
    public enum LogType
    {
        Exception,
        Error
    }
}
