// Stands in for the repository SDK's colour value (Obnevio.RepositoryAccess.Common.LfColor).
namespace Obnevio.RepositoryAccess.Common
{
    public struct LfColor
    {
        public int A { get; set; }
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }

        public static LfColor FromArgb(int argb)
        {
            return new LfColor { A = (argb >> 24) & 0xFF, R = (argb >> 16) & 0xFF, G = (argb >> 8) & 0xFF, B = argb & 0xFF };
        }

        /// <summary>Alpha, blue, green, red packed as the repository stores colours.</summary>
        public static LfColor FromAbgr(int abgr)
        {
            return new LfColor { A = (abgr >> 24) & 0xFF, B = (abgr >> 16) & 0xFF, G = (abgr >> 8) & 0xFF, R = abgr & 0xFF };
        }

        public int ToArgb()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }
}
