/*
 * Hashes passwords with PBKDF2 over SHA-256 and a random 16-byte salt, writing iterations, salt
 * and hash as one dot-separated text such as 100000.salt.hash. Verify splits that text and reruns
 * the derivation with the stored parameters.
 */
using System.Security.Cryptography;

namespace DentalClinic.Infrastructure.Services;

public static class PasswordHasher
{
    private const int SaltSize = 16;
    private const int HashSize = 32;
    private const int Iterations = 100_000;

    public static string Hash(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
        return $"{Iterations}.{Convert.ToBase64String(salt)}.{Convert.ToBase64String(hash)}";
    }

    public static bool Verify(string password, string passwordHash)
    {
        // Iterations and hash length are read from the stored text, so hashes made with other
        // counts or sizes still verify; a part count other than three or a non-numeric count
        // returns false, while bad base64 throws FormatException.
        var parts = passwordHash.Split('.');
        if (parts.Length != 3 || !int.TryParse(parts[0], out var iterations))
        {
            return false;
        }

        var expected = Convert.FromBase64String(parts[2]);
        var actual = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(parts[1]), iterations, HashAlgorithmName.SHA256, expected.Length);
        // Compares in time that does not depend on where the bytes first differ.
        return CryptographicOperations.FixedTimeEquals(actual, expected);
    }
}
