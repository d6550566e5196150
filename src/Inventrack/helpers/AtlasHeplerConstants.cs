/*
 * Holds the MongoDB address, database name and collection names that AtlasHelper callers and the
 * tests share, plus one shared credential object.
 */
using Inventrack.models;

namespace Inventrack.helpers {
    internal static class AtlasHeplerConstants {
        public const string connectionString = "mongodb://127.0.0.1:27017";
        public const string databaseName = "Inventrack";
        public const string AccessRequestCollection = "AccessRequests";
        public const string ErrorLogCollection = "ErrorLogs";
        public const string CustomerAccessRecordCollection = "CustomerAccessRecords";
        /// <summary>
        /// Its username and password fields are left null here, and every caller that uses this
        /// field shares the one instance.
        /// </summary>
        public static readonly AtlasUserCred AccessRegistrar = new AtlasUserCred();
    }
}
