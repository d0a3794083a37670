// Stand-in for Contract.Common.RzColor of the lighting service's contract.
namespace Contract.Common
{
    /// <summary>
    /// One colour of an effect; a blank colour sets no channel.
    /// </summary>
    public class RzColor
    {
        public RzColor()
        {
        }

        public RzColor(RzColor color)
        {
            Red = color.Red;
            Green = color.Green;
            Blue = color.Blue;
            IsBlank = color.IsBlank;
        }

        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsBlank { get; set; }
    }
}
