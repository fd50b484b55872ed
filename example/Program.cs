/*
 * Builds the infrastructure services on the given database, seeds it, then tries to sign in with
 * the given username and password and prints the outcome; exits 2 on a wrong argument count, 1 on
 * failed sign-in, 0 on success.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Infrastructure;
using DentalClinic.Infrastructure.Data;
using Microsoft.Extensions.DependencyInjection;

if (args.Length != 3)
{
    Console.WriteLine("Usage: dotnet run --project example -- <database path> <username> <password>");
    return 2;
}

// The database path is made absolute against the current directory before it reaches the
// infrastructure.
using var services = new ServiceCollection().AddInfrastructure(Path.GetFullPath(args[0])).BuildServiceProvider();
using var scope = services.CreateScope();
await DbSeeder.SeedAsync(scope.ServiceProvider.GetRequiredService<AppDbContext>());

var user = await scope.ServiceProvider.GetRequiredService<IAuthenticationService>().LoginAsync(args[1], args[2]);
if (user is null)
{
    Console.WriteLine($"Sign-in failed for {args[1]}.");
    return 1;
}

Console.WriteLine($"Signed in: {user.DisplayName} as {user.Role}");
return 0;
