/*
 * Integration tests that call DatabaseManager's reads and writes against seeded rows and check the
 * results. Tests that write create their own orders or employee and delete them in finally blocks,
 * so a failed assertion still removes the row. Orders come from the AddOrder helper, which takes
 * the first entries of the address, vehicle and driver lists. Some reads are checked against other
 * reads instead of fixed values, such as the garage filter against the full driver list.
 */
using System;
using System.Linq;
using Xunit;
using АвтотранспортноеПредприятие.Database;
using АвтотранспортноеПредприятие.Models;

namespace АвтотранспортноеПредприятие.Tests
{
    // Runs against the dbwork database that db.sh makes ready; every test removes the rows it adds.
    public class DatabaseManagerTests
    {
        /// <summary>
        /// Phone of the seeded administrator; it is also used as a second customer in the ownership
        /// test.
        /// </summary>
        private const string AdminPhone = "79000000001";
        private const string CustomerPhone = "79000000002";
        /// <summary>
        /// Written into every test order and compared for exact equality after reading back, so the
        /// stored time must return with the same ticks.
        /// </summary>
        private static readonly DateTime Pickup = new DateTime(2027, 1, 15, 10, 30, 0);
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own
        /// DatabaseManager.
        /// </summary>
        private readonly DatabaseManager db = new DatabaseManager();

        // Builds an order as FormCreateOrder does: from the lists the form loads, with status "новый".
        private int AddOrder(string phone)
        {
            // At least two addresses are needed: index 0 becomes pickup and index 1 destination,
            // and the test fails before any insert if the list is shorter.
            var addresses = db.GetAllAddressesForOrder();
            // The returned order id is what the tests use to find and delete the row.
            return db.AddOrder(new Order
            {
                status = "новый",
                pickup_datetime = Pickup,
                customer_id = db.GetCustomerIdByPhone(phone),
                pickup_address_id = addresses[0].address_id,
                destination_address_id = addresses[1].address_id,
                license_plate = db.GetAllVehiclesForOrder()[0].license_plate,
                driver_id = db.GetAllDrivers()[0].driver_id,
                description = "тест"
            });
        }

        [Fact]
        public void SignInFindsSeededAdministratorAndRefusesWrongPassword()
        {
            var admin = db.Authenticate(AdminPhone, "admin");
            Assert.NotNull(admin);
            Assert.Equal("admin", admin.role);
            Assert.Equal(AdminPhone, admin.phone);
            // The stored password that comes back must differ from the typed one.
            Assert.NotEqual("admin", admin.password);
            // A wrong password gives null rather than an exception.
            Assert.Null(db.Authenticate(AdminPhone, "wrong"));
        }

        // Needs a display (README runs the tests under xvfb-run).
        [Fact]
        public void CustomerMainWindowHidesDriversMenu()
        {
            // The menu is built from the role of the signed-in customer.
            using (var form = new FormMain(db.Authenticate(CustomerPhone, "client")))
            {
                var items = form.MainMenuStrip.Items.Cast<System.Windows.Forms.ToolStripItem>();
                // Available is checked instead of Visible because Visible reports false while the
                // form itself is not shown; Single also fails if the menu text is missing or
                // repeated.
                Assert.False(items.Single(i => i.Text == "Водители").Available);
                Assert.True(items.Single(i => i.Text == "Мои заказы").Available);
            }
        }

        [Fact]
        public void DriverListHasGarageAndVehicle()
        {
            var drivers = db.GetAllDriversInfo();
            // One seeded driver must come back with garage, vehicle and model fields all joined.
            Assert.Contains(drivers, d => d.full_name == "Иванов Сергей Николаевич" && d.garage_number == 10
                && d.garage_address == "Москва, Профсоюзная, 40" && d.license_plate == "А123ВС77"
                && d.model_name == "Газель Next" && d.manufacturer == "ГАЗ");
            // Every returned driver row must carry a vehicle plate.
            Assert.All(drivers, d => Assert.NotNull(d.license_plate));
        }

        [Fact]
        public void DriversByGarageNumberGivesOnlyThatGarage()
        {
            // The expected names come from the full driver list, so the seed can change without
            // editing this test.
            var expected = db.GetAllDriversInfo().Where(d => d.garage_number == 20).Select(d => d.full_name);
            var found = db.GetDriversByGarageNumber(20);
            Assert.NotEmpty(found);
            // Both sides are sorted because the query's row order is not part of the check.
            Assert.Equal(expected.OrderBy(n => n), found.Select(d => d.full_name).OrderBy(n => n));
            // A garage number with no drivers gives an empty list, not null.
            Assert.Empty(db.GetDriversByGarageNumber(999));
        }

        [Fact]
        public void EmployeeListLoadsDatesAsText()
        {
            var employee = db.GetAllEmployees().Single(e => e.passport == "4510 123456");
            Assert.Equal("Сидоров Алексей Иванович", employee.FullName);
            // The birth date is loaded as text in year-month-day form.
            Assert.Equal("1975-03-14", employee.birth_date);
        }

