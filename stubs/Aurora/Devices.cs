// Stand-in for the Aurora host framework's Aurora.Api.Devices namespace: a device setting's value range.
namespace Aurora.Api.Devices
{
    public class Range<T>
    {
        public T Min { get; set; }
        public T Max { get; set; }
    }
}
