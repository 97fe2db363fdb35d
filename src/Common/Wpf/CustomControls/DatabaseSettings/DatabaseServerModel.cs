using System;
using System.Collections.Generic;

namespace Common.Wpf.CustomControls.DatabaseSettings
{
    /// <summary>
    /// Database model passed back from the management server
    /// </summary>
    [Serializable]
    public class DatabaseServerModel
    {
        /// <summary>
        /// -> server name\instance name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Connection string of the server
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Available databases on the selected server.
        /// </summary>
        public List<string> AvailableDatabases { get; set; }

        /// <summary>
        /// Represents if the selected server is online and is actually connected to the SQL Server instance
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Represents if the user can create a new database on the selected server
        /// </summary>
        public bool CanCreateNewDatabase { get; set; }
    }
}
