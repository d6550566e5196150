/*
 * Plain data classes made only of public fields: connection settings, whose address defaults to
 * the shared constant, a signed-in user, an access request record and an error report.
 */
using Inventrack.helpers;

namespace Inventrack.models {
    internal class AtlasUserCred {
        public string username, password;
    }

    internal class AtlasConnectConfig {
        public string connectionString = AtlasHeplerConstants.connectionString;
        public AtlasUserCred userCred;
    }

    internal class UserSignInfo {
        public string Id, Email, Name, Picture;
    }

    internal class AccessRequestModel {
        public string DateTime, Product, Path, GoogleId, Email, Name, PictureUrl;
    }

    internal class ErrorReport {
        public string Error;
    }
}
