/*
 * Gives the program its PostgreSQL access through Npgsql and Dapper, covering customers, garages,
 * drivers, employees, vehicles, orders, addresses and car models. Every method except
 * GetConnection creates its own connection from GetConnection, runs one SQL statement, maps the
 * rows onto model objects by column name and disposes the connection before returning. No
 * connection or transaction is shared between calls, so a sequence such as AddEmployee then
 * UpdateEmployee is not atomic. The only shared state is the connection string each instance reads
 * when it is constructed. Inserts report the generated key, and updates and deletes report whether
 * any row was affected.
 */
using Npgsql;
using Dapper;
using АвтотранспортноеПредприятие.Models;
using System.Collections.Generic;
using System.Linq;

namespace АвтотранспортноеПредприятие.Database
{
    public class DatabaseManager
    {
        /// <summary>
        /// Read from the "dbwork" entry of the application configuration when the instance is
        /// constructed; if that entry is absent the indexer yields null and construction fails with
        /// a NullReferenceException.
        /// </summary>
        private string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["dbwork"].ConnectionString;

        /// <summary>
        /// Returns a new, unopened connection that the caller owns and must dispose; Dapper opens a
        /// closed connection for the duration of each call and closes it afterwards.
        /// </summary>
        public NpgsqlConnection GetConnection()
        {
            return new NpgsqlConnection(connectionString);
        }

        public Customer Authenticate(string phone, string password)
        {
            using (var connection = GetConnection())
            {
                // pgcrypto's crypt reuses the stored hash as its salt, so hashing the typed
                // password with it reproduces the stored value only when the password is right;
                // the plain password is never compared directly.
                string sql = "SELECT customer_id, last_name, first_name, middle_name, phone, password, role FROM customer WHERE phone = @phone AND password = crypt(@password, password)";
                // Yields the type's default when no phone and password pair matches, which callers
                // treat as a failed sign-in; if several rows match, only the first is returned.
                return connection.QueryFirstOrDefault<Customer>(sql, new { phone, password });
            }
        }

        public List<Customer> GetAllCustomers()
        {
            using (var connection = GetConnection())
            {
                string sql = "SELECT customer_id, last_name, first_name, middle_name, phone, password, role FROM customer ORDER BY last_name, first_name";
                return connection.Query<Customer>(sql).ToList();
            }
        }

        public List<Garage> GetAllGarages()
        {
            using (var connection = GetConnection())
            {
                string sql = "SELECT garage_id, garage_number, address_id, manager_id FROM garage ORDER BY garage_number";
                return connection.Query<Garage>(sql).ToList();
            }
        }

        public List<DriverInfo> GetAllDriversInfo()
        {
            using (var connection = GetConnection())
            {
                // Reads the prepared driverinfo relation, which already joins driver, garage and
                // vehicle details, so no joins are written here.
                string sql = @"SELECT full_name, emp_position, driver_license, license_category, 
                                     garage_number, garage_address, license_plate, model_name, manufacturer 
                              FROM driverinfo";
                return connection.Query<DriverInfo>(sql).ToList();
            }
        }

        public List<DriverInfo> GetDriversByGarageNumber(int garageNumber)
        {
            using (var connection = GetConnection())
            {
                // Calls the database function getDriversByGarage and selects only four columns, so
                // the garage and vehicle fields of each DriverInfo stay unset.
                string sql = @"SELECT full_name, emp_position, driver_license, license_category 
                              FROM getDriversByGarage(@garagenum)";
                return connection.Query<DriverInfo>(sql, new { garagenum = garageNumber }).ToList();
            }
        }

        // Методы для Employee
        public List<Employee> GetAllEmployees()
        {
            using (var connection = GetConnection())
            {
                // The dates are cast to text on the server, so they reach the model in
                // PostgreSQL's text form rather than as date values.
                string sql = @"SELECT employee_id, last_name, first_name, middle_name, emp_position, phone, 
                                     birth_date::text as birth_date, 
                                     hire_date::text as hire_date, 
                                     passport 
                              FROM employee ORDER BY last_name, first_name";
                return connection.Query<Employee>(sql).ToList();
            }
        }

        public int AddEmployee(Employee employee)
        {
            using (var connection = GetConnection())
            {
                string sql = @"INSERT INTO employee (last_name, first_name, middle_name, emp_position, phone, birth_date, hire_date, passport) 
                           VALUES (@last_name, @first_name, @middle_name, @emp_position, @phone, @birth_date, @hire_date, @passport)
                           RETURNING employee_id";
                // RETURNING makes the insert produce the new employee_id, which ExecuteScalar
                // hands back as the method's result.
                return connection.ExecuteScalar<int>(sql, employee);
            }
        }

