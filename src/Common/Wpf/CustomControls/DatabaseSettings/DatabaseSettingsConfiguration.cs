namespace Common.Wpf.CustomControls.DatabaseSettings
{
    /// <summary>
    /// Request keys for the database settings
    /// </summary>
    internal class DatabaseSettingsConfiguration
    {
        /// <summary>
        /// Get all the installed server instances available from the management server
        /// </summary>
        internal const string GetAvailableServers = "DatabaseSettingsConfiguration.GetAvailableServers";
        /// <summary>
        /// Connect to a SQL Server instance
        /// </summary>
        internal const string ConnectToSQLServer = "DatabaseSettingsConfiguration.ConnectToSQLServer";
        /// <summary>
        /// Create a database
        /// </summary>
        internal const string CreateDatabase = "DatabaseSettingsConfiguration.CreateDatabase";
            
    }
}
