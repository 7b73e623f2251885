/*
 * Shape of the JSON announcement parsed by StartIpDetection; keys must match these names exactly.
 */
namespace DeviceAPP
{
    public class deviceInformationIP
    {
        public string ip_address { get; set; }
        public string device_type { get; set; }
        public string device_name { get; set; }

    }
}
