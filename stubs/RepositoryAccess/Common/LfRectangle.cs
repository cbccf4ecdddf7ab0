// Stands in for the repository SDK's rectangle (Obnevio.RepositoryAccess.Common.LfRectangle).
namespace Obnevio.RepositoryAccess.Common
{
    public struct LfRectangle
    {
        public LfRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public static LfRectangle FromLTRB(int left, int top, int right, int bottom)
        {
            return new LfRectangle(left, top, right - left, bottom - top);
        }
    }
}
