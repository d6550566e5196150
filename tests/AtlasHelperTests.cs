/*
 * Checks AtlasHelper against a MongoDB server reachable at the shared connection string, writing
 * and reading the same database and collections it uses. Each test seeds or inspects data through
 * its own client and then compares it with the helper's results. Data is never cleaned up between
 * tests, so they stay apart by using a fresh email address.
 */
using Inventrack.helpers;
using Inventrack.models;
using Inventrack_Installer.Helper;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;
using static Inventrack.helpers.AtlasHeplerConstants;

namespace Inventrack.Tests {
    public class AtlasHelperTests {
        readonly AtlasHelper atlasHelper = new AtlasHelper(new AtlasConnectConfig { userCred = AccessRegistrar });
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own random
        /// address and cannot see records left by other tests.
        /// </summary>
        readonly string email = Guid.NewGuid() + "@example.com";

        /// <summary>
        /// Opens a new client on each call with Stable API version 1, independent of the helper's
        /// own connection.
        /// </summary>
        static IMongoCollection<BsonDocument> Collection(string name) {
            var settings = MongoClientSettings.FromConnectionString(connectionString);
            settings.ServerApi = new ServerApi(ServerApiVersion.V1);
            return new MongoClient(settings).GetDatabase(databaseName).GetCollection<BsonDocument>(name);
        }

        [Fact]
        public async Task PlanOfAStoredRecordIsSplitOnCommas() {
            await Collection(CustomerAccessRecordCollection).InsertOneAsync(new BsonDocument { { "Email", email }, { "Products", "A, B" } });
            // "A, B" becomes "A" and " B": the list is split on commas without trimming spaces.
            Assert.Equal(new[] { "A", " B" }, await atlasHelper.GetCustomerPlanStatus(new UserSignInfo { Email = email }));
        }

        [Fact]
        public async Task UnknownEmailHasNoPlanAndFilesAnAccessRequest() {
            Assert.Null(await atlasHelper.GetCustomerPlanStatus(new UserSignInfo { Id = "id", Email = email, Name = "name", Picture = "url" }));
            // SingleAsync fails unless exactly one request was filed for this address.
            var request = await Collection(AccessRequestCollection).Find(new BsonDocument("Email", email)).SingleAsync();
            // The first stored value is skipped; the rest must match in this order: the versioned
            // product label, the working directory, then the user's Id, Email, Name and Picture.
            Assert.Equal(new BsonValue[] { $"Inventrack Installer V{UtilityTools.InstallerVersion}", Directory.GetCurrentDirectory(), "id", email, "name", "url" }, request.Values.Skip(1));
        }

        [Fact]
        public async Task ErrorReportIsStoredUpToTenThousandCharacters() {
            var errorLog = Collection(ErrorLogCollection);
            // longest has exactly 10000 characters and tooLong has 10001; starting from the unique
            // email keeps these Error values apart from other runs.
            string longest = email.PadRight(10000, 'x'), tooLong = longest + "x";
            Assert.Equal(10000, await atlasHelper.ReportAppError(new ErrorReport { Error = longest }));
            Assert.Equal(0, await atlasHelper.ReportAppError(new ErrorReport { Error = tooLong }));
            // Both an over-long error and a null report return 0, and the checks below show that
            // only the 10000-character text was stored.
            Assert.Equal(0, await atlasHelper.ReportAppError(null));
            Assert.Single(await errorLog.Find(new BsonDocument("Error", longest)).ToListAsync());
            Assert.Empty(await errorLog.Find(new BsonDocument("Error", tooLong)).ToListAsync());
        }
    }
}
