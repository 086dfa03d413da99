/*
 * Main window shown after login. It builds a menu, a garage search panel, a read-only grid, a
 * button bar and a status bar in code, then shows or hides them depending on whether the user's
 * role is "admin". Each view is a load method that asks DatabaseManager for a list, binds it to
 * dgvData and writes the list's count to lblStatus. Edit, delete and refresh choose what to do
 * from the type of list currently bound to the grid. After a create or edit dialog returns
 * DialogResult.OK, the orders view for the user's role is reloaded.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using АвтотранспортноеПредприятие.Database;
using АвтотранспортноеПредприятие.Models;

namespace АвтотранспортноеПредприятие
{
    public class FormMain : Form
    {
        /// <summary>
        /// A single DatabaseManager, created in the constructor and shared by every load, search
        /// and delete method of the form.
        /// </summary>
        private readonly DatabaseManager db;
        private readonly Customer currentUser;
        /// <summary>
        /// Looked up once from the user's phone at construction; LoadMyOrders filters by this
        /// value, so it is not recomputed for the life of the form.
        /// </summary>
        private int currentCustomerId;

        // Элементы управления
        private MenuStrip mainMenu;
        private ToolStripMenuItem driversMenu;
        private ToolStripMenuItem ordersMenu;
        private ToolStripMenuItem createOrderMenu;
        private ToolStripMenuItem myOrdersMenu;
        private ToolStripMenuItem employeesMenu;
        private ToolStripMenuItem logoutMenu;
        private GroupBox searchBox;
        private Label lblGarage;
        private ComboBox cmbGarage;
        private Button btnSearch;
        private DataGridView dgvData;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblStatus;
        private ToolStripStatusLabel lblUser;
        private Panel buttonPanel;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnRefresh;

        private System.ComponentModel.IContainer components = null;

        public FormMain(Customer user)
        {
            db = new DatabaseManager();
            currentUser = user;
            // The customer id is resolved by phone rather than taken from currentUser.customer_id,
            // so the phone must match a stored customer.
            currentCustomerId = db.GetCustomerIdByPhone(currentUser.phone);

            // The order matters here. CreateCustomControls must run before LoadGarages,
            // LoadDrivers and SetupPermissions because they write to cmbGarage, dgvData, lblStatus
            // and the menu items. For a non-admin, LoadDrivers still runs, then SetupPermissions
            // calls LoadMyOrders, which replaces the grid source, so the customer ends up seeing
            // their own orders.
            InitializeComponent();
            
            // Создаем элементы управления вручную
            CreateCustomControls();
            
            LoadGarages();
            LoadDrivers();
            SetupPermissions();
        }

        private void CreateCustomControls()
        {
            // Replaces the placeholder title "FormMain" set in InitializeComponent. Size sets the
            // outer bounds, overriding the ClientSize set there.
            this.Text = $"Автотранспортное предприятие - {currentUser.last_name} {currentUser.first_name}";
            this.Size = new System.Drawing.Size(1100, 650);
            this.StartPosition = FormStartPosition.CenterScreen;

            // Меню
            mainMenu = new MenuStrip();
            driversMenu = new ToolStripMenuItem("Водители");
            ordersMenu = new ToolStripMenuItem("Все заказы");
            createOrderMenu = new ToolStripMenuItem("Создать заказ");
            myOrdersMenu = new ToolStripMenuItem("Мои заказы");
            employeesMenu = new ToolStripMenuItem("Сотрудники");
            logoutMenu = new ToolStripMenuItem("Выход");
            
            // The menu order differs from the creation order, and SetupPermissions later hides the
            // items the role may not use.
            mainMenu.Items.Add(driversMenu);
            mainMenu.Items.Add(employeesMenu);
            mainMenu.Items.Add(ordersMenu);
            mainMenu.Items.Add(createOrderMenu);
            mainMenu.Items.Add(myOrdersMenu);
            mainMenu.Items.Add(logoutMenu);
            
            driversMenu.Click += (s, e) => LoadDrivers();
            employeesMenu.Click += (s, e) => LoadEmployees();
            ordersMenu.Click += (s, e) => LoadAllOrders();
            createOrderMenu.Click += (s, e) => OpenCreateOrderForm();
            myOrdersMenu.Click += (s, e) => LoadMyOrders();
            // Closing the main form and exiting the application both end the message loop started
            // in Program.Main.
            logoutMenu.Click += (s, e) => { this.Close(); Application.Exit(); };

            // Панель поиска (для админа)
            searchBox = new GroupBox();
            searchBox.Text = "Поиск водителей по гаражу";
            searchBox.Size = new System.Drawing.Size(450, 80);
            searchBox.Location = new System.Drawing.Point(12, 35);
            
            lblGarage = new Label();
            lblGarage.Text = "Номер гаража:";
            lblGarage.Location = new System.Drawing.Point(10, 30);
            lblGarage.Size = new System.Drawing.Size(100, 25);
            
            cmbGarage = new ComboBox();
            cmbGarage.Location = new System.Drawing.Point(120, 28);
            cmbGarage.Size = new System.Drawing.Size(150, 25);
            // DropDownList allows picking only from the bound garages with no free typing, so
            // SelectedValue always comes from the bound list.
            cmbGarage.DropDownStyle = ComboBoxStyle.DropDownList;
            
            btnSearch = new Button();
            btnSearch.Text = "Найти";
            btnSearch.Location = new System.Drawing.Point(290, 26);
            btnSearch.Size = new System.Drawing.Size(130, 30);
            btnSearch.BackColor = System.Drawing.Color.LightBlue;
            btnSearch.Click += BtnSearch_Click;
            
            searchBox.Controls.Add(lblGarage);
            searchBox.Controls.Add(cmbGarage);
            searchBox.Controls.Add(btnSearch);

            // Таблица
            dgvData = new DataGridView();
            dgvData.Location = new System.Drawing.Point(12, 130);
            dgvData.Size = new System.Drawing.Size(1060, 420);
            dgvData.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvData.ReadOnly = true;
            dgvData.AllowUserToAddRows = false;
            // Full-row selection with read-only cells makes CurrentRow stand for a whole record,
            // which Edit and Delete read through DataBoundItem.
            dgvData.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            // Панель кнопок
            buttonPanel = new Panel();
            buttonPanel.Location = new System.Drawing.Point(12, 560);
            buttonPanel.Size = new System.Drawing.Size(1060, 45);
            
            btnAdd = new Button();
            btnAdd.Text = "Добавить";
            btnAdd.Size = new System.Drawing.Size(120, 35);
            btnAdd.Location = new System.Drawing.Point(0, 5);
            btnAdd.BackColor = System.Drawing.Color.LightGreen;
            // Add opens the create-order dialog whatever list is shown. When an admin adds an
            // order while viewing drivers, the grid switches to all orders after OK.
            btnAdd.Click += (s, e) => OpenCreateOrderForm();
            
            btnEdit = new Button();
            btnEdit.Text = "Редактировать";
            btnEdit.Size = new System.Drawing.Size(130, 35);
            btnEdit.Location = new System.Drawing.Point(130, 5);
            btnEdit.BackColor = System.Drawing.Color.LightYellow;
            btnEdit.Click += (s, e) => EditSelectedItem();
            
            btnDelete = new Button();
            btnDelete.Text = "Удалить";
            btnDelete.Size = new System.Drawing.Size(120, 35);
            btnDelete.Location = new System.Drawing.Point(270, 5);
            btnDelete.BackColor = System.Drawing.Color.LightCoral;
            btnDelete.Click += (s, e) => DeleteSelectedItem();
            
            btnRefresh = new Button();
            btnRefresh.Text = "Обновить";
            btnRefresh.Size = new System.Drawing.Size(120, 35);
            btnRefresh.Location = new System.Drawing.Point(400, 5);
            btnRefresh.BackColor = System.Drawing.Color.LightGray;
            btnRefresh.Click += (s, e) => RefreshCurrentView();
            
            buttonPanel.Controls.Add(btnAdd);
            buttonPanel.Controls.Add(btnEdit);
            buttonPanel.Controls.Add(btnDelete);
            buttonPanel.Controls.Add(btnRefresh);

            // Статус бар
            statusStrip = new StatusStrip();
            lblStatus = new ToolStripStatusLabel("Готово");
            // Any role other than the exact string "admin" is labelled as a customer here.
            lblUser = new ToolStripStatusLabel($" | {currentUser.last_name} {currentUser.first_name} | Роль: {(currentUser.role == "admin" ? "Администратор" : "Заказчик")}");
            statusStrip.Items.Add(lblStatus);
            statusStrip.Items.Add(lblUser);

            // Добавляем все элементы на форму
            this.Controls.Add(mainMenu);
            this.Controls.Add(searchBox);
            this.Controls.Add(dgvData);
            this.Controls.Add(buttonPanel);
            this.Controls.Add(statusStrip);
            // Registering the strip as MainMenuStrip lets the form treat it as its main menu for
            // keyboard activation and MDI merging.
            this.MainMenuStrip = mainMenu;
        }

        private void SetupPermissions()
        {
            // The comparison is case-sensitive and exact, so "Admin", null or any other value
            // falls into the customer branch.
            if (currentUser.role == "admin")
            {
                // Администратор
                searchBox.Visible = true;
                driversMenu.Visible = true;
                employeesMenu.Visible = true;
                ordersMenu.Visible = true;
                createOrderMenu.Visible = true;
                // An admin sees all orders instead, so the per-customer view is hidden.
                myOrdersMenu.Visible = false;
                btnAdd.Visible = true;
                btnEdit.Visible = true;
                btnDelete.Visible = true;
            }
            else
            {
                // Заказчик
                searchBox.Visible = false;
                driversMenu.Visible = false;
                employeesMenu.Visible = false;
                ordersMenu.Visible = false;
                createOrderMenu.Visible = true;
                myOrdersMenu.Visible = true;
                btnAdd.Visible = true;
                btnEdit.Visible = false;
                btnDelete.Visible = false;
                // Replaces the driver list loaded by the constructor, since customers have no
                // driver view.
                LoadMyOrders();
            }
        }

        private void LoadGarages()
        {
            try
            {
                var garages = db.GetAllGarages();
                // DataSource is set first; DisplayMember and ValueMember both point at
                // garage_number, so SelectedValue is the garage number itself, not garage_id.
                cmbGarage.DataSource = garages;
                cmbGarage.DisplayMember = "garage_number";
                cmbGarage.ValueMember = "garage_number";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка загрузки гаражей: {ex.Message}");
            }
        }

        private void LoadDrivers()
        {
            try
            {
                var drivers = db.GetAllDriversInfo();
                dgvData.DataSource = drivers;
                // The status label shows the row count, for example "Водителей: 12" for twelve
                // rows.
                lblStatus.Text = $"Водителей: {drivers.Count}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка загрузки: {ex.Message}");
            }
        }

        private void LoadEmployees()
        {
            try
            {
                var employees = db.GetAllEmployees();
                dgvData.DataSource = employees;
                lblStatus.Text = $"Сотрудников: {employees.Count}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка загрузки: {ex.Message}");
            }
        }

        private void LoadAllOrders()
        {
            try
            {
                var orders = db.GetAllOrders();
                dgvData.DataSource = orders;
                lblStatus.Text = $"Всех заказов: {orders.Count}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка загрузки: {ex.Message}");
            }
        }

        private void LoadMyOrders()
        {
            try
            {
                // Filters by the id resolved at construction, not by the phone.
                var orders = db.GetOrdersByCustomerId(currentCustomerId);
                dgvData.DataSource = orders;
                lblStatus.Text = $"Мои заказы: {orders.Count}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка загрузки: {ex.Message}");
            }
        }

        private void BtnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // The unboxing cast works because ValueMember is garage_number. With no garage
                // selected, SelectedValue is null, the cast throws, and the catch reports it as a
                // search error.
                int garageNumber = (int)cmbGarage.SelectedValue;
                var drivers = db.GetDriversByGarageNumber(garageNumber);
                dgvData.DataSource = drivers;
                lblStatus.Text = $"Водители гаража №{garageNumber}: {drivers.Count}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка поиска: {ex.Message}");
            }
        }

        private void OpenCreateOrderForm()
        {
            // The dialog receives the phone, not the customer id, and on OK the grid reloads the
            // list that matches the role.
            using (var form = new FormCreateOrder(currentUser.phone))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    if (currentUser.role == "admin")
                        LoadAllOrders();
                    else
                        LoadMyOrders();
                }
            }
        }

        private void EditSelectedItem()
        {
            if (dgvData.CurrentRow == null)
            {
                MessageBox.Show("Выберите запись для редактирования");
                return;
            }

            // Editing acts only for an admin while the grid holds a List<Order>. On a drivers or
            // employees view, or for a customer, the button does nothing, with no message.
            if (currentUser.role == "admin" && dgvData.DataSource is List<Order>)
            {
                var order = dgvData.CurrentRow.DataBoundItem as Order;
                if (order != null)
                {
                    // The edit dialog gets only the order id, and the grid is reloaded only when
                    // it reports OK.
                    using (var form = new FormEditOrder(order.order_id))
                    {
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            LoadAllOrders();
                        }
                    }
                }
            }
        }

        private void DeleteSelectedItem()
        {
            if (dgvData.CurrentRow == null)
            {
                MessageBox.Show("Выберите запись для удаления");
                return;
            }

            // Uses the same guard as editing, so deletion is possible only from the admin's
            // all-orders view.
            if (currentUser.role == "admin" && dgvData.DataSource is List<Order>)
            {
                var order = dgvData.CurrentRow.DataBoundItem as Order;
                if (order != null)
                {
                    // The default button is the first one, Yes, so pressing Enter in the
                    // confirmation deletes.
                    var result = MessageBox.Show($"Удалить заказ №{order.order_id}?", "Подтверждение",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        // The row is removed right after confirmation; a database error is shown
                        // as a message.
                        try
                        {
                            db.DeleteOrder(order.order_id);
                            LoadAllOrders();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show($"Ошибка удаления: {ex.Message}");
                        }
                    }
                }
            }
        }

        private void RefreshCurrentView()
        {
            if (currentUser.role == "admin")
            {
                // Refresh picks the loader from the type of the bound list. If a garage search
                // result is a List<DriverInfo>, it is replaced by the full driver list. A source
                // of any other type is left unchanged.
                if (dgvData.DataSource is List<DriverInfo>)
                    LoadDrivers();
                else if (dgvData.DataSource is List<Employee>)
                    LoadEmployees();
                else if (dgvData.DataSource is List<Order>)
                    LoadAllOrders();
            }
            else
            {
                // A customer only ever has the own-orders view, so refresh always reloads it.
                LoadMyOrders();
            }
        }

        private void FormMain_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Releases the components container when one was created, then lets the base class
            // dispose the form and its child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only scaling, a default client size and title, and the Load handler.
        /// CreateCustomControls then overwrites the title and size and adds every control.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 650);
            this.Name = "FormMain";
            this.Text = "FormMain";
            this.Load += new EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);
        }
    }
}
