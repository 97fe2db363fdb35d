/*
 * Chooses between normal logging and debug logging; Normal is zero.
 */
namespace BriroFen.Common.Logging
{
    public enum LogLevel
    {
        Normal,
        Debug
    }
}
