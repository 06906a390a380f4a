internal sealed class Fnv1aHasher
{
    /// <summary>
    /// Hash a string with the 32-bit Fowler-Noll-Vo (FNV-1a) hash algorithm
    /// </summary>
    /// <param name="text"></param>
    /// <returns>0 for null</returns>
    internal static uint ComputeFnv1aHash(string text)
    {
        uint hash = 0;

        if (text != null)
        {
            // The FNV offset basis; the multiplier below is the 32-bit FNV prime, and overflow
            // wraps because the code is unchecked by default.
            hash = 2166136261;

            foreach (char c in text)
            {
                // Each UTF-16 char is mixed in whole, not per byte, so results differ from
                // byte-based FNV-1a for non-ASCII text.
                hash = (c ^ hash) * 16777619;
            }
        }

        return hash;
    }
}
