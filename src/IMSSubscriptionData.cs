/*
 * Holds a username, password and subscription_id as plain strings, with a parameterless
 * constructor.
 */
namespace DeviceAPP
{
    public class IMSSubscriptionData
    {
        public string username { get; set; }
        public string password { get; set; }
        public string subscription_id { get; set; }
        public IMSSubscriptionData() { }
    }
}
