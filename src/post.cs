/*
 * Carries an email and password pair as two settable string properties.
 */
namespace DeviceAPP
{
    public class Post
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
