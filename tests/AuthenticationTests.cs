/*
 * Checks login against the users that DbSeeder creates. The first test covers role flags, a
 * username matched after trimming and ignoring case, wrong passwords, unknown users and
 * deactivated users. The second shows that the seeded admin password comes from
 * DENTALCLINIC_ADMIN_PASSWORD when it is set before seeding.
 */
using DentalClinic.Application.Abstractions;
using DentalClinic.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace DentalClinic.Tests;

public sealed class AuthenticationTests
{
    [Fact]
    public async Task LoginAsync_signs_in_active_users_with_their_password_only()
    {
        await using var clinic = await SeededClinic.CreateAsync();
        var auth = clinic.Get<IAuthenticationService>();

        var admin = await auth.LoginAsync("admin", "admin123");
        Assert.Equal(("System Admin", UserRole.Admin, true), (admin.DisplayName, admin.Role, admin.IsAdmin));
        var reception = await auth.LoginAsync("reception", "reception123");
        Assert.Equal((UserRole.Reception, true, false), (reception.Role, reception.IsReception, reception.IsDoctor));
        // A padded, upper-case username still signs in, so the lookup trims and ignores case.
        Assert.NotNull(await auth.LoginAsync(" ADMIN ", "admin123"));
        Assert.Null(await auth.LoginAsync("admin", "admin124"));
        Assert.Null(await auth.LoginAsync("nobody", "admin123"));

        var doctor = await clinic.Db.Users.SingleAsync(x => x.Username == "doctor");
        // Deactivating the user through the shared context is enough to make LoginAsync return
        // null, even with the right password.
        doctor.IsActive = false;
        await clinic.Db.SaveChangesAsync();
        Assert.Null(await auth.LoginAsync("doctor", "doctor123"));
    }

    [Fact]
    public async Task SeedAsync_takes_the_first_admin_password_from_the_environment()
    {
        Environment.SetEnvironmentVariable("DENTALCLINIC_ADMIN_PASSWORD", "clinic-chosen-secret");
        try
        {
            await using var clinic = await SeededClinic.CreateAsync();
            var auth = clinic.Get<IAuthenticationService>();
            Assert.Null(await auth.LoginAsync("admin", "admin123"));
            Assert.NotNull(await auth.LoginAsync("admin", "clinic-chosen-secret"));
        }
        finally
        {
            // Environment variables are process-wide, so this is cleared in finally to let later
            // clinics seed the default password.
            Environment.SetEnvironmentVariable("DENTALCLINIC_ADMIN_PASSWORD", null);
        }
    }
}
