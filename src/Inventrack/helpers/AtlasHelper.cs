/*
 * Wraps a MongoDB client that records access requests and error reports and looks up a user's
 * products by email. The constructor puts the credentials into the connection string and sets
 * timeout, TLS and API version before any call. GetCustomerPlanStatus reads the customer record;
 * if none exists, it files an access request through a second helper with registrar credentials
 * and returns null.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System.Security.Authentication;
using Inventrack_Installer.Helper;
using Google.Apis.Auth;
using Inventrack.models;

namespace Inventrack.helpers {
    internal enum CustomerPlanStats {
        Expired,
        Running,
        UnRegistered,
        NotThisProduct
    }

    internal class AtlasHelper {
        MongoClient mongoClient;

        public AtlasHelper(AtlasConnectConfig connectConfig) {
            // Fills the {0} and {1} placeholders with the username and password, which also
            // rewrites connectionString on the caller's config object.
            connectConfig.connectionString = connectConfig.connectionString.Replace("{0}", connectConfig.userCred.username);
            connectConfig.connectionString = connectConfig.connectionString.Replace("{1}", connectConfig.userCred.password);

            MongoClientSettings settings = MongoClientSettings.FromConnectionString(connectConfig.connectionString);
            // These settings are applied before the client is built: a 10-second connect timeout,
            // TLS 1.2 only, and Stable API version 1.
            settings.ConnectTimeout = TimeSpan.FromSeconds(10);
            settings.SslSettings = new SslSettings
            {
                EnabledSslProtocols = SslProtocols.Tls12
            };
            settings.ServerApi = new ServerApi(ServerApiVersion.V1);
            mongoClient = new MongoClient(settings);
        }

        /// <summary>
        /// Inserts one document with the current time, installer version, working directory and the
        /// signed-in user's Google details.
        /// </summary>
        public async Task MakeAccessRequest(UserSignInfo user) {
            await mongoClient.GetDatabase(AtlasHeplerConstants.databaseName).GetCollection<AccessRequestModel>(AtlasHeplerConstants.AccessRequestCollection).InsertOneAsync(new AccessRequestModel() {
                DateTime = DateTimeTools.GetCurrentDateTimeString(),
                Product = $"Inventrack Installer V{UtilityTools.InstallerVersion}",
                Path = Directory.GetCurrentDirectory(),
                GoogleId = user.Id,
                Email = user.Email,
                Name = user.Name,
                PictureUrl = user.Picture,
            });
        }

        public async Task<int> ReportAppError(ErrorReport errorReport) {
            if (errorReport == null) {
                return 0;
            }
            // Errors over 10000 characters are not stored, so a return of 0 means nothing was
            // inserted; otherwise the return is the stored error's length.
            if (errorReport.Error.Length > 10000) {
                return 0;
            }
            await mongoClient.GetDatabase(AtlasHeplerConstants.databaseName).GetCollection<ErrorReport>(AtlasHeplerConstants.ErrorLogCollection).InsertOneAsync(errorReport);
            return errorReport.Error.Length;
        }

        public async Task<String[]> GetCustomerPlanStatus(UserSignInfo userSignInfo) {
            // Get The Database
            var database = mongoClient.GetDatabase(AtlasHeplerConstants.databaseName);
            // Get The Collection
            var collection = database.GetCollection<BsonDocument>(AtlasHeplerConstants.CustomerAccessRecordCollection);

            // Filter the records by the user's email
            var filter = Builders<BsonDocument>.Filter.Eq("Email", userSignInfo.Email);

            // Fetch the first matching document
            BsonDocument document =  await collection.Find(filter).FirstOrDefaultAsync();
            // With no record for this email, any failure while filing the access request is
            // swallowed, and null is returned either way.
            if (document == null) {
                try {
                    AtlasHelper atlasHelper = new AtlasHelper(new AtlasConnectConfig() {
                        userCred = AtlasHeplerConstants.AccessRegistrar
                    });

                    await atlasHelper.MakeAccessRequest(userSignInfo);

                }
                catch {

                }
                return null;

            }
            // The Products value is read as text and split on commas, so "A,B" yields ["A","B"].
            return document.GetValue("Products").ToString().Split(",");
        }
    }
}