        [Fact]
        public void AllOrdersJoinCustomerDriverAndAddresses()
        {
            // Created before the try, so that finally always has a real id to delete.
            int id = AddOrder(CustomerPhone);
            try
            {
                var order = db.GetAllOrders().Single(o => o.order_id == id);
                var addresses = db.GetAllAddressesForOrder();
                Assert.Equal("Петров Пётр", order.customer_name);
                Assert.False(string.IsNullOrEmpty(order.driver_name));
                // The joined address is city, street and house only, without the building part
                // that Address.FullAddress adds.
                Assert.Equal($"{addresses[0].city}, {addresses[0].street}, {addresses[0].house_number}", order.pickup_address);
                Assert.Equal($"{addresses[1].city}, {addresses[1].street}, {addresses[1].house_number}", order.destination_address);
            }
            finally { db.DeleteOrder(id); }
        }

        [Fact]
        public void CreatedOrderShowsAmongCustomersOrders()
        {
            int id = AddOrder(CustomerPhone);
            try
            {
                var order = db.GetOrdersByCustomerId(db.GetCustomerIdByPhone(CustomerPhone)).Single(o => o.order_id == id);
                Assert.Equal("новый", order.status);
                Assert.Equal(Pickup, order.pickup_datetime);
                // The helper never sets created_date, so the value must be filled on insert.
                Assert.NotNull(order.created_date);
            }
            finally { db.DeleteOrder(id); }
        }

        [Fact]
        public void CustomersOrdersHoldNoOneElses()
        {
            // Using the admin's phone gives the second order another customer id, which the
            // customer filter must leave out.
            int own = AddOrder(CustomerPhone), other = AddOrder(AdminPhone);
            try
            {
                int customerId = db.GetCustomerIdByPhone(CustomerPhone);
                var orders = db.GetOrdersByCustomerId(customerId);
                Assert.Contains(orders, o => o.order_id == own);
                Assert.DoesNotContain(orders, o => o.order_id == other);
                Assert.All(orders, o => Assert.Equal(customerId, o.customer_id));
            }
            finally { db.DeleteOrder(own); db.DeleteOrder(other); }
        }

        [Fact]
        public void StatusChangeIsSavedAndOtherFieldsStay()
        {
            int id = AddOrder(CustomerPhone);
            try
            {
                // Find gives null if the id is missing, and the next line would then throw.
                var order = db.GetAllOrders().Find(o => o.order_id == id);
                order.status = "в работе";
                // The whole order object is written back, so the checks below confirm that fields
                // other than status are kept.
                Assert.True(db.UpdateOrder(order));
                var saved = db.GetAllOrders().Find(o => o.order_id == id);
                Assert.Equal("в работе", saved.status);
                Assert.Equal(Pickup, saved.pickup_datetime);
                Assert.Equal(order.license_plate, saved.license_plate);
            }
            finally { db.DeleteOrder(id); }
        }

        [Fact]
        public void DeletedOrderIsGone()
        {
            int id = AddOrder(CustomerPhone);
            Assert.True(db.DeleteOrder(id));
            Assert.DoesNotContain(db.GetAllOrders(), o => o.order_id == id);
            // A second delete of the same id matches no row and returns false.
            Assert.False(db.DeleteOrder(id));
        }

        [Fact]
        public void EmployeeIsAddedUpdatedAndDeleted()
        {
            var employee = new Employee { last_name = "Тестов", first_name = "Тест", emp_position = "Механик", birth_date = "1995-05-05", hire_date = "2024-01-10" };
            // The new id is stored on the object so that update and delete target this row.
            employee.employee_id = db.AddEmployee(employee);
            try
            {
                employee.emp_position = "Диспетчер";
                Assert.True(db.UpdateEmployee(employee));
                var saved = db.GetAllEmployees().Single(e => e.employee_id == employee.employee_id);
                Assert.Equal("Диспетчер", saved.emp_position);
                Assert.Equal("1995-05-05", saved.birth_date);
            }
            finally { Assert.True(db.DeleteEmployee(employee.employee_id)); }
            // Runs only when the try block passed.
            Assert.DoesNotContain(db.GetAllEmployees(), e => e.employee_id == employee.employee_id);
        }

        [Fact]
        public void ReferenceListsLoad()
        {
            // The seeded customer must be listed with the role "customer".
            Assert.Contains(db.GetAllCustomers(), c => c.phone == CustomerPhone && c.role == "customer");
            Assert.Contains(db.GetAllVehicles(), v => v.license_plate == "В456ЕК77" && v.manufacturer == "КАМАЗ");
            Assert.Contains(db.GetAllAddresses(), a => a.FullAddress == "Москва, Ленина, 5 корп.2");
            Assert.Contains(db.GetAllCarModels(), m => m.model_name == "5490" && m.body_type == "тягач");
            Assert.Contains(db.GetAllGarages(), g => g.garage_number == 20);
        }

        [Fact]
        public void FullAddressAddsBuildingOnlyWhenPresent()
        {
            var address = new Address { city = "Москва", street = "Ленина", house_number = "5", building = "2" };
            // A building adds " корп." and its value after the house number.
            Assert.Equal("Москва, Ленина, 5 корп.2", address.FullAddress);
            address.building = "";
            // An empty building leaves just city, street and house.
            Assert.Equal("Москва, Ленина, 5", address.FullAddress);
        }
    }
}
