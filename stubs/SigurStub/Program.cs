// Stand-in for Sigur's REST server, for tests and the example: `dotnet run -- --urls http://127.0.0.1:5080`.
using SigurStub;

var url = new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "http://127.0.0.1:5080";
await SigurStubServer.Create(url).RunAsync();
