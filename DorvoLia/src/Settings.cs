/*
 * Holds shared state as static fields that any form can read or change: frmOffline reads
 * emailAddress and sets enableOffline. Strings start null and flags start false until other code
 * assigns them.
 */
using System.Collections.Generic;

namespace DorvoLia
{
    public static class Settings
    {
       public static string authenticationType;
        public static string customerName = null;
        public static string emailAddress = null;
        public static string userName = null;
        /// <summary>
        /// Separate from the field nested in the Password form, which is where that form stores the
        /// entered password.
        /// </summary>
        public static string password = null;
        public static string MongoUsername = null;
        public static string MongoServer = null;
        public static string MongoPassword = null;
        public static string serverName = null;
        public static string connectionString = null;
        public static string saveLocation = null;
        /// <summary>
        /// Set to true only by a valid code in frmOffline, and reset to false by an invalid one.
        /// </summary>
        public static bool enableOffline = false;
        public static bool globalSearchInstalled = false;
        public static bool globalCaptureInstalled = false;
        public static bool globalFormsInstalled = false;
        public static bool frevvoInstalled = false;
        public static bool skipMongoDB = false;
        public static string MongoDBConnectionString = null;
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it without checking.
        /// </summary>
        public static List<string> documentDatabases = new List<string>();
    }
}
