/*
 * Carries one log entry from the logger front end to a writer.
 */
namespace Common.Logging.Models
{
    internal class LogEntryModel
    {
        /// <summary>
        /// The caller's source path; writers reduce it to a class name.
        /// </summary>
        public string FilePath { get; set; }
        public string MethodName { get; set; }
        public string Message { get; set; }
        public bool IsError { get; set; }
    }
}
