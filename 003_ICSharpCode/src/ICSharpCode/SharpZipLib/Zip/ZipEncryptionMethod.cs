namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// The encryption method is combined with <see cref="EncryptionAlgorithm"/> to create an algorithm identifier
/// </summary>
/// <seealso cref="EncryptionAlgorithm"/>
public enum ZipEncryptionMethod
{
    /// <summary>
    /// No encryption has been used.
    /// </summary>
    None = 0,

    /// <summary>
    /// Encrypted using PKZIP 2.0 or 'classic' encryption.
    /// </summary>
    ZipCrypto = 1,

    /// <summary>
    /// Encrypted using AES-128
    /// </summary>
    AES128 = 2,

    /// <summary>
    /// Encrypted using AES-256
    /// </summary>
    AES256 = 3
}
