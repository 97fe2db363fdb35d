/*
 * Selects logging to MIP, to a file, or MIPOrFile.
 */
namespace Common.Logging
{
    public enum LoggerType
    {
        Mip,
        File,
        MIPOrFile
    }
}
