namespace TortaNex.Core.Api.Kit.Device
{
    /// <summary>
    /// One device of the kit, as GET kit/devices lists it.
    /// </summary>
    public class KitDeviceResponseDto
    {
        public string Name { get; set; }
        public ConnectionType ConnectionType { get; set; }
    }
}
