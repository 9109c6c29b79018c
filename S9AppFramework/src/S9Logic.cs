/*
 * Collects helpers for inspecting an installation: string and Base64 utilities, app-config writes,
 * machine facts from WMI, counts and lists read from SQL Server and MongoDB, HTML report
 * fragments, and file logging. Analysis methods build SQL text and hand it to the Data.SQL
 * helpers, which connect with the process-wide string in SQLServerSettings. getSQLSettings sets
 * that string, and several helpers load it from app config on first use. MongoDB methods read the
 * shared Data.MongoDB.dbClient, which initalizeMongoDBClient replaces. Output.HTML turns results
 * into markup and files, and most failures go to Logging.catchExceptions while callers receive 0,
 * null, "" or empty lists.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Diagnostics;
using System.Data.Sql;
using System.Linq;
using System.DirectoryServices.AccountManagement;
using System.Threading;
using System.IO;
using System.Management;
using System.Text;

namespace S9AppFramework
{
    /// <summary>
    /// Static root with no state of its own. Each nested class groups one concern, and they call
    /// each other by nested names such as Data.SQL, S9.Analysis.Configuration and Logging.
    /// </summary>
    public static class S9Logic
    {
        
        /// <summary>
        /// Text and number helpers with no shared state; nothing here touches configuration,
        /// databases or the file system.
        /// </summary>
        public class Ops
        {

            /// <summary>
            /// Null, empty and whitespace-only input all return "". Spaces are only inserted, never
            /// removed, so a capital that already follows a space gets no second one. A digit
            /// before a capital also triggers a space: "Item2Box" becomes "Item2 Box". With
            /// preserveAcronyms false, a run of capitals stays joined, so "XMLFile" comes back
            /// unchanged, while "ThisIs" still becomes "This Is".
            /// </summary>
            public static string AddSpacesToSentence(string text, bool preserveAcronyms = true)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return "";
                // Capacity is doubled because at most one space is added before each character.
                StringBuilder newText = new StringBuilder(text.Length * 2);
                // Index 0 exists because the check above rejects empty text. The first character
                // is copied with no space test, so a leading capital never gets a space in front
                // of it.
                newText.Append(text[0]);
                for (int i = 1; i < text.Length; i++)
                {
                    // A space goes before an upper-case letter that follows a lower-case letter or
                    // a non-space. With preserveAcronyms it also goes before the last capital of a
                    // run when a lower-case letter follows. Example: "XMLFile" becomes "XML File",
                    // and "ThisIs" becomes "This Is".
                    if (char.IsUpper(text[i]))
                        if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
                            (preserveAcronyms && char.IsUpper(text[i - 1]) &&
                             i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                            newText.Append(' ');
                    // Every input character is copied in order after any inserted space, so the
                    // output length is the input length plus the number of spaces added.
                    newText.Append(text[i]);
                }
                return newText.ToString();
            }

            /// <summary>
            /// Encodes the UTF-8 bytes, so non-ASCII text round-trips through Base64Decode.
            /// Example: "Hi" is the two bytes 0x48 0x69 and gives "SGk=", where the "=" pads the
            /// last group of four characters.
            /// </summary>
            public static string Base64Encode(string plainText)
            {
                // Null and "" both return null, not "".
                if (!String.IsNullOrEmpty(plainText))
                {
                    var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                    string base64 = System.Convert.ToBase64String(plainTextBytes);
                    return base64;
                }
                return null;

            }

            /// <summary>
            /// Returns length characters drawn from the 36 upper-case letters and digits, each
            /// picked independently, so repeats can occur. A length of 0 gives "", and a negative
            /// length makes Enumerable.Repeat throw ArgumentOutOfRangeException.
            /// </summary>
            public static string getRandomString(int length)
            {
                // Each call's Random is seeded from a new GUID, not the clock, so calls close
                // together draw their strings independently.
                Random random = new Random(Guid.NewGuid().GetHashCode());
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                // Repeat yields the same alphabet string length times, and Select replaces each
                // copy with one character picked by an index from 0 to 35.
                return new string(Enumerable.Repeat(chars, length).Select(s => s[random.Next(s.Length)]).ToArray());
            }

            /// <summary>
            /// Reverses Base64Encode: "SGk=" decodes to the bytes 0x48 0x69 and then to "Hi". Null
            /// and "" return null. Decoded bytes that are not valid UTF-8 come back as the Unicode
            /// replacement character rather than throwing.
            /// </summary>
            public static string Base64Decode(string base64EncodedData)
            {
                if (!String.IsNullOrEmpty(base64EncodedData))
                {
                    // Throws FormatException on text that is not Base64.
                    var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
                    return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
                }
                return null;
            }

            public static string intToHex(int value)
            {
                // An int always formats to a non-empty string, so this always returns eight
                // upper-case hex digits. Example: 255 gives "000000FF", and -1 gives "FFFFFFFF".
                if (!string.IsNullOrEmpty(value.ToString()))
                    return value.ToString("X8");
                else
                    return null;
            }
        }

        /// <summary>
        /// Writes settings into the running executable's own config file and then reloads the
        /// appSettings section, so later ConfigurationManager.AppSettings reads, such as the one in
        /// getSQLSettings, see the new values. Logging flags are read once per process, so changing
        /// them here does not alter logging that has already started.
        /// </summary>
        public class Config
        {
            /// <summary>
            /// Private update path for a key that already exists; the stored value is replaced
            /// rather than joined. The parameterless Save writes the modified settings, and
            /// exceptions from opening or saving the file are not caught here.
            /// </summary>
            private static void UpdateSetting(string key, string value)
            {
                System.Configuration.Configuration conf =
               ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // The key must already exist; if not, the indexer returns null and this throws.
                // Use AddSettings for new keys.
                conf.AppSettings.Settings[key].Value = value;
                conf.Save();

                ConfigurationManager.RefreshSection("appSettings");
            }

            /// <summary>
            /// OpenExeConfiguration(None) opens the config file beside the executable, so the
            /// process needs write access there. A failed open or save throws to the caller,
            /// because nothing here catches it. Example: AddSettings("fileLogging", "true") on a
            /// new key adds fileLogging=true.
            /// </summary>
            public static void AddSettings(string key, string value)
            {
                //Exemple for AppSettings[port] = "88990"; 

                System.Configuration.Configuration conf =
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Adding a key that already exists appends the value with a comma instead of
                // replacing it.
                conf.AppSettings.Settings.Add(key, value);
                conf.Save(ConfigurationSaveMode.Minimal);

                // Without the refresh, ConfigurationManager keeps serving the cached section and
                // misses the value just saved.
                ConfigurationManager.RefreshSection("appSettings");
            }
        }





        /// <summary>
        /// Container with an empty constructor; everything used is in its nested static members.
        /// </summary>
        public class S9
        {
            public S9() { }
            public class Analysis
            {
                public Analysis() { }
                /// <summary>
                /// Server-level facts. WMI and Environment describe the local machine, while the
                /// SQL lookups use three-part names such as SSMASTER.DBO and SSCAPTURE.DBO, so they
                /// reach those databases whatever database the current connection string names, as
                /// long as it points at the server that holds them.
                /// </summary>
                public class Configuration
                {

                    /// <summary>
                    /// Reads the Caption of the first Win32_OperatingSystem instance. Any failure,
                    /// such as the WMI service being unavailable or access being denied, also
                    /// returns "Unknown", so callers cannot tell a failure from a missing value.
                    /// </summary>
                    public static string returnOSVersion()
                    {
                        try
                        {
                            ManagementObjectSearcher myOperatingSystemObject =
                    new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");

                            // Get runs the WMI query, and the LINQ chain takes only the first
                            // instance's Caption, or null when WMI returns no instance.
                            object OsVersion = myOperatingSystemObject.Get()
                                .Cast<ManagementObject>()
                                .Select(x => x.GetPropertyValue("Caption"))
                                .FirstOrDefault();

                            // A null Caption gives "Unknown" rather than an empty string.
                            return OsVersion != null ? OsVersion.ToString() : "Unknown";
                        }
                        catch
                        {
                            return "Unknown";
                        }
                    }

                    /// <summary>
                    /// Returns memory in whole GB. A result of 0 means WMI gave no instance or the
                    /// query failed, and the caller cannot tell the two apart.
                    /// </summary>
                    public static uint displayTotalRAM()
                    {
                        try
                        {
                            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                            var results = searcher.Get();
                            foreach (ManagementObject result in results)
                            {
                                // WMI reports KB; dividing twice by 1024 gives whole GB, and the
                                // +1 rounds up. Example: 16,657,000 KB gives 15 + 1 = 16. Only the
                                // first result is read.
                                return Convert.ToUInt32(result.Properties["TotalVisibleMemorySize"].Value) / 1024 / 1024 + 1;
                            }

                            // Reached only when the query returns no instances, because the loop
                            // returns on its first pass.
                            return 0;

                        }
                        catch
                        {
                            return 0;
                        }
                    }

                    /// <summary>
                    /// Environment.ProcessorCount counts the logical processors visible to the
                    /// process, so a machine with four cores and two threads per core reports "8".
                    /// The count is returned as text, and the error text appears only if the
                    /// property throws.
                    /// </summary>
                    public static string displayCores()
                    {
                        try
                        {
                            int coreCount = Environment.ProcessorCount;
                            return coreCount.ToString();
                        }
                        catch
                        {
                            return "Unable to determine processor count";
                        }
                    }

                    public static string returnSQLInstanceVersion()
                    {

                        string sqlcmd = @"SELECT @@VERSION AS RETURNVALUE";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd, true) ?? "Unable to determine SQL Server Version";


                    }

                    /// <summary>
                    /// SERVERPROPERTY('MachineName') gives the Windows computer name without any
                    /// instance part, upper-cased here. A CAST to VARCHAR with no length keeps at
                    /// most 30 characters. A failed query returns "" because returnEmpty is true.
                    /// </summary>
                    public static string returnSQLServerName()
                    {
                        string sqlcmd = @"SELECT UPPER(CAST(SERVERPROPERTY('MachineName') as VARCHAR)) AS SERVERNAME";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd, true) ?? "Unable to determine Server Name";

                    }

                    /// <summary>
                    /// Looks up one Name in the SSMASTER list of stored connections. Returns null
                    /// when no row has that ID or when the query fails.
                    /// </summary>
                    public static string returnDatabaseNameByID(string ID)
                    {
                        // Single quotes are doubled so the ID stays inside the string literal. A
                        // null ID gives WHERE ID = ''.
                        string sqlcmd = @"SELECT TOP 1 Name FROM SSMASTER.DBO.SSCONNECTIONSTRINGS WHERE ID = '" + ID?.Replace("'", "''") + @"' ORDER BY ID";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd);

                    }

                    /// <summary>
                    /// Keys are row positions from 0 and values are the IDs as text, in ID order.
                    /// Example: IDs 3 and 7 give {0: "3", 1: "7"}; callers such as
                    /// getArchiveImagePathDetails read the values, not the keys. A failed query
                    /// gives an empty dictionary and so no iterations.
                    /// </summary>
                    public static Dictionary<int, string> returnDatabaseIDs()
                    {
                        string sqlcmd = @"SELECT ID FROM SSMASTER.DBO.SSCONNECTIONSTRINGS ORDER BY ID";
                        return Data.SQL.runSQLQueryReturnValueStringMultirow(sqlcmd);
                    }
                    /// <summary>
                    /// Same lookup as returnDatabaseNameByID but for the stored connection string,
                    /// which getArchiveImagePathDetails passes straight to getSQLSettings. Returns
                    /// null on no row or on failure.
                    /// </summary>
                    public static string returnConnectionStringByID(string ID)
                    {
                        string sqlcmd = @"SELECT TOP 1 ConnectionString FROM SSMASTER.DBO.SSCONNECTIONSTRINGS WHERE ID = '" + ID?.Replace("'", "''") + @"' ORDER BY ID";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd);
                    }
                    /// <summary>
                    /// Reads from SSCAPTURE rather than SSMASTER. Returns null when the table is
                    /// empty or the query fails, since no fallback text is given.
                    /// </summary>
                    public static string returnGlobalCaptureConnectionString()
                    {
                        // Uses the newest row by ID.
                        string sqlcmd = @"SELECT TOP 1 ConnectionString FROM SSCAPTURE.DBO.SSCONNECTIONSTRINGS ORDER BY ID DESC";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd);
                    }
                    public static string returnGlobalSearchVersion()
                    {
                        // The newest Version row whose value is not 'VSS' wins.
                        string sqlcmd = @"SELECT TOP 1 [Value] FROM SSMASTER.DBO.SSINFO WHERE NAME = 'Version' AND [VALUE] <> 'VSS' ORDER BY ID DESC";

                        // returnEmpty is left false, so both an empty result and a failed query
                        // come back as null and show the fallback text.
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd) ?? "No Version Found.";

                    }
                    /// <summary>
                    /// Same rule as returnGlobalSearchVersion, applied to the SSCAPTURE info table,
                    /// with the same fallback on no row or failure.
                    /// </summary>
                    public static string returnGlobalCaptureVersion()
                    {
                        string sqlcmd = @"SELECT TOP 1 [Value] FROM SSCAPTURE.DBO.SSINFO WHERE NAME = 'Version' AND [VALUE] <> 'VSS' ORDER BY ID DESC";

                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd) ?? "No Version Found.";

                    }


                    /// <summary>
                    /// runSQLQueryReturnValueInt already turns a SqlException into 0, so this catch
                    /// matters for other failures, such as a malformed connection string; every one
                    /// of them reads as absent.
                    /// </summary>
                    public static bool globalSearchPresent()
                    {
                        try
                        {
                            // Any failure, including no rights on sys.databases, reads as absent.
                            string query = "SELECT COUNT(*) FROM MASTER.SYS.DATABASES WHERE NAME = 'SSMASTER'";

                            int count = Data.SQL.runSQLQueryReturnValueInt(query);

                            // Database names are unique on a server, so count is 0 or 1 here.
                            if (count > 0)

                                return true;
                            else
                                return false;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    public static bool globalCapturePresent()
                    {
                        try
                        {
                            string query = "SELECT COUNT(*) FROM MASTER.SYS.DATABASES WHERE NAME = 'SSCAPTURE'";

                            int count = Data.SQL.runSQLQueryReturnValueInt(query);

                            if (count > 0)

                                return true;
                            else
                                return false;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }

                    /// <summary>
                    /// Unlike the two presence checks above, this has no try, so a failure other
                    /// than SqlException reaches the caller. A SqlException still reads as 0 and so
                    /// as false.
                    /// </summary>
                    public static bool SQLScriptingPresent()
                    {
                        // The doubled percent signs are legal in LIKE and act as a single
                        // wildcard, so this is any name containing DATACACHE.
                        string query = "SELECT COUNT(*) FROM MASTER.SYS.DATABASES WHERE NAME LIKE '%%DATACACHE%%'";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);

                        if (count > 0)
                            return true;
                        else
                            return false;
                    }

                    /// <summary>
                    /// A failed query returns 0 just like an empty inbox table, because the helper
                    /// swallows SQL errors.
                    /// </summary>
                    public static int inboxCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSMASTER.DBO.SSINBOXES";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    public static int groupCount()
                    {
                        // In SSCONNECTIONS, TYPE 0 rows are groups and TYPE 1 rows are users; see
                        // also the expansion in getTotalSecuredUserCount.
                        string query = "SELECT COUNT(*) FROM SSMASTER.DBO.SSCONNECTIONS WHERE [TYPE] = '0' ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Counts TYPE 1 rows, the user entries. Rows with any type other than 0 or 1
                    /// are counted by neither this nor groupCount.
                    /// </summary>
                    public static int userCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSMASTER.DBO.SSCONNECTIONS WHERE [TYPE] = '1' ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Returns the InstallDirectory value, or null when the row is missing or the
                    /// query fails. The file-count methods below append fixed subfolder names to
                    /// it.
                    /// </summary>
                    public static string returnInstallLocation()
                    {
                        string query = "SELECT TOP 1 [Value] FROM SSMASTER.DBO.SSSYSTEM WHERE [Description] = 'InstallDirectory' ";

                        return Data.SQL.runSQLQueryReturnValueString(query);
                    }

                    /// <summary>
                    /// Same SSSYSTEM lookup keyed by Description; returns null when no row has
                    /// DefaultAPIPath. The two methods after it differ only in the Description they
                    /// ask for.
                    /// </summary>
                    public static string returnWebAPIDirectoryLocation()
                    {
                        string query = "SELECT TOP 1 [Value] FROM SSMASTER.DBO.SSSYSTEM WHERE [Description] = 'DefaultAPIPath' ";

                        return Data.SQL.runSQLQueryReturnValueString(query);
                    }

                    public static string returnWebRESTDirectoryLocation()
                    {
                        string query = "SELECT TOP 1 [Value] FROM SSMASTER.DBO.SSSYSTEM WHERE [Description] = 'DefaultRESTPath' ";

                        return Data.SQL.runSQLQueryReturnValueString(query);
                    }

                    public static string returnCaptureWorkflowLocation()
                    {
                        string query = "SELECT TOP 1 [Value] FROM SSMASTER.DBO.SSSYSTEM WHERE [Description] = 'CaptureWorkflowPath' ";

                        return Data.SQL.runSQLQueryReturnValueString(query);
                    }

                    /// <summary>
                    /// Counts *.xmol files directly inside the \99 subfolder of the install
                    /// directory and returns the count as text; a missing folder gives "0".
                    /// Subfolders are not searched.
                    /// </summary>
                    public static string getCWFCount()
                    {
                        string installLocation = returnInstallLocation();

                        // A null install location gives the path "\99", which is relative to the
                        // current drive's root.
                        if (Directory.Exists(installLocation + @"\99"))
                        {
                            return Directory.GetFiles(installLocation + @"\99", "*.xmol", SearchOption.TopDirectoryOnly).Length.ToString();
                        }
                        else
                        {
                            return "0";

                        }
                    }

                    /// <summary>
                    /// Same approach for *.pdf files in the KAOS subfolder, but returns an int
                    /// rather than text. Because the pattern's extension has three letters,
                    /// GetFiles also matches longer extensions that begin with pdf.
                    /// </summary>
                    public static int getFrevvoCount()
                    {
                        string installLocation = returnInstallLocation();

                        if (Directory.Exists(installLocation + @"\KAOS"))
                        {
                            return Directory.GetFiles(installLocation + @"\KAOS", "*.pdf", SearchOption.TopDirectoryOnly).Length;
                        }
                        else
                        {
                            return 0;

                        }
                    }

                    /// <summary>
                    /// Counts *.xml files at the top of the \13 subfolder and returns text, "0"
                    /// when the folder is missing. As with the pdf count, longer extensions
                    /// starting with xml also match.
                    /// </summary>
                    public static string getCWFTemplateCount()
                    {
                        string installLocation = returnInstallLocation();

                        if (Directory.Exists(installLocation + @"\13"))
                        {
                            return Directory.GetFiles(installLocation + @"\13", "*.xml", SearchOption.TopDirectoryOnly).Length.ToString();
                        }
                        else
                        {
                            return "0";

                        }
                    }

                    /// <summary>
                    /// Returns an int. It reads the same KAOS folder as getFrevvoCount, so both
                    /// depend on returnInstallLocation giving the right directory.
                    /// </summary>
                    public static int getWebFormsMappingCount()
                    {
                        string installLocation = returnInstallLocation();

                        if (Directory.Exists(installLocation + @"\KAOS"))
                        {
                            // Unlike the pdf count, mapping files are searched in all subfolders.
                            return Directory.GetFiles(installLocation + @"\KAOS", "*.cfg", SearchOption.AllDirectories).Length;
                        }
                        else
                        {
                            return 0;

                        }
                    }


                }

                /// <summary>
                /// Content-database queries. Most use unqualified table names such as SSARCHIVES
                /// and SSFIELDS, so they run against whatever database the current connection
                /// string names. Callers point it at a content database first, as
                /// getArchiveImagePathDetails does for each stored database in turn. The nested
                /// classes are plain row holders filled by the list methods.
                /// </summary>
                public class GlobalSearch
                {
                    /// <summary>
                    /// One row per archive and distinct file path, carrying the archive's fields
                    /// and the name of the database it came from.
                    /// </summary>
                    public class S9ArchivePaths
                    {
                        public string dbName { get; set; }
                        public string archiveName { get; set; }
                        public int archiveID { get; set; }
                        public string basePath { get; set; }
                        public int ParentID { get; set; }
                        public string imagePath { get; set; }
                    }

                    /// <summary>
                    /// ID, Name and Path come from SSINBOXES; fileCount is computed from the disk
                    /// by inboxList.
                    /// </summary>
                    public class inboxDetails
                    {
                        public string Name { get; set; }
                        public int ID { get; set; }

                        public string Path { get; set; }

                        public int fileCount { get; set; }
                    }

                    /// <summary>
                    /// FullText is true when the archive's FULLTEXTPATH holds non-blank text.
                    /// </summary>
                    public class archiveDetails
                    {
                        public string Name { get; set; }
                        public int ID { get; set; }
                        public string basePath { get; set; }
                        public int ParentID { get; set; }
                        public bool FullText { get; set; }
                    }

                    /// <summary>
                    /// Type follows the SSCONNECTIONS codes that groupCount and userCount use, 0
                    /// for a group and 1 for a user. Active is kept as the raw integer from the
                    /// row.
                    /// </summary>
                    public class databaseUsers
                    {

                        public string GroupOrUserName { get; set; }
                        public string DBName { get; set; }
                        public int DBID { get; set; }

                        public int Type { get; set; }

                        public int Active { get; set; }
                    }

                    /// <summary>
                    /// IDs are kept as text, exactly as ToString gives them from the joined rows.
                    /// </summary>
                    public class archiveFieldDetails
                    {
                        public string archiveName { get; set; }
                        public string archiveID { get; set; }

                        public string fieldName { get; set; }
                        public string fieldID { get; set; }

                    }

                    /// <summary>
                    /// ArchiveID and ArchiveName describe the archive that owns the workflow; the
                    /// bool flags are copied from the workflow row's columns by wxcList.
                    /// </summary>
                    public class WXCWorkflowDetails
                    {
                        public string ArchiveID { get; set; }
                        public string ArchiveName { get; set; }

                        public string WFName { get; set; }
                        public string WFDescription { get; set; }
                        public bool SystemWorkflow { get; set; }
                        public bool MoveArchive { get; set; }
                        public bool EmailNotifications { get; set; }
                        public bool setFields { get; set; }
                        public bool checkPoint { get; set; }

                        public bool CSVExport { get; set; }

                    }

                    /// <summary>
                    /// fieldType holds the type name chosen by the CASE in listFields, or "" for
                    /// other codes; fieldList holds the list name or "".
                    /// </summary>
                    public class fieldDetails
                    {
                        public string fieldID { get; set; }
                        public string fieldName{ get; set; }
                        public string fieldType { get; set; }
                        public string fieldLength { get; set; }
                        public string fieldList { get; set; }
                    }




                    /// <summary>
                    /// LIKE with no wildcard acts as an equality test under the column's collation.
                    /// Example: 12,800 pages times 8 is 102,400 KB, and integer division by 1000
                    /// gives 102. ExecuteScalar reads only the first row, and a missing table gives
                    /// no row and so null.
                    /// </summary>
                    public static string returnssAuditSize()
                    {
                        // The page count is multiplied by 8 KB and divided by 1000, not 1024, so
                        // this is close to MB. The integer comes back as its text.
                        string sqlcmd = @"SELECT SUM(a.total_pages) * 8 / 1000 AS TotalSpaceMB FROM sys.tables t INNER JOIN sys.indexes i ON t.object_id = i.object_id INNER JOIN sys.partitions p ON i.object_id = p.object_id AND i.index_id = p.index_id INNER JOIN sys.allocation_units a ON p.partition_id = a.container_id LEFT OUTER JOIN sys.schemas s ON t.schema_id = s.schema_id WHERE t.Name LIKE 'ssaudit' AND t.is_ms_shipped = 0 AND i.object_id > 255 GROUP BY t.Name, s.Name, p.Rows ORDER BY t.Name; ";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd);
                    }

                    public static long archiveStoragePathsSize()
                    {
                        // Relies on the shared connection pointing at a database that has
                        // SSARCHIVES. A failed query gives no tables, and so a size of 0.
                        Dictionary<int, string> tableNames = Data.SQL.runSQLQueryReturnValueStringMultirow("SELECT 'SSARCHIVE' + CAST(IID AS VARCHAR) FROM SSARCHIVES");


                        List<string> filePathsList = new List<string> { };
                        // Each archive table costs one more query, so n archives take n + 1 round
                        // trips before any disk work starts.
                        foreach (string table in tableNames.Values)
                        {
                            // Each archive table is read by a generated name; paths that repeat
                            // across archives are counted once, so shared folders are not summed
                            // twice.
                            Dictionary<int, string> filePaths = Data.SQL.runSQLQueryReturnValueStringMultirow("SELECT DISTINCT FILEPATH FROM [" + table + @"] ");

                            foreach (var path in filePaths.Values)
                            {
                                if (!filePathsList.Contains(path))
                                {
                                    filePathsList.Add(path);
                                }
                            }
                        }

                        // The total is in bytes, built from FileInfo.Length values summed by
                        // GetDirectorySize.
                        long totalSize = 0;
                        foreach (string path in filePathsList)
                        {
                            totalSize += GetDirectorySize(path);
                        }
                        return totalSize;
                    }

                    /// <summary>
                    /// Same as archiveStoragePathsSize for one archive table, named by appending
                    /// the ID to SSARCHIVE. Example: ID "12" reads [SSARCHIVE12]. A missing table
                    /// makes the helper return an empty dictionary, so the size is 0.
                    /// </summary>
                    public static long archiveStoragePathsSizeByID(string archiveID)
                    {

                        List<string> filePathsList = new List<string> { };

                        // "]" is doubled so the ID stays inside the bracketed identifier. A null
                        // ID gives the table name "SSARCHIVE".
                        Dictionary<int, string> filePaths = Data.SQL.runSQLQueryReturnValueStringMultirow("SELECT DISTINCT FILEPATH FROM [SSARCHIVE" + archiveID?.Replace("]", "]]") + @"] ");

                        foreach (var path in filePaths.Values)
                        {
                            if (!filePathsList.Contains(path))
                            {
                                filePathsList.Add(path);
                            }
                        }

                        long totalSize = 0;
                        foreach (string path in filePathsList)
                        {
                            totalSize += GetDirectorySize(path);
                        }
                        return totalSize;
                    }

                    /// <summary>
                    /// Private helper shared by both storage-size methods; the result is in bytes.
                    /// </summary>
                    static long GetDirectorySize(string folderPath)
                    {
                        if (Directory.Exists(folderPath))
                        {
                            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                            // Sums every file under the folder recursively. A folder that cannot
                            // be read throws out of the whole size calculation; paths that do not
                            // exist add 0.
                            return directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length);
                        }

                        return 0;
                    }

                    /// <summary>
                    /// CONCAT with an empty string never yields NULL, so the string helper always
                    /// receives text. Data and log files in sys.database_files are added together.
                    /// </summary>
                    public static string getSQLDatabaseSize()
                    {
                        // size is in 8 KB pages, so size*8/1024 gives MB. Example: 1280 pages
                        // gives 10.00. Only the current database's files are counted.
                        string sqlcmd = @"SELECT CONCAT(CAST(SUM(CAST( (size * 8.0/1024) AS DECIMAL(15,2))) AS VARCHAR(20)),'') AS [database_size] FROM sys.database_files;";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd);
                    }

                    /// <summary>
                    /// Covers every index row in the current database, including heaps with
                    /// index_id 0 and system tables, so it reports all used pages rather than only
                    /// secondary indexes. Example: an inner sum of 640,000 KB divided by 1000 gives
                    /// 640.
                    /// </summary>
                    public static string getSQLIndexSize()
                    {
                        // The used pages times 8 give KB; dividing by 1000 gives about MB as an
                        // integer, which comes back as its text.
                        string sqlcmd = @"SELECT SUM(Indexsize) / 1000 AS INDEXINMB FROM (SELECT OBJECT_SCHEMA_NAME(i.OBJECT_ID) AS SchemaName, OBJECT_NAME(i.OBJECT_ID) AS TableName, i.name AS IndexName, i.index_id AS IndexID,8 * SUM(a.used_pages) AS Indexsize FROM sys.indexes AS i JOIN sys.partitions AS p ON p.OBJECT_ID = i.OBJECT_ID AND p.index_id = i.index_id JOIN sys.allocation_units AS a ON a.container_id = p.partition_id GROUP BY i.OBJECT_ID,i.index_id,i.name) INDEXSIZE";
                        return Data.SQL.runSQLQueryReturnValueString(sqlcmd);
                    }

                    /// <summary>
                    /// Counts archives in the current database; 0 also stands for a failed query.
                    /// </summary>
                    public static int archiveCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSARCHIVES";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Counts rows of SSFIELDS in the current database; a failure also gives 0.
                    /// </summary>
                    public static int documentCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSFIELDS";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// archiveid is an int, so its text is only digits and perhaps a minus sign and
                    /// cannot end the quoted literal.
                    /// </summary>
                    public static int documentCountByArchive(int archiveid)
                    {
                        string query = "SELECT COUNT(*) FROM [SSFIELDS] WHERE ARCHIVEID = '" + archiveid.ToString() + @"' ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Counts ssCatalog rows in the current database, the same table
                    /// GlobalSearch.listFields reads.
                    /// </summary>
                    public static int fieldCount()
                    {
                        string query = "SELECT COUNT(*) FROM ssCatalog";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Ordered by name. Duplicate names are kept, because the helper keys rows by
                    /// position, not by value.
                    /// </summary>
                    public static List<string> fieldList()
                    {
                        string query = "SELECT NAME FROM [ssCatalog] ORDER BY NAME";

                        return Data.SQL.runSQLQueryReturnValueStringMultirow(query).Values.ToList();
                    }

                    public static int searchCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSSEARCHES";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// No ORDER BY, so names come back in whatever order the server chooses; an
                    /// unknown archive ID gives an empty list.
                    /// </summary>
                    public static List<string> searchListByArchive(int archiveid)
                    {
                        string query = "SELECT NAME FROM [SSSEARCHES] WHERE ARCHIVEID = '" + archiveid.ToString() + @"' ";

                        return Data.SQL.runSQLQueryReturnValueStringMultirow(query).Values.ToList();
                    }

                    public static int tableFieldCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSTABLEFIELDS";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// LEN ignores trailing spaces, so a value of only spaces measures 0 and lands
                    /// in nonABLCount. A NULL ExternalAssembly fails both tests, so ABLCount plus
                    /// nonABLCount can be less than the row count.
                    /// </summary>
                    public static int ABLCount()
                    {
                        string query = "SELECT COUNT(*) FROM [ssList] WHERE LEN(ExternalAssembly) > 0";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }
                    /// <summary>
                    /// Counts rows in ssDataXCSource in the current database.
                    /// </summary>
                    public static int DXCCount()
                    {
                        string query = "SELECT COUNT(*) FROM [ssDataXCSource]";
                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }
                    /// <summary>
                    /// The zero-length side of the ExternalAssembly split; see ABLCount for where
                    /// NULL and all-space values fall.
                    /// </summary>
                    public static int nonABLCount()
                    {
                        string query = "SELECT COUNT(*) FROM [ssList] WHERE LEN(ExternalAssembly) = 0";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Counts every workflow row in SSARCHIVEWORKFLOWS; DWFCountByArchive narrows
                    /// the same table to one archive.
                    /// </summary>
                    public static int DWFCount()
                    {
                        string query = "SELECT COUNT(*) FROM [SSARCHIVEWORKFLOWS] ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// An unknown archive ID gives 0, the same as a failed query.
                    /// </summary>
                    public static int DWFCountByArchive(int archiveid)
                    {
                        string query = "SELECT COUNT(*) FROM [SSARCHIVEWORKFLOWS] WHERE ARCHIVEID = '" + archiveid.ToString() + @"' ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Names from every archive in one list, with no ordering and duplicates kept.
                    /// </summary>
                    public static List<string> DWFList()
                    {

                        return Data.SQL.runSQLQueryReturnValueStringMultirow("SELECT NAME FROM [SSARCHIVEWORKFLOWS]").Values.ToList();
                    }

                    public static List<string> DWFListByArchive(int archiveid)
                    {

                        return Data.SQL.runSQLQueryReturnValueStringMultirow("SELECT NAME FROM [SSARCHIVEWORKFLOWS] WHERE ARCHIVEID = '" + archiveid.ToString() + @"' ").Values.ToList();
                    }
                    /// <summary>
                    /// Instance method. For each database it points the shared connection at that
                    /// database's string and leaves it there after returning, so later queries hit
                    /// the last database.
                    /// </summary>
                    public List<S9ArchivePaths> getArchiveImagePathDetails()
                    {
                        // The ID list and the later lookups use SSMASTER three-part names, so
                        // after the first switch they keep working only while each stored
                        // connection string points at the server that holds SSMASTER.
                        Dictionary<int, string> dbIDList = S9.Analysis.Configuration.returnDatabaseIDs();
                        List<S9ArchivePaths> returnList = new List<S9ArchivePaths> { };

                        foreach (KeyValuePair<int, string> pair in dbIDList)
                        {

                            string connString = S9.Analysis.Configuration.returnConnectionStringByID(pair.Value);
                            // A null or empty string from the lookup makes getSQLSettings fall
                            // back to the app-config string, so that pass reads the default
                            // database instead.
                            Data.SQL.getSQLSettings(connString);
                            // The name is looked up after the switch and is used only to label the
                            // rows.
                            string dbName = S9.Analysis.Configuration.returnDatabaseNameByID(pair.Value);


                            // archiveList reads SSARCHIVES from the database just selected,
                            // ordered by ParentID.
                            List<archiveDetails> archives = archiveList();

                            foreach (archiveDetails archive in archives)
                            {
                                // Every distinct FILEPATH becomes its own entry, so an archive
                                // with three paths gives three S9ArchivePaths rows.
                                string sqlcmd = "SELECT DISTINCT FILEPATH FROM SSARCHIVE" + archive.ID;
                                // archive.ID is an int, so the table name is SSARCHIVE followed by
                                // digits. A missing table gives an empty dictionary and no rows
                                // for that archive.
                                Dictionary<int, string> archivePaths = Data.SQL.runSQLQueryReturnValueStringMultirow(sqlcmd);

                                foreach (var path in archivePaths)
                                {
                                    S9ArchivePaths archivePath = new S9ArchivePaths();
                                    archivePath.archiveID = archive.ID;
                                    archivePath.archiveName = archive.Name;
                                    archivePath.basePath = archive.basePath;
                                    archivePath.dbName = dbName;
                                    archivePath.ParentID = archive.ParentID;
                                    archivePath.imagePath = path.Value;

                                    returnList.Add(archivePath);
                                }
                            }


                        }

                        // Rows come out grouped by database ID, then by archive ParentID, then in
                        // the order the server returned the paths.
                        return returnList;
                    }

                    /// <summary>
                    /// Reads inboxes from SSMASTER by three-part name and counts the files on disk
                    /// in each inbox path.
                    /// </summary>
                    public static List<inboxDetails> inboxList()
                    {
                        string sqlcmd = @"SELECT IID, NAME, PATH FROM SSMASTER.dbo.[SSINBOXES] ORDER BY IID";
                        // A failed query gives an empty table and so an empty list, not an
                        // exception.
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<inboxDetails> inboxes = new List<inboxDetails>();

                        foreach (DataRow row in dt.Rows)
                        {
                            inboxDetails inbox = new inboxDetails();
                            // Convert.ToInt32 throws on a NULL IID; NAME and PATH use ToString,
                            // which turns NULL into "".
                            inbox.ID = Convert.ToInt32(row["IID"]);
                            inbox.Name = row["NAME"].ToString();
                            inbox.Path = row["PATH"].ToString();
                            // Directory.Exists returns false for "" and for unreachable paths, so
                            // those inboxes report 0 files.
                            if (Directory.Exists(inbox.Path))
                            {
                                // Counts only top-level files, not those in subfolders.
                                inbox.fileCount = Directory.GetFiles(inbox.Path).Count();
                            }
                            else
                            {
                                inbox.fileCount = 0;
                            }
                            inboxes.Add(inbox);
                        }

                        return inboxes;
                    }

                    public static List<archiveDetails> archiveList()
                    {
                        // FULLTEXTPRESENT is the text TRUE or FALSE so that Convert.ToBoolean can
                        // parse it. A NULL PARENTID makes Convert.ToInt32 throw.
                        string sqlcmd = @"SELECT IID, NAME, PARENTID, BASEPATH, CASE WHEN LEN(LTRIM(FULLTEXTPATH)) > 0  THEN 'TRUE' ELSE 'FALSE' END AS FULLTEXTPRESENT FROM [SSARCHIVES] ORDER BY PARENTID";
                        // A failed query gives an empty table and so an empty list.
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<archiveDetails> archives = new List<archiveDetails>();

                        foreach (DataRow row in dt.Rows)
                        {
                            archiveDetails archive = new archiveDetails();
                            archive.ID = Convert.ToInt32(row["IID"]);
                            archive.Name = row["NAME"].ToString();
                            archive.ParentID = Convert.ToInt32(row["PARENTID"]);
                            archive.basePath = row["BASEPATH"].ToString();
                            // Convert.ToBoolean parses "TRUE" and "FALSE" without regard to case.
                            archive.FullText = Convert.ToBoolean(row["FULLTEXTPRESENT"]);
                            archives.Add(archive);
                        }

                        return archives;
                    }

                    /// <summary>
                    /// Lists the group and user entries tied to one stored connection, joined by
                    /// connection name. DBID is an int, so its text is only digits and a possible
                    /// minus sign.
                    /// </summary>
                    public static List<databaseUsers> databaseSecuredUsers(int DBID)
                    {
                        // DISTINCT applies to the whole row, so the same group name under two
                        // connection IDs appears twice.
                        string sqlcmd = @"SELECT DISTINCT SSC.IID AS CONNECTIONID, GROUPNAME, CONNECTIONNAME, TYPE, ACTIVE FROM [SSMASTER].[DBO].[SSCONNECTIONS] SSC JOIN [SSMASTER].[DBO].[SSCONNECTIONSTRINGS] SSCS ON SSCS.[NAME] = SSC.CONNECTIONNAME WHERE SSCS.ID = " + DBID.ToString();
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<databaseUsers> dbUsers = new List<databaseUsers>();

                        // A conversion failure on one row stops the loop; rows added before it are
                        // still returned, and the error is logged.
                        try
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                databaseUsers dbUser = new databaseUsers();
                                dbUser.DBID = DBID;
                                dbUser.DBName = row["CONNECTIONNAME"].ToString();
                                dbUser.GroupOrUserName = row["GROUPNAME"].ToString();
                                dbUser.Type = Convert.ToInt32(row["TYPE"]);
                                dbUser.Active = Convert.ToInt32(row["ACTIVE"]);

                                dbUsers.Add(dbUser);

                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.catchExceptions(ex);
                        }

                        return dbUsers;
                    }

                    /// <summary>
                    /// Counts distinct names across all stored connections, expanding Type 0
                    /// entries into their domain members.
                    /// </summary>
                    public static int getTotalSecuredUserCount()
                    {
                        string sqlcmd = @"SELECT DISTINCT SSC.IID AS CONNECTIONID, GROUPNAME, CONNECTIONNAME, TYPE, ACTIVE FROM [SSMASTER].[DBO].[SSCONNECTIONS] SSC JOIN [SSMASTER].[DBO].[SSCONNECTIONSTRINGS] SSCS ON SSCS.[NAME] = SSC.CONNECTIONNAME";
                        // Same join as databaseSecuredUsers without the ID filter, so the entries
                        // of every connection are read.
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<databaseUsers> dbUsers = new List<databaseUsers>();
                        // Holds each counted name once, compared as exact strings.
                        List<string> users = new List<string>();

                        try
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                databaseUsers dbUser = new databaseUsers();
                                dbUser.DBName = row["CONNECTIONNAME"].ToString();
                                dbUser.GroupOrUserName = row["GROUPNAME"].ToString();
                                dbUser.Type = Convert.ToInt32(row["TYPE"]);
                                dbUser.Active = Convert.ToInt32(row["ACTIVE"]);

                                dbUsers.Add(dbUser);

                                // Type 0 rows are groups and are expanded through the domain;
                                // every other type is counted as a single user. Names are removed
                                // as duplicates, so a user in several groups counts once.
                                if (dbUser.Type == 0)
                                {
                                    // A group not found in the domain makes FindByIdentity return
                                    // null; the exception goes to the catch, which returns 0 for
                                    // the whole count.
                                    using (PrincipalContext context = new PrincipalContext(ContextType.Domain))
                                    using (GroupPrincipal group = GroupPrincipal.FindByIdentity(context, dbUser.GroupOrUserName))
                                        group.Members.ToList().ForEach(member =>
                                    {
                                        // Members lists direct members only; a nested group
                                        // appears as one entry under its own name rather than
                                        // being expanded. On a machine outside a domain the
                                        // PrincipalContext constructor throws, which the catch
                                        // also turns into 0.
                                        if (!users.Contains(member.Name))
                                        {
                                            users.Add(member.Name);

                                        }
                                    });

                                }
                                else
                                {
                                    // Entries of any type other than 0 are counted by their stored
                                    // name, so someone listed directly and also through a group
                                    // counts once only when both names are the same string.
                                    if (!users.Contains(dbUser.GroupOrUserName))
                                    {
                                        users.Add(dbUser.GroupOrUserName);

                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                            Logging.catchExceptions(ex);
                            return 0;
                        }

                        // Count() on the list gives the number of distinct names gathered.
                        return users.Count();
                    }

                    /// <summary>
                    /// Inner joins leave out archives that have no fields, and field links whose
                    /// archive or catalog row is missing.
                    /// </summary>
                    public static List<archiveFieldDetails> archiveFieldList()
                    {
                        //Select all archives and corresponding fields and return

                        string sqlcmd = @"SELECT SSA.IID AS ARCHIVEID, SSA.NAME AS ARCHIVENAME, SSC.IID AS FIELDID, SSC.NAME AS FIELDNAME FROM SSARCHIVEFIELDS SSAF JOIN SSARCHIVES SSA ON SSAF.ARCHIVEID = SSA.IID JOIN SSCATALOG SSC ON SSAF.FIELDID = SSC.IID";
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<archiveFieldDetails> archiveFields = new List<archiveFieldDetails>();

                        try
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                archiveFieldDetails archiveField = new archiveFieldDetails();
                                archiveField.archiveID = row["ARCHIVEID"].ToString();
                                archiveField.archiveName = row["ARCHIVENAME"].ToString();
                                archiveField.fieldID = row["FIELDID"].ToString();
                                archiveField.fieldName = row["FIELDNAME"].ToString();

                                archiveFields.Add(archiveField);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.catchExceptions(ex);
                        }

                        return archiveFields;
                    }

                    public static List<fieldDetails> listFields()
                    {
                        // Codes 1 to 4 map to type names and any other code gives NULL, which
                        // ToString turns into "". A LISTID of 0 is turned into NULL so that no
                        // list is looked up.
                        string sqlcmd = @"SELECT IID AS FIELDID, NAME, CASE WHEN DATATYPE = 1 THEN 'CHARACTER' WHEN DATATYPE = 2 THEN 'NUMERIC' WHEN DATATYPE = 3 THEN 'DATETIME' WHEN DATATYPE = 4 THEN 'DECIMAL' ELSE NULL END AS DATATYPE, SIZE, CASE WHEN NULLIF(LISTID,0) > 0 THEN (SELECT TOP 1 NAME FROM SSLIST WHERE IID = NULLIF(LISTID,0)) ELSE '' END AS LISTNAME FROM SSCATALOG   ";
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<fieldDetails> fields = new List<fieldDetails>();

                        foreach (DataRow row in dt.Rows)
                        {
                            fieldDetails field = new fieldDetails();
                            field.fieldID = row["FIELDID"].ToString();
                            field.fieldName = row["NAME"].ToString();
                            field.fieldType = row["DATATYPE"].ToString();
                            // A DataRow lookup falls back to a case-insensitive match, so "Size"
                            // finds the SIZE column.
                            field.fieldLength = row["Size"].ToString();
                            // LISTNAME is "" when LISTID is 0, NULL or negative, and NULL when
                            // LISTID points at no SSLIST row, which ToString also turns into "".
                            field.fieldList = row["LISTNAME"].ToString();
                            fields.Add(field);
                        }

                        return fields;
                    }

                    public static List<WXCWorkflowDetails> wxcList()
                    {
                        // SSA.IID is the archive ID; NAME comes from SSARCHIVES. A NULL in any
                        // flag column makes Convert.ToBoolean throw on DBNull.
                        string sqlcmd = @"SELECT SSA.IID, WFNAME, WFDESCRIPTION, SSA.[NAME], ISSYSTEMWORKFLOW, MOVETOARCHIVE, NOTIFYUSER AS EMAILPRESENT, SETFIELDS, HASCHECKCRITERIA, CSVEXPORT FROM [SSARCHIVEWORKFLOWS] SSAF JOIN SSARCHIVES SSA ON SSA.IID = SSAF.ARCHIVEID ORDER BY ARCHIVEID, SSAF.IID ";
                        // A failed query gives an empty table and so an empty list. Rows arrive
                        // grouped by archive, then in workflow ID order.
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<WXCWorkflowDetails> workflows = new List<WXCWorkflowDetails>();

                        foreach (DataRow row in dt.Rows)
                        {
                            WXCWorkflowDetails workflow = new WXCWorkflowDetails();
                            workflow.ArchiveID = row["IID"].ToString();
                            workflow.ArchiveName = row["NAME"].ToString();
                            workflow.WFName = row["WFNAME"].ToString();
                            workflow.WFDescription = row["WFDESCRIPTION"].ToString();
                            workflow.SystemWorkflow = Convert.ToBoolean(row["ISSYSTEMWORKFLOW"]);
                            workflow.MoveArchive = Convert.ToBoolean(row["MOVETOARCHIVE"]);
                            workflow.EmailNotifications = Convert.ToBoolean(row["EMAILPRESENT"]);
                            workflow.setFields = Convert.ToBoolean(row["SETFIELDS"]);
                            workflow.checkPoint = Convert.ToBoolean(row["HASCHECKCRITERIA"]);
                            workflow.CSVExport = Convert.ToBoolean(row["CSVEXPORT"]);
                            workflows.Add(workflow);
                        }

                        return workflows;
                    }

                }



                /// <summary>
                /// Capture-side data. SQL lookups use SSCAPTURE three-part names, and the form and
                /// workflow methods read the GlobalForms and WorkflowEngine databases through the
                /// shared Data.MongoDB.dbClient, so initalizeMongoDBClient has to run first when
                /// the server is not the default local one.
                /// </summary>
                public class GlobalCapture
                {

                    public class fieldDetails
                    {
                        public string fieldID { get; set; }
                        public string fieldName { get; set; }
                        public string fieldType { get; set; }

                        public string fieldLength { get; set; }
                    }

                    /// <summary>
                    /// Same type mapping as GlobalSearch.listFields, read from SSCAPTURE and
                    /// without the list name; unknown type codes give "".
                    /// </summary>
                    public static List<fieldDetails> listFields()
                    {
                        string sqlcmd = @"SELECT IID AS FIELDID, NAME, CASE WHEN DATATYPE = 1 THEN 'CHARACTER' WHEN DATATYPE = 2 THEN 'NUMERIC' WHEN DATATYPE = 3 THEN 'DATETIME' WHEN DATATYPE = 4 THEN 'DECIMAL' ELSE NULL END AS DATATYPE, SIZE FROM SSCAPTURE.DBO.SSCATALOG   ";
                        DataTable dt = Data.SQL.executeReader(sqlcmd);
                        List<fieldDetails> fields = new List<fieldDetails>();

                        foreach (DataRow row in dt.Rows)
                        {
                            fieldDetails field = new fieldDetails();
                            field.fieldID = row["FIELDID"].ToString();
                            field.fieldName = row["NAME"].ToString();
                            field.fieldType = row["DATATYPE"].ToString();
                            field.fieldLength = row["Size"].ToString();
                            fields.Add(field);
                        }

                        return fields;
                    }
                    /// <summary>
                    /// Target for the projected form documents; each projected field needs a
                    /// property of the same name and a fitting type.
                    /// </summary>
                    public class form
                    {
                        public string title { get; set; }

                        public string path { get; set; }
                        public string name { get; set; }
                        public string type { get; set; }
                        public double deleted { get; set; }

                        public DateTime created { get; set; }

                        public DateTime modified { get; set; }
                        public ObjectId _id { get; set; }

                    }
                    /// <summary>
                    /// Lists forms that are not marked deleted and not tagged hidden, each
                    /// deserialized into form.
                    /// </summary>
                    public static List<form> listGF()
                    {
                        // Connect to the GlobalForms database
                        var database = Data.MongoDB.dbClient.GetDatabase("GlobalForms");
                        var collection = database.GetCollection<BsonDocument>("forms");

                        // Define the filter
                        var filter = Builders<BsonDocument>.Filter.Empty;
                        // An Eq test against BSON null matches both a null "deleted" and a missing
                        // field, so only forms never marked deleted are kept.
                        var keyAndOrKeyNotExistFilter = Builders<BsonDocument>.Filter.Eq("deleted", BsonNull.Value);

                        // Combine the filters using &= operator
                        filter &= keyAndOrKeyNotExistFilter;

                        // Ne on an array field drops any form whose tags contain "hidden"; forms
                        // with no tags field still match.
                        var filter2 = Builders<BsonDocument>.Filter.Ne("tags", "hidden");

                        // &= joins the filters with AND, so a form must pass both tests.
                        filter &= filter2;

                        // Fetch Project Fields and return to Query
                        var projection = "{_id: 1, title: 1, type: 1, created: 1, modified: 1, name: 1, path: 1}";
                        // The projection text is parsed as a JSON document; ToList runs the query
                        // and loads every matching form into memory at once.
                        var formslist = collection.Find(filter).Project(projection).ToList();

                        List<form> returnForm = new List<form> { };

                        foreach (var form in formslist)
                        {
                            // The projection leaves out "deleted", so form.deleted keeps its
                            // default of 0. The deserializer fails on any projected field the form
                            // class does not declare.
                            form returnValue = BsonSerializer.Deserialize<form>(form);
                            returnForm.Add(returnValue);
                        }
                        return returnForm;
                    }

                    /// <summary>
                    /// Containers for a workflow document and for one node pulled out of its Nodes
                    /// document.
                    /// </summary>
                    public class workflowInfo
                    {
                        /// <summary>
                        /// Deserialized straight from projected workflow documents. Nodes stays a
                        /// raw BsonDocument whose values are the node documents, and Properties a
                        /// raw BsonArray, so their shapes are not checked here. Missing int fields
                        /// default to 0.
                        /// </summary>
                        public class workflow
                        {
                            public ObjectId _id { get; set; }
                            public string Name { get; set; }
                            public bool Published { get; set; }
                            public int Type { get; set; }

                            public int DBID { get; set; }
                            public int GSPortalID { get; set; }

                            public DateTime SaveDate { get; set; }

                            public string Description { get; set; }

                            public BsonDocument Nodes { get; set; }

                            public BsonArray Properties { get; set; }
                            public string SVG { get; set; }
                        }

                        /// <summary>
                        /// One node flattened by the node-listing methods below: NodeType comes
                        /// from the node's _t field and NodeTitle from its Text field.
                        /// </summary>
                        public class Nodes
                        {
                            public string NodeType { get; set; }
                            public string Title { get; set; }
                            public string Key { get; set; }

                            public string Description { get; set; }
                            public string ServerPath { get; set; }

                            public string NodeTitle { get; set; }
                        }
                    }
                    /// <summary>
                    /// A workflow with no DBID field deserializes with DBID 0, so it is listed
                    /// here. A field whose stored type does not fit its property makes Deserialize
                    /// throw and stops the whole call.
                    /// </summary>
                    public static List<workflowInfo.workflow> listGCWorkflows()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");

                        // Find takes an empty document, so all workflows are fetched and the DBID
                        // test below does the selecting.
                        var projection = "{_id: 1, Name: 1, Published: 1, Type: 1, DBID: 1, GSPortalID: 1, SaveDate: 1, Description: 1, Nodes: 1, Properties: 1, SVG: 1}";


                        // Every workflow is fetched and deserialized before filtering, so the cost
                        // grows with the whole collection.
                        var workflowDocuments = collection.Find(new BsonDocument()).Project(projection).ToList();



                        List<workflowInfo.workflow> returnWorkflow = new List<workflowInfo.workflow> { };

                        foreach (var workflowDocument in workflowDocuments)
                        {
                            workflowInfo.workflow returnValue = BsonSerializer.Deserialize<workflowInfo.workflow>(workflowDocument);

                            // DBID 0 picks workflows not tied to a database. listGAWorkflows keeps
                            // DBID > 0 instead, so the two lists never overlap.
                            if (returnValue.DBID == 0)
                            {
                                returnWorkflow.Add(returnValue);
                            }
                        }
                        return returnWorkflow;
                    }

                    /// <summary>
                    /// Documents without DBID read as 0 and are left out here.
                    /// </summary>
                    public static List<workflowInfo.workflow> listGAWorkflows()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");

                        // The selection is by DBID > 0, not by Type.
                        var projection = "{_id: 1, Name: 1, Published: 1, Type: 1, DBID: 1, GSPortalID: 1, SaveDate: 1, Description: 1, Nodes: 1, Properties: 1, SVG: 1}";


                        var workflowDocuments = collection.Find(new BsonDocument()).Project(projection).ToList();



                        List<workflowInfo.workflow> returnWorkflow = new List<workflowInfo.workflow> { };

                        foreach (var workflowDocument in workflowDocuments)
                        {
                            workflowInfo.workflow returnValue = BsonSerializer.Deserialize<workflowInfo.workflow>(workflowDocument);

                            if (returnValue.DBID > 0)
                            {
                                returnWorkflow.Add(returnValue);
                            }
                        }
                        return returnWorkflow;
                    }

                    /// <summary>
                    /// Passing 0 returns the same workflows as listGCWorkflows; a DBID that no
                    /// workflow has gives an empty list.
                    /// </summary>
                    public static List<workflowInfo.workflow> listGAWorkflowsByDB(int DBID)
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");

                        // Only the DBID match below filters the results.
                        var projection = "{_id: 1, Name: 1, Published: 1, Type: 1, DBID: 1, GSPortalID: 1, SaveDate: 1, Description: 1, Nodes: 1, Properties: 1, SVG:1}";


                        var workflowDocuments = collection.Find(new BsonDocument()).Project(projection).ToList();



                        List<workflowInfo.workflow> returnWorkflow = new List<workflowInfo.workflow> { };

                        foreach (var workflowDocument in workflowDocuments)
                        {
                            workflowInfo.workflow returnValue = BsonSerializer.Deserialize<workflowInfo.workflow>(workflowDocument);

                            if (returnValue.DBID == DBID)
                            {
                                returnWorkflow.Add(returnValue);
                            }
                        }
                        return returnWorkflow;
                    }

                    /// <summary>
                    /// Flattens the nodes of Type 0 workflows. The projection leaves out SVG, which
                    /// then stays null on the deserialized object.
                    /// </summary>
                    public static List<workflowInfo.Nodes> returnGAWorkflowNodes()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");

                        var projection = "{_id: 1, Name: 1, Published: 1, Type: 1, DBID: 1, GSPortalID: 1, SaveDate: 1, Description: 1, Nodes: 1, Properties: 1}";


                        var workflowDocuments = collection.Find(new BsonDocument()).Project(projection).ToList();

                        List<workflowInfo.Nodes> returnWorkflow = new List<workflowInfo.Nodes> { };

                        foreach (var workflowDocument in workflowDocuments)
                        {
                            workflowInfo.workflow returnValue = BsonSerializer.Deserialize<workflowInfo.workflow>(workflowDocument);
                            // A workflow with no Nodes field deserializes to null here, and the
                            // foreach below then throws.
                            BsonDocument nodes = returnValue.Nodes;

                            // The Type test happens here because the query fetches all workflows.
                            // A node without Title, _t, Description or Key keeps null in that
                            // property, as in returnGCWorkflowNodes.
                            if (returnValue.Type == 0)
                            {

                                // Each element of Nodes must itself be a document, or
                                // AsBsonDocument throws.
                                foreach (var element in nodes)
                                {
                                    var nodeDocument = element.Value.AsBsonDocument;

                                    workflowInfo.Nodes nodeInfo = new workflowInfo.Nodes();

                                    // BsonValue.ToString gives a string's text as it is; a nested
                                    // document or array comes back in its JSON-like text form.
                                    nodeInfo.Title = (nodeDocument.GetValue("Title", null))?.ToString();
                                    nodeInfo.NodeType = (nodeDocument.GetValue("_t", null))?.ToString();
                                    nodeInfo.Description = (nodeDocument.GetValue("Description", null))?.ToString();
                                    nodeInfo.Key = (nodeDocument.GetValue("Key", null))?.ToString();

                                    returnWorkflow.Add(nodeInfo);
                                }
                            }


                        }
                        return returnWorkflow;
                    }

                    /// <summary>
                    /// Flattens the nodes of Type 1 workflows and, unlike the Type 0 version, also
                    /// fills ServerPath and NodeTitle.
                    /// </summary>
                    public static List<workflowInfo.Nodes> returnGCWorkflowNodes()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");


                        var projection = "{_id: 1, Name: 1, Published: 1, Type: 1, DBID: 1, GSPortalID: 1, SaveDate: 1, Description: 1, Nodes: 1, Properties: 1}";


                        var workflowDocuments = collection.Find(new BsonDocument()).Project(projection).ToList();

                        List<workflowInfo.Nodes> returnWorkflow = new List<workflowInfo.Nodes> { };

                        foreach (var workflowDocument in workflowDocuments)
                        {
                            workflowInfo.workflow returnValue = BsonSerializer.Deserialize<workflowInfo.workflow>(workflowDocument);
                            BsonDocument nodes = returnValue.Nodes;

                            if (returnValue.Type == 1)
                            {

                                // Type is checked before Nodes is read, so only Type 1 workflows
                                // need a Nodes document here.
                                foreach (var element in nodes)
                                {
                                    var nodeDocument = element.Value.AsBsonDocument;

                                    workflowInfo.Nodes nodeInfo = new workflowInfo.Nodes();


                                    // Missing keys are checked first, so a node without one of
                                    // these fields keeps null in that property instead of
                                    // throwing.
                                    if (nodeDocument.Contains("Title"))
                                        nodeInfo.Title = (nodeDocument.GetValue("Title", null)).ToString();
                                    if (nodeDocument.Contains("_t"))
                                        nodeInfo.NodeType = (nodeDocument.GetValue("_t", null)).ToString();
                                    if (nodeDocument.Contains("Description"))
                                        nodeInfo.Description = (nodeDocument.GetValue("Description", null)).ToString();
                                    if (nodeDocument.Contains("Key"))
                                        nodeInfo.Key = (nodeDocument.GetValue("Key", null)).ToString();
                                    // ServerPath and Text are read only by this method and
                                    // returnWorkflowNodes.
                                    if (nodeDocument.Contains("ServerPath"))
                                        nodeInfo.ServerPath = (nodeDocument.GetValue("ServerPath", null)).ToString();
                                    if (nodeDocument.Contains("Text"))
                                        nodeInfo.NodeTitle = (nodeDocument.GetValue("Text", null)).ToString();

                                    returnWorkflow.Add(nodeInfo);
                                }
                            }


                        }
                        return returnWorkflow;
                    }

                    /// <summary>
                    /// Gathers nodes from every workflow whatever its Type.
                    /// </summary>
                    public static List<workflowInfo.Nodes> returnWorkflowNodes()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");


                        var projection = "{_id: 1, Name: 1, Published: 1, Type: 1, DBID: 1, GSPortalID: 1, SaveDate: 1, Description: 1, Nodes: 1, Properties: 1}";


                        var workflowDocuments = collection.Find(new BsonDocument()).Project(projection).ToList();

                        List<workflowInfo.Nodes> returnWorkflow = new List<workflowInfo.Nodes> { };

                        foreach (var workflowDocument in workflowDocuments)
                        {
                            workflowInfo.workflow returnValue = BsonSerializer.Deserialize<workflowInfo.workflow>(workflowDocument);
                            BsonDocument nodes = returnValue.Nodes;



                            // With no Type test, every workflow must have a Nodes document. Nodes
                            // come out workflow by workflow in server order, then in each Nodes
                            // document's key order.
                            foreach (var element in nodes)
                            {
                                var nodeDocument = element.Value.AsBsonDocument;

                                workflowInfo.Nodes nodeInfo = new workflowInfo.Nodes();


                                if (nodeDocument.Contains("Title"))
                                    nodeInfo.Title = (nodeDocument.GetValue("Title", null)).ToString();
                                if (nodeDocument.Contains("_t"))
                                    nodeInfo.NodeType = (nodeDocument.GetValue("_t", null)).ToString();
                                if (nodeDocument.Contains("Description"))
                                    nodeInfo.Description = (nodeDocument.GetValue("Description", null)).ToString();
                                if (nodeDocument.Contains("Key"))
                                    nodeInfo.Key = (nodeDocument.GetValue("Key", null)).ToString();
                                if (nodeDocument.Contains("ServerPath"))
                                    nodeInfo.ServerPath = (nodeDocument.GetValue("ServerPath", null)).ToString();
                                if (nodeDocument.Contains("Text"))
                                    nodeInfo.NodeTitle = (nodeDocument.GetValue("Text", null)).ToString();

                                returnWorkflow.Add(nodeInfo);
                            }



                        }
                        return returnWorkflow;
                    }

                    /// <summary>
                    /// Counts by Type 0 on the server, while listGAWorkflows selects by DBID, so
                    /// this count and that list's length can differ.
                    /// </summary>
                    public static int countGAWorkflows()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");

                        var filter = Builders<BsonDocument>.Filter.Eq("Type", 0);

                        // Unlike the list methods, the counts do filter on Type on the server.
                        int returnValue = Convert.ToInt32(collection.Find(filter).Count());


                        return returnValue;
                    }

                    /// <summary>
                    /// Type 1 counterpart of countGAWorkflows; listGCWorkflows selects by DBID 0
                    /// instead.
                    /// </summary>
                    public static int countGCWorkflows()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("workflows");

                        var filter = Builders<BsonDocument>.Filter.Eq("Type", 1);
                        // Count returns a long, and Convert.ToInt32 throws OverflowException past
                        // int.MaxValue.
                        int returnValue = Convert.ToInt32(collection.Find(filter).Count());


                        return returnValue;
                    }

                    /// <summary>
                    /// MongoDB compares numbers across types, so a Status stored as 2 or 2.0 both
                    /// match status 2, while a string "2" does not.
                    /// </summary>
                    public static int countProcesses(int status = 0)
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("processes");

                        // Matches only when Status equals the given int exactly; the default 0
                        // counts status-0 processes.
                        var filter = Builders<BsonDocument>.Filter.Eq("Status", status);
                        int returnValue = Convert.ToInt32(collection.Find(filter).Count());


                        return returnValue;
                    }

                    public static int countProcessesNotComplete()
                    {
                        // Connect to the WorkflowEngine database
                        var database = Data.MongoDB.dbClient.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("processes");

                        // Counts every process whose Status is not 4, including documents with no
                        // Status field.
                        var filter = Builders<BsonDocument>.Filter.Ne("Status", 4);
                        int returnValue = Convert.ToInt32(collection.Find(filter).Count());


                        return returnValue;
                    }

                    /// <summary>
                    /// Opens its own client from the argument instead of using the shared dbClient.
                    /// </summary>
                    public static Dictionary<string, int> getDocumentCountsByMonth(string connectionString)
                    {
                        // Initialize MongoDB client
                        var client = new MongoClient(connectionString);
                        // Only processes with FirstAccessed pass the match. $year and $month read
                        // that value in UTC and need a date, so a stored string makes the server
                        // reject the aggregation.
                        var database = client.GetDatabase("WorkflowEngine");
                        var collection = database.GetCollection<BsonDocument>("processes");

                        // Simplify the aggregation pipeline to return year and month as separate fields
                        var pipeline = collection.Aggregate()
                            .Match(Builders<BsonDocument>.Filter.Exists("FirstAccessed", true))
                            .Project(new BsonDocument
                            {
                    { "Year", new BsonDocument("$year", "$FirstAccessed") },
                    { "Month", new BsonDocument("$month", "$FirstAccessed") }
                            })
                            .Group(new BsonDocument
                            {
                    { "_id", new BsonDocument
                        {
                            { "Year", "$Year" },
                            { "Month", "$Month" }
                        }
                    },
                    { "Count", new BsonDocument("$sum", 1) }
                            })
                            .Sort(new BsonDocument("_id", 1));

                        // Process the results manually in the C# code
                        var result = new Dictionary<string, int>();
                        // ToEnumerable runs the pipeline and streams the grouped results, one
                        // document per year and month that has at least one process.
                        foreach (var doc in pipeline.ToEnumerable())
                        {
                            var idDoc = doc["_id"].AsBsonDocument;
                            // $year, $month and $sum of 1 return int32, so these AsInt32 reads
                            // match the pipeline's types.
                            var year = idDoc["Year"].AsInt32;
                            var month = idDoc["Month"].AsInt32;
                            // Year 2023 and month 4 give the key "2023-04". The zero pad makes
                            // keys sort the same as text and as dates, and the ascending _id sort
                            // keeps the dictionary in time order.
                            var key = $"{year}-{month:D2}"; // Format as "yyyy-MM"
                            // Each key comes from one $group bucket, so no entry is overwritten;
                            // months with no processes are absent rather than 0.
                            result[key] = doc["Count"].AsInt32;
                        }

                        return result;
                    }


                    /// <summary>
                    /// Counts OCR template rows in SSCAPTURE; 0 also on failure.
                    /// </summary>
                    public static int templateCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSCAPTURE.DBO.[OCRTEMPLATES] ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// Counts SSCAPTURE catalog rows, the capture counterpart of
                    /// GlobalSearch.fieldCount.
                    /// </summary>
                    public static int fieldCount()
                    {
                        string query = "SELECT COUNT(*) FROM SSCAPTURE.DBO.[SSCATALOG] ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    /// <summary>
                    /// No ORDER BY here, unlike GlobalSearch.fieldList, so the order is the
                    /// server's.
                    /// </summary>
                    public static List<string> fieldList()
                    {
                        string query = "SELECT NAME FROM SSCAPTURE.DBO.[ssCatalog]";

                        return Data.SQL.runSQLQueryReturnValueStringMultirow(query).Values.ToList();
                    }

                    /// <summary>
                    /// Counts GCE allocation rows, while countGCCores sums their COUNT column; two
                    /// rows with COUNT 4 and 8 give 2 here and 12 there.
                    /// </summary>
                    public static int countGCEngines()
                    {
                        string query = "SELECT COUNT(*) FROM SSCAPTURE.DBO.LicenseAllocations WHERE LicenseType = 'GCE' ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }

                    public static int countGCCores()
                    {
                        // SUM over no matching rows returns NULL, which runSQLQueryReturnValueInt
                        // gives as 0.
                        string query = "SELECT SUM([COUNT]) AS RETURNVALUE FROM SSCAPTURE.DBO.LICENSEALLOCATIONS WHERE LICENSETYPE = 'GCE' ";

                        int count = Data.SQL.runSQLQueryReturnValueInt(query);
                        return count;
                    }
                }
            }
        }

        /// <summary>
        /// Connection plumbing: a shared MongoDB client, and static SQL helpers that read one
        /// process-wide connection string.
        /// </summary>
        public class Data
        {
            public Data() { }
            /// <summary>
            /// Static holder of the MongoDB client used by every GlobalCapture workflow and form
            /// method.
            /// </summary>
            public class MongoDB
            {

                /// <summary>
                /// Default client for a local server on the standard port. initalizeMongoDBClient
                /// replaces it, and every workflow and form query reads this field.
                /// </summary>
                public static global::MongoDB.Driver.MongoClient dbClient = new global::MongoDB.Driver.MongoClient("mongodb://localhost:27017");

                /// <summary>
                /// Trims, then URL-encodes, so characters such as @, : and / in a password are sent
                /// as %40, %3A and %2F instead of acting as URI separators. Example: " p@ss word "
                /// becomes "p%40ss+word", the space turning into "+".
                /// </summary>
                public static string URISafe(string input)
                {
                    // Throws on null input because of Trim.
                    input = input.Trim();
                    input = System.Net.WebUtility.UrlEncode(input);

                    return input;
                }

                /// <summary>
                /// The credentialed form is used only when a user name or password is given. The
                /// user name is put in the URI without encoding; only the password is URL-encoded.
                /// </summary>
                public static string initalizeMongoDBClient(string serverName = "localhost", int port = 27017, string password = "", string userName = "")
                {
                    try
                    {
                        // The plain URI is used only when both are empty; a user name with no
                        // password, or the reverse, takes the credentialed branch.
                        if (String.IsNullOrEmpty(userName) && String.IsNullOrEmpty(password))
                        {
                            // The driver's constructor parses the URI but does not connect, so an
                            // unreachable server usually shows up at the first query rather than
                            // in this catch.
                            dbClient = new global::MongoDB.Driver.MongoClient("mongodb://" + serverName + ":" + port.ToString());
                            // The URI is rebuilt for the return value, matching what the client
                            // was given.
                            return ("mongodb://" + serverName + ":" + port.ToString());
                        }
                        else
                        {
                            dbClient = new global::MongoDB.Driver.MongoClient("mongodb://" + userName + ":" + URISafe(password) + "@" + serverName + ":" + port.ToString() + "/?authMechanism=SCRAM-SHA-1&authSource=admin");
                            return ("mongodb://" + userName + ":" + URISafe(password) + "@" + serverName + ":" + port.ToString() + "/?authMechanism=SCRAM-SHA-1&authSource=admin");
                        }

                    }
                    catch (Exception ex)
                    {
                        // This first message names only the server and port, with no credentials.
                        Logging.catchExceptions("Could not initalize connection to MongoDB, check the service is running and try again.  Connection was made to: mongodb://" + serverName + ":" + port.ToString());
                        Logging.catchExceptions(ex);

                        // The extra message, with the password masked, is logged only when both
                        // user name and password are set.
                        if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
                        {
                            Logging.catchExceptions("Connection to MongoDB was not made with the following connection string: mongodb://" + userName + ":*****@" + serverName + ":" + port.ToString() + "/?authMechanism=SCRAM-SHA-1&authSource=admin, an error occured.");
                            Logging.catchExceptions(ex);
                        }
                        // A failure while building the client ends the application; the null
                        // return only reaches the caller if Exit returns first.
                        Application.Exit();
                        return null;
                    }
                }

                /// <summary>
                /// ListDatabases contacts the server, so an unreachable MongoDB fails here; each
                /// document carries a database's name and size fields.
                /// </summary>
                public static List<BsonDocument> listMongoDatabases()
                {
                    return dbClient.ListDatabases().ToList();
                }
                /// <summary>
                /// GetDatabase only returns a handle that is thrown away, so this call changes no
                /// state.
                /// </summary>
                public static void setMongoDatabase(string databaseName)
                {
                    dbClient.GetDatabase(databaseName);
                }




            }

            /// <summary>
            /// SQL Server access. Most helpers connect with SQLServerSettings.SQLServer, while
            /// testSqlConnection takes its own string.
            /// </summary>
            public class SQL
            {



                /// <summary>
                /// Process-wide state: SQLServer is the connection string, populated marks that
                /// getSQLSettings stored one, and SQLConnection is the single connection opened by
                /// openSQLConnection and disposed by closeSQLConnection. Calls must not overlap,
                /// since each query helper replaces and then disposes this one field.
                /// </summary>
                public static class SQLServerSettings
                {
                    public static string SQLServer;

                    public static bool populated;

                    public static SqlConnection SQLConnection;
                }



                /// <summary>
                /// SqlDataSourceEnumerator broadcasts on the local network and lists instances that
                /// answer, so it can take several seconds and lists only servers that respond.
                /// </summary>
                public static List<string> getSQLServers()
                {
                    List<string> servers = new List<string>();

                    foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                    {
                        string serverName = row["ServerName"].ToString();
                        string instanceName = row["InstanceName"].ToString();

                        // A default instance has an empty InstanceName and is listed by server
                        // name alone; a named instance becomes "server\instance".
                        if (!String.IsNullOrEmpty(instanceName))
                        {
                            servers.Add(serverName + @"\" + instanceName);
                        }
                        else
                        {
                            servers.Add(serverName);
                        }
                    }
                    return servers;
                }
                /// <summary>
                /// Opens its own connection from SQLServerSettings.SQLServer as it stands, without
                /// the first-use config load the other helpers do.
                /// </summary>
                public static DataTable executeReader(string sqlcmd)
                {
                    // The catch logs the error and returns whatever rows loaded before it, often
                    // an empty table, so callers see no rows rather than an exception.
                    using (SqlConnection connection = new SqlConnection(SQLServerSettings.SQLServer))
                    {
                        DataTable dataTable = new DataTable();
                        try
                        {
                            connection.Open();
                            // No CommandTimeout is set here, so the 30-second default applies
                            // rather than the 300 seconds used by the other helpers.
                            SqlCommand command = new SqlCommand(sqlcmd, connection);
                            SqlDataReader dataReader = command.ExecuteReader();
                            // Load reads every row and column into the table, keeping the columns'
                            // names and types.
                            dataTable.Load(dataReader);

                        }
                        catch (Exception ex)
                        {
                            // The SQL text is logged together with the error.
                            Logging.catchExceptions(ex, sqlcmd);
                        }
                        return dataTable;
                    }

                }

                /// <summary>
                /// Loads the connection string from app config only when nothing has set it yet.
                /// </summary>
                private static void initalizeSQLConnectionSQL()
                {
                    if (!SQLServerSettings.populated)
                        getSQLSettings();
                }

                /// <summary>
                /// Only SqlException is caught; a malformed connection string throws
                /// ArgumentException out of this method.
                /// </summary>
                public static bool testSqlConnection(string connectionString)
                {
                    try
                    {
                        using (var connection = new SqlConnection(connectionString))
                        {
                            // Reaching this line means the server accepted the login and database
                            // in the string; using then closes the connection, and the shared
                            // settings are left untouched.
                            connection.Open();
                            return true;
                        }
                    }
                    catch (SqlException ex)
                    {
                        // The exception's full text is appended to the message.
                        Logging.catchExceptions("SQL Test Failed " + ex);
                        return false;
                    }
                }

                private static void openSQLConnection()
                {
                    if (!SQLServerSettings.populated)
                        getSQLSettings();

                    // Each call replaces the shared connection without disposing the previous one.
                    SQLServerSettings.SQLConnection = new SqlConnection(SQLServerSettings.SQLServer);
                    // Open throws on a bad server or login; each caller's catch and finally deal
                    // with that.
                    SQLServerSettings.SQLConnection.Open();
                }

                private static void closeSQLConnection()
                {
                    // Disposes the shared connection even when it is already closed; a null
                    // connection is allowed by the using statement.
                    using (SQLServerSettings.SQLConnection)
                    {
                        if (SQLServerSettings.SQLConnection != null && SQLServerSettings.SQLConnection.State == ConnectionState.Open)
                        {
                            SQLServerSettings.SQLConnection.Close();
                        }
                    }

                }

                /// <summary>
                /// Parses the current shared connection string; unknown setting names return null.
                /// The match ignores case through ToLower.
                /// </summary>
                public static string getConnectionStringDetails(string settingname)
                {
                    // Example: for "Server=db1;Database=Main;User ID=app", "server" returns "db1",
                    // "database" returns "Main" and "userid" returns "app". A null settingname
                    // throws at ToLower.
                    SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(SQLServerSettings.SQLServer);

                    string serverName = scsb.DataSource;

                    //use these values, or use:
                    string databaseName = scsb.InitialCatalog;
                    string userID = scsb.UserID;
                    string password = scsb.Password;

                    //or just get the entire thing:

                    string connectionString = scsb.ConnectionString; //works since scsb is a SqlConnectionStringBuilder instance.

                    if (settingname.ToLower() == "server")
                        return serverName;

                    if (settingname.ToLower() == "database")
                        return databaseName;

                    if (settingname.ToLower() == "userid")
                        return userID;

                    if (settingname.ToLower() == "password")
                        return password;

                    if (settingname.ToLower() == "connectionstring")
                        return connectionString;

                    return null;
                }




                /// <summary>
                /// A non-empty argument replaces the process-wide connection string that every
                /// later query uses. Without an argument the "sqlConnectionString" app setting is
                /// read. The method always returns false.
                /// </summary>
                public static bool getSQLSettings(string connectionString = null)
                {

                    try
                    {

                        if (!string.IsNullOrEmpty(connectionString))
                        {
                            // Trimming removes surrounding spaces, for example from a value copied
                            // out of a config file.
                            SQLServerSettings.SQLServer = connectionString.Trim();
                            SQLServerSettings.populated = true;

                        }
                        else
                        {
                            // A missing sqlConnectionString key makes AppSettings return null, so
                            // Trim throws and the catch takes over.
                            SQLServerSettings.SQLServer = ConfigurationManager.AppSettings["sqlConnectionString"].Trim();
                            SQLServerSettings.populated = true;
                        }
                    }
                    catch
                    {
                        // The message goes only to the console, not to the log files.
                        Console.WriteLine("Could Not Parse SQL Server Settings, Loading Defaults");
                        // The fallback leaves populated false, so each later
                        // initalizeSQLConnectionSQL call rereads the config.
                        SQLServerSettings.SQLServer = @"Server=localhost;Trusted_Connection=True;";
                    }

                    return false;
                }
                public static void echoSQLConnection()
                {
                    Console.WriteLine("SQL Server : " + SQLServerSettings.SQLServer);
                }

                public static int runSQLQueryReturnValueInt(string query)
                {
                    // Only deadlocks use the retries; see the catch.
                    int retryAttempts = 3; // Number of retry attempts
                    bool queryExecuted = false;

                    // After a deadlock with attempts left, the loop opens a fresh connection and
                    // runs the query again.
                    while (retryAttempts > 0 && !queryExecuted)
                    {
                        try
                        {
                            // The query runs on the shared SQLServerSettings.SQLConnection.
                            openSQLConnection();
                            // Exceptions other than SqlException, such as a FormatException from a
                            // text answer in Convert.ToInt32, are not caught here and reach the
                            // caller after the finally runs.
                            SqlCommand command = new SqlCommand(query, SQLServerSettings.SQLConnection);
                            command.CommandTimeout = 300;
                            // A bigint or decimal answer is converted; NULL (SUM over no
                            // rows) and no row give 0.
                            object scalar = command.ExecuteScalar();
                            int returnValue = scalar is DBNull ? 0 : Convert.ToInt32(scalar);
                            queryExecuted = true; // Query executed successfully

                            return returnValue;
                        }
                        catch (SqlException ex)
                        {
                            // Only error 1205 is retried; the loop runs at most three times and
                            // then returns 0. Every other SqlException returns 0 at once, so a
                            // caller cannot tell a failed query from a true zero count.
                            if (ex.Number == 1205) // Deadlock error code
                            {
                                retryAttempts--; // Decrement the counter
                                if (retryAttempts == 0)
                                {
                                    Logging.catchExceptions(ex, query);
                                    return 0; // All retries exhausted, return default value
                                }
                            }
                            else
                            {
                                Logging.catchExceptions(ex, query);
                                return 0; // Other SQL exception, return default value
                            }
                        }
                        finally
                        {
                            // Runs on every pass, including retries and returns, so the shared
                            // connection is disposed after each attempt.
                            closeSQLConnection();
                        }

                    }

                    return 0; // Default return value if all retries exhausted, try cathc rolls to here
                }

                public static string runSQLQueryReturnValueString(string query, bool returnEmpty = false)
                {
                    try
                    {
                        openSQLConnection();
                        SqlCommand command = new SqlCommand(query, SQLServerSettings.SQLConnection);
                        command.CommandTimeout = 300;
                        // A numeric answer comes back as its text. A NULL answer fails the
                        // cast, the catch logs it, and the method returns null or ""
                        // depending on returnEmpty.
                        object scalar = command.ExecuteScalar();
                        // Value types cover ints, decimals and dates, converted with the current
                        // culture; a COUNT of 5 gives "5". A missing row makes scalar null, and
                        // the cast then returns null.
                        string returnValue = scalar is ValueType ? Convert.ToString(scalar) : (string)scalar;

                        return returnValue;
                    }
                    catch (Exception ex)
                    {
                        Logging.catchExceptions(ex, query);
                        // With returnEmpty set, the "??" fallbacks in the callers never fire on
                        // failure, because "" is not null.
                        if ((returnEmpty))
                        {
                            return "";
                        }
                        else
                        {
                            return null;
                        }

                    }
                    finally
                    {
                        // Disposes the shared connection whether the query worked or not.
                        closeSQLConnection();
                    }
                }

                public static Dictionary<int, string> runSQLQueryReturnValueStringMultirow(string query)
                {
                    // Loads settings from app config on first use. Every other path reads
                    // SQLServerSettings.SQLServer directly, so it can still be null if nothing has
                    // populated it.
                    initalizeSQLConnectionSQL();
                    Dictionary<int, string> returnValue = new Dictionary<int, string> { };
                    int rowCount = 0;
                    try
                    {
                        // Uses its own connection rather than SQLServerSettings.SQLConnection, and
                        // using disposes it even when Read throws.
                        using (SqlConnection connection = new SqlConnection(SQLServerSettings.SQLServer))
                        {
                            SqlCommand command = new SqlCommand(query, connection);
                            connection.Open();
                            command.CommandTimeout = 300;
                            SqlDataReader dataReader = command.ExecuteReader();
                            while (dataReader.Read())
                            {

                                // Keys are row positions starting at 0, so the dictionary keeps
                                // the reader's order and keeps duplicate values. Only column 0 is
                                // read.
                                returnValue.Add(rowCount, dataReader[0].ToString());
                                rowCount++;
                            }


                            connection.Close();

                            return returnValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.catchExceptions(ex, query);
                        // Any failure gives an empty dictionary, so callers that read .Values get
                        // no rows.
                        return new Dictionary<int, string> { };
                    }
                }
                /// <summary>
                /// Runs a statement for its side effects; errors are only logged, so the caller
                /// gets no sign of failure.
                /// </summary>
                public static void runSQLQuery(string query)
                {

                    try
                    {
                        openSQLConnection();
                        SqlCommand command = new SqlCommand(query, SQLServerSettings.SQLConnection);
                        command.CommandTimeout = 300;
                        // ExecuteScalar still runs the whole statement, and any value it returns
                        // is discarded.
                        command.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        Logging.catchExceptions(ex, query);
                    }
                    finally
                    {
                        closeSQLConnection();
                    }
                }

            }
        }

        /// <summary>
        /// Report output; only static members are used.
        /// </summary>
        public class Output
        {
            public Output() { }
            /// <summary>
            /// Builders for HTML fragments. Each returns a string that the caller joins with others
            /// and passes to createHTMLBootstrapReport or createHTMLReport. Arguments are inserted
            /// as they are, so markup inside them renders as markup.
            /// </summary>
            public class HTML
            {
                /// <summary>
                /// chartType must match one of the listed Chart.js type names exactly, case
                /// included, so "Bar" throws ArgumentException. Example: {"A": 3, "B": 5} gives
                /// labels 'A', 'B' and data 3, 5.
                /// </summary>
                public static string generateChartHtml(Dictionary<string, int> chartData, string datasetLabel, string chartType)
                {
                    var validTypes = new HashSet<string> { "line", "bar", "radar", "doughnut", "pie", "polarArea", "bubble", "scatter" };
                    if (!validTypes.Contains(chartType))
                    {
                        throw new ArgumentException("Invalid chart type specified.");
                    }

                    // Seeded from a new GUID, not the clock, so charts built in quick succession
                    // draw their canvas IDs independently.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    // Next(1000, 9999) excludes its upper bound, so IDs run from myChart1000 to
                    // myChart9998.
                    string canvasID = string.Format("myChart{0}", random.Next(1000, 9999));
                    StringBuilder labels = new StringBuilder();
                    StringBuilder data = new StringBuilder();

                    bool first = true;
                    foreach (var item in chartData)
                    {
                        // The first flag keeps the separator off the front, so labels and data
                        // hold the same number of comma-separated entries.
                        if (!first)
                        {
                            labels.Append(", ");
                            data.Append(", ");
                        }
                        // Labels are wrapped in single quotes with no escaping, so a quote in a
                        // key breaks the script.
                        labels.Append("'" + item.Key + "'");
                        // Values are ints, so their text is always a valid JavaScript number.
                        data.Append(item.Value);
                        first = false;
                    }

                    // The output needs Chart.js loaded on the page, as createHTMLBootstrapReport
                    // does. The six colours repeat for any data beyond six entries.
                    return @"
<canvas id='" + canvasID + @"'></canvas>
<script>
var ctx = document.getElementById('" + canvasID + @"').getContext('2d');
var myChart = new Chart(ctx, {
    type: '" + chartType + @"', // Set the type of chart based on the parameter.
    data: {
        labels: [" + labels.ToString() + @"],
        datasets: [{
            label: '" + datasetLabel + @"', // Use the provided label for the dataset.
            data: [" + data.ToString() + @"], // Use the constructed data array.
            backgroundColor: [
                'rgba(255, 99, 132, 0.2)',
                'rgba(54, 162, 235, 0.2)',
                'rgba(255, 206, 86, 0.2)',
                'rgba(75, 192, 192, 0.2)',
                'rgba(153, 102, 255, 0.2)',
                'rgba(255, 159, 64, 0.2)'
            ],
            borderColor: [
                'rgba(255, 99, 132, 1)',
                'rgba(54, 162, 235, 1)',
                'rgba(255, 206, 86, 1)',
                'rgba(75, 192, 192, 1)',
                'rgba(153, 102, 255, 1)',
                'rgba(255, 159, 64, 1)'
            ],
            borderWidth: 1
        }]
    },
    options: {
        scales: {
            x: { beginAtZero: true },
            y: { beginAtZero: true }
        }
    }
});
</script>";
                }


                /// <summary>
                /// Runs query on the given connection string, not the shared one, and draws a
                /// horizontal bar chart with title as the dataset label. Column 0 gives the labels
                /// and column 1 the values.
                /// </summary>
                public static string generateBarChartHtml(string connectionString, string query, string title)
                {
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    string canvasID = string.Format("myChart{0}", random.Next(1000, 9999));
                    // The connection is disposed when the method returns, and the reader closes
                    // with it.
                    using (SqlConnection con = new SqlConnection(connectionString))
                    {
                        using (SqlCommand cmd = new SqlCommand(query, con))
                        {
                            con.Open();
                            SqlDataReader reader = cmd.ExecuteReader();
                            StringBuilder labels = new StringBuilder();
                            StringBuilder data = new StringBuilder();
                            bool first = true;
                            // No rows give empty label and data arrays, and Chart.js then draws an
                            // empty chart.
                            while (reader.Read())
                            {
                                if (!first)
                                {
                                    labels.Append(", ");
                                    data.Append(", ");
                                }
                                // Column 0 must be a non-null string; GetString throws on any
                                // other type. Column 1 is written as text, so it must form a valid
                                // JavaScript number.
                                labels.Append("'" + reader.GetString(0) + "'");
                                data.Append(reader.GetValue(1).ToString());
                                first = false;
                            }

                            string htmlContent = @"
<canvas id='" + canvasID + @"'></canvas>
<script>
var ctx = document.getElementById('" + canvasID + @"').getContext('2d');
var myChart = new Chart(ctx, {
    type: 'bar',
    data: {
        labels: [" + labels.ToString() + @"],
        datasets: [{
            label: '" + title + @"',
            data: [" + data.ToString() + @"],
            backgroundColor: [
                'rgba(255, 99, 132, 0.2)',
                'rgba(54, 162, 235, 0.2)',
                'rgba(255, 206, 86, 0.2)',
                'rgba(75, 192, 192, 0.2)',
                'rgba(153, 102, 255, 0.2)',
                'rgba(255, 159, 64, 0.2)'
            ],
            borderColor: [
                'rgba(255, 99, 132, 1)',
                'rgba(54, 162, 235, 1)',
                'rgba(255, 206, 86, 1)',
                'rgba(75, 192, 192, 1)',
                'rgba(153, 102, 255, 1)',
                'rgba(255, 159, 64, 1)'
            ],
            borderWidth: 1
        }]
    },
    options: {
        indexAxis: 'y', // Horizontal bar chart
        scales: {
            x: {
                beginAtZero: true
            }
        }
    }
});
</script>";
                            return htmlContent;
                        }
                    }
                }

                /// <summary>
                /// The alerts go in before the report body. Bootstrap, jQuery and Chart.js load
                /// from public CDNs, so charts render only when those are reachable.
                /// </summary>
                public static void createHTMLBootstrapReport(string filepath, string html, string alerts = "")
                {
                    // Each head line ends with Environment.NewLine so the saved file stays
                    // readable; the body is written on one line.
                    string htmlcontents = @"<!DOCTYPE html>" + Environment.NewLine
                      + @"<html>" + Environment.NewLine
                      + @"<head><title>Northwind Product Analysis Report</title>" + Environment.NewLine
                      + "<link rel='stylesheet' href='https://maxcdn.bootstrapcdn.com/bootstrap/3.4.1/css/bootstrap.min.css'>" + Environment.NewLine
                      + "<script src='https://ajax.googleapis.com/ajax/libs/jquery/3.6.0/jquery.min.js'></script><script src='https://cdn.jsdelivr.net/npm/chart.js'></script>" + Environment.NewLine
                      + "<script src='https://cdn.jsdelivr.net/npm/popper.js@1.16.1/dist/umd/popper.min.js'></script>" + Environment.NewLine
                      + "<script src='https://maxcdn.bootstrapcdn.com/bootstrap/3.4.1/js/bootstrap.min.js'></script>" + Environment.NewLine
                      + @"</head>" + Environment.NewLine
                      + @"<body><div class='container'><div class='row'><div class='col-1'></div><div class='col-10'>" + alerts + html + @"</div><div class='col-1'></div></body>"
                      + @"</html>";

                    // WriteAllText replaces any existing file and writes UTF-8; the folder must
                    // already exist or it throws.
                    System.IO.File.WriteAllText(filepath, htmlcontents);
                }

                /// <summary>
                /// No head and no scripts, so the chart fragments from this class do not render in
                /// this form; plain markup does.
                /// </summary>
                public static void createHTMLReport(string filepath, string html)
                {


                    string htmlcontents = @"<!DOCTYPE html>" +
                                          @"<html><body>" +
                                          html +
                                          @"</body></html>";

                    System.IO.File.WriteAllText(filepath, htmlcontents);
                }

                /// <summary>
                /// Example: writeHeader("Totals", 2) gives &lt;h2
                /// align=center&gt;Totals&lt;/h2&gt;, and level 7 gives
                /// &lt;h3&gt;Totals&lt;/h3&gt;. The align value is not quoted, so it has to be a
                /// single word.
                /// </summary>
                public static string writeHeader(string message, int headerlevel, string align = "center")
                {
                    // Levels outside 1 to 6 fall back to h3 with no align attribute.
                    if ((headerlevel <= 6) & (headerlevel >= 1))
                    {
                        return @"<h" + headerlevel + " align=" + align + ">" + message + "</h" + headerlevel + ">";
                    }
                    else
                    {
                        return @"<h3>" + message + "</h3>";
                    }


                }

                /// <summary>
                /// Example: writeValuewithLabel("5", "Archives") gives &lt;b&gt;Archives:&lt;/b&gt;
                /// 5&lt;br&gt;.
                /// </summary>
                public static string writeValuewithLabel(string message, string label)
                {
                    return @"<b>" + label + ":</b> " + message + "<br>";
                }

                /// <summary>
                /// Turns null into "" so a missing query result prints nothing.
                /// </summary>
                public static string writeValue(string message)
                {
                    if (message is null)
                        return "";
                    else
                        return message;
                }

                public static string createLineBreak()
                {
                    return "<br>";
                }

                /// <summary>
                /// A non-blank badge is wrapped by createBadge with the danger style and shown
                /// after the title. style picks the panel-style class, and expanded adds the
                /// Bootstrap 3 class "in" so the body starts open.
                /// </summary>
                public static string createCollapsablePanel(string title, string contents, string footer, string badge = "", string style = "default", bool expanded = false)
                {
                    // A null badge throws here because of Trim.
                    if (!string.IsNullOrEmpty(badge.Trim()))
                    {
                        badge = createBadge(badge, "danger");
                    }

                    string openExpanded = "";
                    if (expanded)
                    {
                        openExpanded = " in";
                    }

                    // Random text plus a GUID without dashes gives a unique id, so each panel's
                    // collapse link opens only its own body.
                    String panelID = S9Logic.Ops.getRandomString(10) + S9Logic.Ops.getRandomString(12);

                    // The ID is 22 random letters and digits, an underscore and 32 hex digits, 55
                    // characters in all.
                    panelID = panelID + "_" + System.Guid.NewGuid().ToString().Replace("-", "");

                    return "<div class='panel-group'><div class='panel panel-" + style + "'><div class='panel-heading'><h3 class='panel-title'><a data-toggle='collapse' href='#" + panelID + "'>" + title + "</a> " + badge + "</h3></div><div id='" + panelID + "' class='panel-collapse collapse" + openExpanded + "'><div class='panel-body'>" + contents + "</div><div class='panel-footer'>" + footer + "</div></div></div></div>";
                }

                /// <summary>
                /// Replace removes every occurrence, so the result has no square brackets: "[a]b"
                /// gives "ab". Null input throws.
                /// </summary>
                private static string safeURLCharacters(string input)
                {
                    input = input.Replace("[", "");
                    input = input.Replace("]", "");
                    input = input.Replace("[", "");
                    input = input.Replace("[", "");
                    input = input.Replace("[", "");
                    input = input.Replace("[", "");
                    input = input.Replace("[", "");


                    return input;
                }

                /// <summary>
                /// format is added after "table " in the class, so the default gives class 'table
                /// striped', and null or "" also selects striped. The query runs through
                /// executeReader on the shared connection string, so a failed query looks like an
                /// empty result.
                /// </summary>
                public static string createTableFromQuery(string query, string format = "striped", bool showEmpty = false)
                {
                    if (string.IsNullOrEmpty(format))
                        format = "striped";

                    string tableContents = "";
                    DataTable dataTable = S9Logic.Data.SQL.executeReader(query);

                    // An empty result with showEmpty false skips the header. Only the closing tags
                    // are added, so the caller gets "</tbody></table>" on its own.
                    if ((dataTable.Rows.Count > 0) | showEmpty)
                    {


                        tableContents = tableContents + "<table class='table " + format + @"'><thead><tr>";
                        List<string> columns = new List<string> { };

                        foreach (DataColumn column in dataTable.Columns)
                        {
                            // Header names are written as they are; the row lookup uses trimmed
                            // names, so a column whose name has trailing spaces is not found and
                            // throws.
                            tableContents = tableContents + "<th scope='col'>" + column.ColumnName + "</th>";
                            columns.Add(column.ColumnName.Trim());
                        }

                        tableContents = tableContents + "</tr></thead><tbody>";

                        foreach (DataRow row in dataTable.Rows)
                        {
                            tableContents = tableContents + "<tr>";
                            foreach (var column in columns)
                            {
                                // DBNull prints as nothing, and other values use their ToString.
                                tableContents = tableContents + "<td>" + row[column] + "</td>";
                            }

                            tableContents = tableContents + "</tr>";
                        }

                    }

                    tableContents = tableContents + "</tbody></table>";

                    return tableContents;
                }

                /// <summary>
                /// The leading space lets the badge sit right after text; style picks the
                /// badge-style class.
                /// </summary>
                public static string createBadge(string contents, string style = "primary")
                {
                    return " <span class='badge badge-" + style + "'>" + contents + "</span>";
                }


                /// <summary>
                /// style picks the bg-style background class, and the card text is set white.
                /// </summary>
                public static string createCard(string header, string description, string style = "primary")
                {
                    return "<div class='card text-white bg-" + style + "'><div class='card-body'><h5 class='card-title'>" + header + "</h5><p class='card-text'>" + description + "</p></div></div>";
                }

                /// <summary>
                /// The alert is padded by a line break before and after.
                /// </summary>
                public static string createAlert(string message, string style = "primary")
                {
                    return "<br><div class='alert alert-" + style + "' role='alert'>" + message + "</div><br>";
                }

                /// <summary>
                /// Places the two fragments side by side in equal-width columns.
                /// </summary>
                public static string createtwoColumns(string message, string message2)
                {
                    return "<div class='container'><div class='row'><div class='col'>" + message + "</div><div class='col'>" + message2 + "</div></div>";
                }
            }
        }


        /// <summary>
        /// Writes messages to the console and to text files under a logs folder in the current
        /// directory. Settings come from app config on first use, and one lock serialises file
        /// writes from both writers.
        /// </summary>
        public class Logging
        {
            /// <summary>
            /// One lock guards both log writers. AcquireWriterLock throws after 5 seconds, and the
            /// finally then releases a lock that was never held.
            /// </summary>
            private static ReaderWriterLock exceptionLocker = new ReaderWriterLock();

            /// <summary>
            /// Appends one message to a log file. Example: writeTextFile("done", "run", timeStamp:
            /// true) appends the current time, " - done" and a blank line to logs\run.log under the
            /// current directory.
            /// </summary>
            public static void writeTextFile(string Message, string fileName = "", string filePath = "", bool timeStamp = false)
            {
                if (filePath == "")
                {
                    filePath = Path.Combine(Environment.CurrentDirectory, @"logs");
                }

                if (fileName == "")
                {
                    // The leading backslash joins the name to filePath, which has no trailing
                    // separator.
                    fileName = @"\ErrorLog.log";
                }
                else
                {                    
                    // Any leading backslashes are dropped and exactly one is put back, so "\run"
                    // and "run" both become "\run".
                    fileName = fileName.TrimStart('\\');
                    fileName = @"\" + fileName;

                    int n = fileName.Length;
                    // Adds ".log" unless a dot sits four characters from the end. Example:
                    // "run.txt" is kept and "run" becomes "\run.log". A name shorter than four
                    // characters makes Substring throw, and the outer catch logs that.
                    if (fileName.Substring(n - 4, 1) != ".")
                        fileName = fileName + ".log";

                    // The timestamp only applies when a file name is given.
                    if (timeStamp)
                        Message = DateTime.Now + " - " + Message;

                }

                try
                {
                    string log = filePath + fileName;
                    // CreateDirectory does nothing when the folder already exists.
                    System.IO.Directory.CreateDirectory(filePath);

                    try
                    {
                        exceptionLocker.AcquireWriterLock(5000);
                        // AppendAllLines adds its own line break after the text, so each entry
                        // ends with a blank line; Path.Combine with one argument returns it
                        // unchanged.
                        File.AppendAllLines(System.IO.Path.Combine(log), new[] { Message + "\r\n" });
                    }
                    finally
                    {
                        exceptionLocker.ReleaseWriterLock(); // This releases the lock. Make sure to call this even if there's an exception.
                    }
                }
                catch (Exception ex)
                {
                    // A failure to write is passed on to the exception log, which uses the same
                    // lock.
                    catchExceptions(ex.Message);
                }


            }


            /// <summary>
            /// Prefixes the caller's text, usually the failed SQL, then the exception's message,
            /// source and stack trace run together. Example: "SELECT 1" with the message "Timeout"
            /// gives an entry that starts "SELECT 1 | Timeout".
            /// </summary>
            public static void catchExceptions(Exception ex, string Message)
            {
                catchExceptions(Message + " | " + ex.Message + ex.Source + ex.StackTrace);

            }

            /// <summary>
            /// Filled by getLogging; populated makes catchExceptions read the config only once per
            /// process.
            /// </summary>
            public static class loggingDetails
            {
                public static bool consoleLogging { get; set; }
                public static bool fileLogging { get; set; }
                public static bool messageBoxLogging { get; set; }
                public static int logSeverity { get; set; }

                public static bool populated { get; set; }
            }

            /// <summary>
            /// Convert.ToBoolean(null) is false and Convert.ToInt32(null) is 0, so missing keys
            /// read as off and severity 0. A value such as "yes" throws, and the catch turns on
            /// console and file logging instead. Returns false in every case.
            /// </summary>
            private static bool getLogging()
            {
                try
                {
                    loggingDetails.consoleLogging = Convert.ToBoolean(ConfigurationManager.AppSettings["consoleLogging"]);
                    loggingDetails.fileLogging = Convert.ToBoolean(ConfigurationManager.AppSettings["fileLogging"]);
                    loggingDetails.messageBoxLogging = Convert.ToBoolean(ConfigurationManager.AppSettings["messageBoxLogging"]);
                    loggingDetails.logSeverity = Convert.ToInt32(ConfigurationManager.AppSettings["logSeverity"]);
                    loggingDetails.populated = true;
                }
                catch
                {
                    Console.WriteLine("Could Not Parse Logging Settings, Loading Defaults");
                    loggingDetails.consoleLogging = true;
                    loggingDetails.fileLogging = true;
                    loggingDetails.messageBoxLogging = false;
                    loggingDetails.logSeverity = 0;
                    loggingDetails.populated = true;
                }
                return false;
            }

            /// <summary>
            /// Prints the four logging settings to the console.
            /// </summary>
            private static void echoLogging()
            {
                Console.WriteLine("Console Logging: " + loggingDetails.consoleLogging.ToString());
                Console.WriteLine("File Logging: " + loggingDetails.fileLogging.ToString());
                Console.WriteLine("Message Box Logging: " + loggingDetails.messageBoxLogging.ToString());
                Console.WriteLine("Logging Level: " + loggingDetails.logSeverity.ToString());
            }

            /// <summary>
            /// Message, source and stack trace are joined with no separator before logging.
            /// </summary>
            public static void catchExceptions(Exception ex)
            {
                catchExceptions(ex.Message + ex.Source + ex.StackTrace);
            }

            public static void catchExceptions(string Message)
            {
                // Settings load once; a bad setting turns on console and file logging, and a
                // missing one reads as off.
                if (!loggingDetails.populated)
                    getLogging();

                if (loggingDetails.consoleLogging)
                {
                    // The colour is reset after the line so later console output keeps its normal
                    // colour.
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(Message);
                    Console.ResetColor();
                }

                // With file logging off, nothing touches the disk.
                if (!loggingDetails.fileLogging)
                    return;

                // One timestamp serves both the file name and the entry, so an entry near midnight
                // lands in the file of the day it shows.
                DateTime timeOfError = DateTime.Now;
                // Environment.CurrentDirectory can change at run time, so the logs folder follows
                // the working directory, not the executable's folder.
                string filePath = Path.Combine(Environment.CurrentDirectory, @"logs");

                if (!System.IO.Directory.Exists(filePath))
                    System.IO.Directory.CreateDirectory(filePath);
                // The file name changes daily, for example Exceptions_04152024.log, so each day's
                // exceptions go into their own file.
                filePath = filePath + @"\Exceptions_" + timeOfError.ToString("MMddyyyy") + ".log"; //Text File Name


                try
                {
                    exceptionLocker.AcquireWriterLock(5000);
                    // The time uses DateTime's default text for the current culture; as in
                    // writeTextFile, each entry ends with a blank line.
                    File.AppendAllLines(System.IO.Path.Combine(filePath), new[] { timeOfError + " - " + Message + "\r\n" });
                }
                finally
                {
                    exceptionLocker.ReleaseWriterLock(); // This releases the lock. Make sure to call this even if there's an exception.
                }

            }
        }
    }
}
