// Runs AtlasHelper's jobs:
// dotnet run example/Example.cs -- EMAIL "ERROR TEXT"
#:project ../src/Inventrack.csproj
using Inventrack.helpers;
using Inventrack.models;

// args[0] supplies the email and args[1] the error text; both must be given, or indexing args
// throws.
var user = new UserSignInfo { Id = "example-id", Email = args[0], Name = "Example User", Picture = "https://example.com/picture.png" };
var atlasHelper = new AtlasHelper(new AtlasConnectConfig { userCred = AtlasHeplerConstants.AccessRegistrar });
var products = await atlasHelper.GetCustomerPlanStatus(user);
// A null result means no plan; otherwise each product is printed in quotes, so leading spaces kept
// from the stored list stay visible.
Console.WriteLine(products == null ? $"{args[0]} has no plan" : string.Join(" ", products.Select(p => $"\"{p}\"")));
Console.WriteLine(await atlasHelper.ReportAppError(new ErrorReport { Error = args[1] }));
