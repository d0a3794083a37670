// Stand-in for Contract.Common.Device of the lighting service's contract: the fields that
// identify a device.
namespace Contract.Common
{
    /// <summary>
    /// A device as the lighting service names it.
    /// </summary>
    public class Device
    {
        public int Product_ID { get; set; }
        public int Edition_ID { get; set; }
        public string Firmware_Version { get; set; }
        public long Handle { get; set; }
        public string Layout { get; set; }
        public string Name { get; set; }
        public string Serial_Number { get; set; }
        public string SKU_ID { get; set; }
        public string Type { get; set; }
        public int Vendor_ID { get; set; }
    }
}
