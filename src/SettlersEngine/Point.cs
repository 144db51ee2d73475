/*
 * Immutable pair of integer X and Y coordinates, set once by the constructor.
 */
namespace SettlersEngine
{
    public struct Point
    {
        public readonly int X;
        public readonly int Y;

        public Point(int x, int y)
        {
            this.X = x;            
            this.Y = y;    
        }
    }
}
