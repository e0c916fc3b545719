/*
 * Holds an admin user name and password, both starting as empty strings.
 */
namespace TortaNex.Core.Models
{
    public class AdminCredentials
    {
        public string AdminUser { get; set; } = string.Empty;
        public string AdminPassword { get; set; } = string.Empty;
    }
}
