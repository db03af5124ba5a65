/*
 * Three log levels whose values rise from errors only (0) through info to debug (2).
 */
namespace Obsavio.DCAgent
{
    public enum LogLevel
    {
        ErrorsOnly = 0,
        Info = 1,
        Debug = 2
    }
}
