/*
 * Plain holder of three strings that the device start and parameter calls take and return as
 * arrays.
 */
namespace Dalberen
{
    public class VCDeviceParameterCLI
    {
        public string name;
        public string value;
        public string type;
    }
}
