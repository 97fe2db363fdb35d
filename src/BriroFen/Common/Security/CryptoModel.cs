/*
 * Holds a key and a vector as plain strings, with no checks on either.
 */
namespace BriroFen.Common.Security
{
    public class CryptoModel
    {
        public string Key { get; set; }
        public string Vector { get; set; }
    }
}
