/*
 * A login account with name parts, phone, password and role; FormMain checks role against "admin"
 * and finds the customer id by phone.
 */
namespace АвтотранспортноеПредприятие.Models
{
    public class Customer
    {
        public int customer_id { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string middle_name { get; set; }
        public string phone { get; set; }
        public string password { get; set; }
        public string role { get; set; }
        public string FullName => $"{last_name} {first_name} {middle_name}".Trim();
    }
}
