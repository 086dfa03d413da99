/*
 * Two user roles with fixed integer values, Admin being zero.
 */
namespace АвтотранспортноеПредприятие.Models
{
    public enum UserRole
    {
        Admin = 0,
        Customer = 1
    }
}
