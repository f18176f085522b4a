// Stand-in for OL.Point (the studio's framework OL): a point of an integer grid.
using System;

namespace OL
{
    [Serializable]
    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public float Distance(Point other)
        {
            int dx = other.X - X;
            int dy = other.Y - Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
