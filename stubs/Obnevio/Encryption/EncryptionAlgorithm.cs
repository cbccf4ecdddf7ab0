// Stand-in for Obnevio.Encryption.EncryptionAlgorithm of the maker's encryption library.
// The callers spell the members two ways (TripleDES/AES and TripleDes/Aes256); both name the same algorithm.
namespace Obnevio.Encryption
{
    public enum EncryptionAlgorithm
    {
        TripleDES,
        AES,
        TripleDes = TripleDES,
        Aes256 = AES
    }
}