        public bool UpdateEmployee(Employee employee)
        {
            using (var connection = GetConnection())
            {
                string sql = @"UPDATE employee SET 
                           last_name = @last_name, 
                           first_name = @first_name, 
                           middle_name = @middle_name,
                           emp_position = @emp_position, 
                           phone = @phone, 
                           birth_date = @birth_date, 
                           hire_date = @hire_date, 
                           passport = @passport
                           WHERE employee_id = @employee_id";
                int rows = connection.Execute(sql, employee);
                // Zero affected rows, meaning no employee with that employee_id exists, becomes
                // false rather than an exception.
                return rows > 0;
            }
        }

        public bool DeleteEmployee(int employeeId)
        {
            using (var connection = GetConnection())
            {
                string sql = "DELETE FROM employee WHERE employee_id = @employee_id";
                // Returns false when the id does not exist; any constraint error raised by the
                // database propagates to the caller.
                int rows = connection.Execute(sql, new { employee_id = employeeId });
                return rows > 0;
            }
        }

        // Методы для Vehicle
        public List<Vehicle> GetAllVehicles()
        {
            using (var connection = GetConnection())
            {
                // A LEFT JOIN keeps vehicles whose model_id has no carmodel row; their model_name
                // and manufacturer come back null.
                string sql = @"SELECT v.license_plate, v.engine_number, v.model_id, v.garage_id, cm.model_name, cm.manufacturer 
                           FROM vehicle v
                           LEFT JOIN carmodel cm ON v.model_id = cm.model_id
                           ORDER BY v.license_plate";
                return connection.Query<Vehicle>(sql).ToList();
            }
        }

        // Методы для Order
        public List<Order> GetAllOrders()
        {
            using (var connection = GetConnection())
            {
                // LEFT JOINs keep orders that lack a driver, customer or address. In PostgreSQL,
                // || with a NULL operand yields NULL, so an order without a driver has a null
                // driver_name. Address parts such as "CityA", "StreetB" and "7" become "CityA,
                // StreetB, 7". Newest orders come first; orders sharing the same created_date have
                // no guaranteed order among themselves.
                string sql = @"SELECT o.order_id, 
                                   o.created_date::text as created_date, 
                                   o.status, 
                                   o.pickup_datetime::text as pickup_datetime, 
                                   o.customer_id, 
                                   o.pickup_address_id, 
                                   o.destination_address_id,
                                   o.license_plate, 
                                   o.driver_id, 
                                   o.description,
                                   c.last_name || ' ' || c.first_name as customer_name,
                                   e.last_name || ' ' || e.first_name as driver_name,
                                   a1.city || ', ' || a1.street || ', ' || a1.house_number as pickup_address,
                                   a2.city || ', ' || a2.street || ', ' || a2.house_number as destination_address
                                   FROM orders o
                                   LEFT JOIN customer c ON o.customer_id = c.customer_id
                                   LEFT JOIN driver d ON o.driver_id = d.driver_id
                                   LEFT JOIN employee e ON d.employee_id = e.employee_id
                                   LEFT JOIN address a1 ON o.pickup_address_id = a1.address_id
                                   LEFT JOIN address a2 ON o.destination_address_id = a2.address_id
                                   ORDER BY o.created_date DESC";
                return connection.Query<Order>(sql).ToList();
            }
        }

        public List<Order> GetOrdersByCustomerId(int customerId)
        {
            using (var connection = GetConnection())
            {
                // Same projection as GetAllOrders, but an INNER JOIN on customer together with the
                // WHERE clause returns only the orders of that one customer.
                string sql = @"SELECT o.order_id, 
                                   o.created_date::text as created_date, 
                                   o.status, 
                                   o.pickup_datetime::text as pickup_datetime, 
                                   o.customer_id, 
                                   o.pickup_address_id, 
                                   o.destination_address_id,
                                   o.license_plate, 
                                   o.driver_id, 
                                   o.description,
                                   c.last_name || ' ' || c.first_name as customer_name,
                                   e.last_name || ' ' || e.first_name as driver_name,
                                   a1.city || ', ' || a1.street || ', ' || a1.house_number as pickup_address,
                                   a2.city || ', ' || a2.street || ', ' || a2.house_number as destination_address
                                   FROM orders o
                                   INNER JOIN customer c ON o.customer_id = c.customer_id
                                   LEFT JOIN driver d ON o.driver_id = d.driver_id
                                   LEFT JOIN employee e ON d.employee_id = e.employee_id
                                   LEFT JOIN address a1 ON o.pickup_address_id = a1.address_id
                                   LEFT JOIN address a2 ON o.destination_address_id = a2.address_id
                                   WHERE c.customer_id = @customerId
                                   ORDER BY o.created_date DESC";
                return connection.Query<Order>(sql, new { customerId = customerId }).ToList();
            }
        }

