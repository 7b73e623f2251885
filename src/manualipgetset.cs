/*
 * Holds a single string value in Data through a private backing field.
 */
namespace DeviceAPP
{
    public class manualIPGetSet
    {
        private string _data;
        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
