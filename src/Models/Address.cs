/*
 * Data classes for the transport company's records: addresses, car models, drivers, driver view
 * rows, employees, garages, orders and vehicles. Their properties use snake_case names, and a few
 * add read-only computed text for display.
 */
using System;

namespace АвтотранспортноеПредприятие.Models
{
    public class Address
    {
        public int address_id { get; set; }
        public string city { get; set; }
        public string street { get; set; }
        public string house_number { get; set; }
        public string building { get; set; }
        /// <summary>
        /// The building part appears only when building is non-empty. City "A", street "B", house
        /// "5" and building "2" give "A, B, 5 корп.2"; with building empty or null they give "A, B,
        /// 5".
        /// </summary>
        public string FullAddress => $"{city}, {street}, {house_number}{(string.IsNullOrEmpty(building) ? "" : " корп."+building)}";
    }

    public class CarModel
    {
        public int model_id { get; set; }
        public string model_name { get; set; }
        public string manufacturer { get; set; }
        public string body_type { get; set; }
        public string car_class { get; set; }
    }

    public class Driver
    {
        public int driver_id { get; set; }
        public int employee_id { get; set; }
        public string driver_license { get; set; }
        public string license_category { get; set; }
        public int garage_id { get; set; }
        /// <summary>
        /// Built from the id and category, not from the employee's name. For example, driver_id 7
        /// with category "C" gives "Водитель №7 (кат.C)".
        /// </summary>
        public string FullName => $"Водитель №{driver_id} (кат.{license_category})";
    }

    // Простая модель для представлений
    public class DriverInfo
    {
        /// <summary>
        /// The shape of a row in the driver grid. FormMain's refresh tests the bound source for
        /// List&lt;DriverInfo&gt; to decide whether to reload drivers.
        /// </summary>
        public string full_name { get; set; }
        public string emp_position { get; set; }
        public string driver_license { get; set; }
        public string license_category { get; set; }
        public int garage_number { get; set; }
        public string garage_address { get; set; }
        public string license_plate { get; set; }
        public string model_name { get; set; }
        public string manufacturer { get; set; }
    }

    public class Employee
    {
        public int employee_id { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string middle_name { get; set; }
        public string emp_position { get; set; }
        public string phone { get; set; }
        public string birth_date { get; set; }
        public string hire_date { get; set; }
        public string passport { get; set; }
        /// <summary>
        /// Trim removes only the outer spaces left by an empty or null middle name ("A B " becomes
        /// "A B"). An empty first name still leaves a double space inside.
        /// </summary>
        public string FullName => $"{last_name} {first_name} {middle_name}".Trim();
    }

    public class Garage
    {
        public int garage_id { get; set; }
        public int garage_number { get; set; }
        public int address_id { get; set; }
        public int manager_id { get; set; }
    }

    public class Order
    {
        public int order_id { get; set; }
        /// <summary>
        /// The dates are nullable, so an order can exist with no creation date or pickup time set.
        /// </summary>
        public DateTime? created_date { get; set; }
        public string status { get; set; }
        public DateTime? pickup_datetime { get; set; }
        public int customer_id { get; set; }
        public int pickup_address_id { get; set; }
        public int destination_address_id { get; set; }
        /// <summary>
        /// The vehicle is referenced by its license_plate, which Vehicle uses as its identifying
        /// field.
        /// </summary>
        public string license_plate { get; set; }
        public int driver_id { get; set; }
        public string description { get; set; }
        
        // Дополнительные поля для отображения
        public string customer_name { get; set; }
        public string driver_name { get; set; }
        public string pickup_address { get; set; }
        public string destination_address { get; set; }
    }

    public class Vehicle
    {
        public string license_plate { get; set; }
        public string engine_number { get; set; }
        public int model_id { get; set; }
        public int garage_id { get; set; }
        public string model_name { get; set; }
        public string manufacturer { get; set; }
    }
}
