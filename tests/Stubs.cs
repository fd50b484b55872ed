namespace DentalClinic.Tests;

// The stand-ins in stubs/ at the root of the checkout.
public static class Stubs
{
    /// <summary>
    /// Resolved once, searching upward from the test output directory.
    /// </summary>
    public static string Folder { get; } = Find(AppContext.BaseDirectory);

    /// <summary>
    /// If no ancestor has a stubs folder, the root's parent is null and Path.Combine throws.
    /// </summary>
    private static string Find(string directory) =>
        Directory.Exists(Path.Combine(directory, "stubs")) ? Path.Combine(directory, "stubs") : Find(Path.GetDirectoryName(directory)!);
}