        // Метод для получения ID клиента по телефону
        public int GetCustomerIdByPhone(string phone)
        {
            // Dapper turns an empty result into the default int, so an unknown phone returns 0
            // rather than throwing; if several customers share a phone, the first value returned
            // is used.
            using (var connection = GetConnection())
            {
                string sql = "SELECT customer_id FROM customer WHERE phone = @phone";
                return connection.ExecuteScalar<int>(sql, new { phone = phone });
            }
        }

        public int AddOrder(Order order)
        {
            using (var connection = GetConnection())
            {
                // created_date is always set by the server to CURRENT_DATE, whatever the Order
                // object holds; RETURNING supplies the new order_id as the result.
                string sql = @"INSERT INTO orders (created_date, status, pickup_datetime, 
                           customer_id, pickup_address_id, destination_address_id,
                           license_plate, driver_id, description) 
                   VALUES (CURRENT_DATE, @status, @pickup_datetime, 
                           @customer_id, @pickup_address_id, @destination_address_id,
                           @license_plate, @driver_id, @description)
                   RETURNING order_id";
                return connection.ExecuteScalar<int>(sql, order);
            }
        }

        public bool UpdateOrder(Order order)
        {
            using (var connection = GetConnection())
            {
                // customer_id and created_date are left out of the SET list, so an update can
                // never move an order to another customer or change its creation date. The
                // pickup_datetime parameter is cast to timestamp on the server, so a text value
                // such as the one GetAllOrders produces can be written back.
                string sql = @"UPDATE orders SET 
                           status = @status,
                           pickup_datetime = @pickup_datetime::timestamp,
                           pickup_address_id = @pickup_address_id,
                           destination_address_id = @destination_address_id,
                           license_plate = @license_plate,
                           driver_id = @driver_id,
                           description = @description
                           WHERE order_id = @order_id";
                int rows = connection.Execute(sql, order);
                return rows > 0;
            }
        }

        public bool DeleteOrder(int orderId)
        {
            using (var connection = GetConnection())
            {
                string sql = "DELETE FROM orders WHERE order_id = @order_id";
                int rows = connection.Execute(sql, new { order_id = orderId });
                // False means that no order with that order_id existed.
                return rows > 0;
            }
        }

        // Вспомогательные методы
        public List<Address> GetAllAddressesForOrder()
        {
            using (var connection = GetConnection())
            {
                // Sorted by city and then street for picking an address; GetAllAddresses returns
                // the same columns ordered by address_id.
                string sql = @"SELECT address_id, city, street, house_number, building FROM address ORDER BY city, street";
                return connection.Query<Address>(sql).ToList();
            }
        }

        public List<Driver> GetAllDrivers()
        {
            using (var connection = GetConnection())
            {
                // A LEFT JOIN keeps drivers without an employee row, whose FullName is then null;
                // the alias FullName matches the property name directly, and no ORDER BY is
                // applied.
                string sql = @"SELECT d.driver_id, d.employee_id, d.driver_license, d.license_category, d.garage_id,
                          e.last_name || ' ' || e.first_name as FullName
                   FROM driver d
                   LEFT JOIN employee e ON d.employee_id = e.employee_id";
                return connection.Query<Driver>(sql).ToList();
            }
        }

        public List<Vehicle> GetAllVehiclesForOrder()
        {
            using (var connection = GetConnection())
            {
                // Unlike GetAllVehicles, this reads only the vehicle table, with no model names
                // and in no defined order.
                string sql = @"SELECT license_plate, engine_number, model_id, garage_id FROM vehicle";
                return connection.Query<Vehicle>(sql).ToList();
            }
        }
        public List<Address> GetAllAddresses()
        {
            using (var connection = GetConnection())
            {
                string sql = "SELECT address_id, city, street, house_number, building FROM address ORDER BY address_id";
                return connection.Query<Address>(sql).ToList();
            }
        }

        public List<CarModel> GetAllCarModels()
        {
            using (var connection = GetConnection())
            {
                // Ordered by model_id, so the list follows key order rather than name order.
                string sql = "SELECT model_id, model_name, manufacturer, body_type, car_class FROM carmodel ORDER BY model_id";
                return connection.Query<CarModel>(sql).ToList();
            }
        }
    }
}
