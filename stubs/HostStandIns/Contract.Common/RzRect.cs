// Stand-in for Contract.Common.RzRect of the lighting service's contract.
namespace Contract.Common
{
    /// <summary>
    /// An area of the screen in fractions from 0 to 1; two rectangles with the same edges are equal.
    /// </summary>
    public class RzRect
    {
        public float left { get; set; }
        public float top { get; set; }
        public float right { get; set; }
        public float bottom { get; set; }

        public override bool Equals(object obj)
        {
            return obj is RzRect other && left == other.left && top == other.top && right == other.right && bottom == other.bottom;
        }

        public override int GetHashCode()
        {
            return (left, top, right, bottom).GetHashCode();
        }
    }
}
