/*
 * Builds a fixed-size dialog for creating an order on behalf of the customer whose phone is passed
 * in. The customer id is looked up once at construction. The address, vehicle and driver lists are
 * bound to drop-down boxes. On save, the form checks that each list has a selection, puts the
 * selected values into a new Order with status "новый" and hands it to the database layer. The
 * dialog closes with DialogResult.OK only after AddOrder returns. Any exception during save is
 * shown in a message box and leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using АвтотранспортноеПредприятие.Database;
using АвтотранспортноеПредприятие.Models;


namespace АвтотранспортноеПредприятие
{
    public class FormCreateOrder : Form
    {
        private DatabaseManager db;
        private string customerPhone;
        /// <summary>
        /// Filled once in the constructor from the phone and copied unchanged into every order
        /// saved from this dialog.
        /// </summary>
        private int customerId;

        // Элементы управления
        private Label lblPickupAddress;
        private Label lblDestinationAddress;
        private Label lblVehicle;
        private Label lblDriver;
        private Label lblPickupDate;
        private Label lblDescription;
        private ComboBox cmbPickupAddress;
        private ComboBox cmbDestinationAddress;
        private ComboBox cmbVehicle;
        private ComboBox cmbDriver;
        private DateTimePicker dtpPickupDate;
        private TextBox txtDescription;
        private Button btnSave;
        private Button btnCancel;

        private IContainer components = null;

        /// <summary>
        /// The order of calls matters. The customer id is resolved before any UI exists.
        /// CreateCustomControls must run before LoadData, because LoadData assigns data sources to
        /// combo boxes that are only created there.
        /// </summary>
        public FormCreateOrder(string phone)
        {
            db = new DatabaseManager();
            customerPhone = phone;
            customerId = db.GetCustomerIdByPhone(customerPhone);

            InitializeComponent();
            CreateCustomControls();
            LoadData();
        }

        /// <summary>
        /// Lays out every control with absolute coordinates. Setting Size here replaces the
        /// ClientSize set in InitializeComponent, so 600×520 becomes the outer window size, borders
        /// included.
        /// </summary>
        private void CreateCustomControls()
        {
            this.Text = "Создание нового заказа";
            this.Size = new Size(600, 520);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.BackColor = Color.White;

            // Адрес подачи
            lblPickupAddress = new Label();
            lblPickupAddress.Text = "Адрес подачи:";
            lblPickupAddress.Location = new Point(20, 20);
            lblPickupAddress.Size = new Size(120, 25);

            cmbPickupAddress = new ComboBox();
            cmbPickupAddress.Location = new Point(150, 20);
            cmbPickupAddress.Size = new Size(400, 25);
            // DropDownList allows no typed text. A selection therefore always comes from the bound
            // data, and SelectedValue holds that item's ValueMember property.
            cmbPickupAddress.DropDownStyle = ComboBoxStyle.DropDownList;

            // Адрес назначения
            lblDestinationAddress = new Label();
            lblDestinationAddress.Text = "Адрес назначения:";
            lblDestinationAddress.Location = new Point(20, 60);
            lblDestinationAddress.Size = new Size(120, 25);

            cmbDestinationAddress = new ComboBox();
            cmbDestinationAddress.Location = new Point(150, 60);
            cmbDestinationAddress.Size = new Size(400, 25);
            cmbDestinationAddress.DropDownStyle = ComboBoxStyle.DropDownList;

            // Транспортное средство
            lblVehicle = new Label();
            lblVehicle.Text = "Транспортное средство:";
            lblVehicle.Location = new Point(20, 100);
            lblVehicle.Size = new Size(150, 25);

            cmbVehicle = new ComboBox();
            cmbVehicle.Location = new Point(170, 100);
            cmbVehicle.Size = new Size(380, 25);
            cmbVehicle.DropDownStyle = ComboBoxStyle.DropDownList;

            // Водитель
            lblDriver = new Label();
            lblDriver.Text = "Водитель:";
            lblDriver.Location = new Point(20, 140);
            lblDriver.Size = new Size(120, 25);

            cmbDriver = new ComboBox();
            cmbDriver.Location = new Point(150, 140);
            cmbDriver.Size = new Size(400, 25);
            cmbDriver.DropDownStyle = ComboBoxStyle.DropDownList;

            // Дата и время подачи
            lblPickupDate = new Label();
            lblPickupDate.Text = "Дата и время подачи:";
            lblPickupDate.Location = new Point(20, 180);
            lblPickupDate.Size = new Size(140, 25);

            dtpPickupDate = new DateTimePicker();
            dtpPickupDate.Location = new Point(170, 180);
            dtpPickupDate.Size = new Size(380, 25);
            dtpPickupDate.Format = DateTimePickerFormat.Custom;
            dtpPickupDate.CustomFormat = "dd.MM.yyyy HH:mm";
            // The default is the same clock time one day ahead; opening the form at 14:20 gives
            // 14:20 tomorrow. The custom format shows minutes, so the user can adjust the time as
            // well as the date.
            dtpPickupDate.Value = DateTime.Now.AddDays(1); // По умолчанию - завтра

            // Описание
            lblDescription = new Label();
            lblDescription.Text = "Описание:";
            lblDescription.Location = new Point(20, 220);
            lblDescription.Size = new Size(120, 25);

            txtDescription = new TextBox();
            txtDescription.Location = new Point(150, 220);
            txtDescription.Size = new Size(400, 100);
            txtDescription.Multiline = true;

            // Кнопки
            btnSave = new Button();
            btnSave.Text = "Сохранить";
            btnSave.Location = new Point(150, 360);
            btnSave.Size = new Size(120, 40);
            btnSave.BackColor = Color.LightGreen;
            btnSave.Click += BtnSave_Click;

            btnCancel = new Button();
            btnCancel.Text = "Отмена";
            btnCancel.Location = new Point(290, 360);
            btnCancel.Size = new Size(120, 40);
            btnCancel.BackColor = Color.LightCoral;
            // Cancel closes without setting DialogResult. For a form shown with ShowDialog this
            // yields DialogResult.Cancel, so callers see OK only after a successful save.
            btnCancel.Click += (s, e) => this.Close();

            this.Controls.Add(lblPickupAddress);
            this.Controls.Add(cmbPickupAddress);
            this.Controls.Add(lblDestinationAddress);
            this.Controls.Add(cmbDestinationAddress);
            this.Controls.Add(lblVehicle);
            this.Controls.Add(cmbVehicle);
            this.Controls.Add(lblDriver);
            this.Controls.Add(cmbDriver);
            this.Controls.Add(lblPickupDate);
            this.Controls.Add(dtpPickupDate);
            this.Controls.Add(lblDescription);
            this.Controls.Add(txtDescription);
            this.Controls.Add(btnSave);
            this.Controls.Add(btnCancel);
        }

        /// <summary>
        /// Fills all four combo boxes from the database. Each box binds DisplayMember to the text
        /// shown and ValueMember to the value BtnSave_Click reads through SelectedValue.
        /// </summary>
        private void LoadData()
        {
            // Заполняем адреса для заказа
            var addresses = db.GetAllAddressesForOrder();

            // Подготавливаем данные для ComboBox
            var pickupAddresses = addresses.Select(a => new { a.address_id, a.FullAddress })
                                          .ToList();

            // A second, separate list is built on purpose. Two combo boxes bound to the same list
            // object share one CurrencyManager, so picking a pickup address would also move the
            // destination box to the same address.
            var destAddresses = addresses.Select(a => new { a.address_id, a.FullAddress })
                                        .ToList();

            // Clearing DataSource first drops any earlier binding before the new list and member
            // names are applied.
            cmbPickupAddress.DataSource = null;
            cmbPickupAddress.DataSource = pickupAddresses;
            cmbPickupAddress.DisplayMember = "FullAddress";
            cmbPickupAddress.ValueMember = "address_id";

            cmbDestinationAddress.DataSource = null;
            cmbDestinationAddress.DataSource = destAddresses;
            cmbDestinationAddress.DisplayMember = "FullAddress";
            cmbDestinationAddress.ValueMember = "address_id";

            // Заполняем транспорт
            var vehicles = db.GetAllVehiclesForOrder();
            cmbVehicle.DataSource = vehicles;
            cmbVehicle.DisplayMember = "license_plate";
            // The plate is both shown and used as the value; BtnSave_Click turns it into a string
            // with ToString rather than casting it.
            cmbVehicle.ValueMember = "license_plate";

            // Заполняем водителей
            var drivers = db.GetAllDrivers();
            cmbDriver.DataSource = drivers;
            // Drivers are listed by their numeric id, which is also the value cast to int when
            // saving.
            cmbDriver.DisplayMember = "driver_id";
            cmbDriver.ValueMember = "driver_id";
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // Each check stops at the first empty box and shows which field is missing. An empty
            // list, such as a database with no vehicles, leaves SelectedItem null and blocks
            // saving.
            try
            {
                // Валидация
                if (cmbPickupAddress.SelectedItem == null)
                {
                    MessageBox.Show("Выберите адрес подачи");
                    return;
                }
                if (cmbDestinationAddress.SelectedItem == null)
                {
                    MessageBox.Show("Выберите адрес назначения");
                    return;
                }
                if (cmbVehicle.SelectedItem == null)
                {
                    MessageBox.Show("Выберите транспортное средство");
                    return;
                }
                if (cmbDriver.SelectedItem == null)
                {
                    MessageBox.Show("Выберите водителя");
                    return;
                }

                // Создаем объект заказа
                var order = new Order
                {
                    status = "новый",
                    pickup_datetime = dtpPickupDate.Value,
                    customer_id = customerId,
                    pickup_address_id = (int)cmbPickupAddress.SelectedValue,
                    destination_address_id = (int)cmbDestinationAddress.SelectedValue,
                    license_plate = cmbVehicle.SelectedValue.ToString(),
                    driver_id = (int)cmbDriver.SelectedValue,
                    description = txtDescription.Text
                };

                // The initializer above unboxes SelectedValue with (int) for both addresses and
                // the driver, so those ValueMember properties must hold int values. If that step
                // or AddOrder throws, the catch shows the error, skips the success message and
                // keeps the dialog open.
                db.AddOrder(order);
                MessageBox.Show("Заказ успешно создан", "Успех", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Setting DialogResult before Close lets a caller that used ShowDialog tell a
                // saved order from a cancelled one.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка при создании заказа: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FormCreateOrder_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 520);
            this.Name = "FormCreateOrder";
            this.Text = "Создание нового заказа";
            this.Load += new EventHandler(this.FormCreateOrder_Load);
            this.ResumeLayout(false);
        }
    }
}
