// Stands in for the repository SDK's point (Obnevio.RepositoryAccess.Common.LfPoint).
namespace Obnevio.RepositoryAccess.Common
{
    public struct LfPoint
    {
        public LfPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
