/*
 * Three strings describing a device: its name, id and subscription validity.
 */
namespace DeviceAPP
{
    public class ICUDeviceData
    {
        public string device_name { get; set; }
        public string device_id { get; set; }
        public string subscription_valid { get; set; }
        public ICUDeviceData() { }

    }

}
