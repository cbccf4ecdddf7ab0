// Stands in for the batch-processing designer: SecureString, a password held for a connection profile. Here it
// keeps the value it was given in memory.
namespace Obnevio.BatchProcessor
{
    public class SecureString
    {
        private readonly string value;

        public SecureString(string value)
        {
            this.value = value;
        }

        public string Decrypt()
        {
            return value;
        }
    }
}
