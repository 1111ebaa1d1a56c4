// Stand-in for the loyalty backend: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
CaltaNia.Backend.BackendServer.Create(args).Run();
