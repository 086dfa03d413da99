/*
 * Shows a small dialog for one order, found by id among all orders, and lets the user change only
 * its status. The constructor stores the id, builds the controls and then loads the order, which
 * fills the summary label and preselects the current status. Saving writes the chosen status into
 * the loaded Order object and passes the whole object to UpdateOrder. The dialog closes with
 * DialogResult.OK only after a successful update.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using АвтотранспортноеПредприятие.Database;
using АвтотранспортноеПредприятие.Models;

namespace АвтотранспортноеПредприятие
{
    public class FormEditOrder : Form
    {
        private DatabaseManager db;
        private int orderId;
        /// <summary>
        /// Holds the order as loaded. It stays null when no order has the given id.
        /// </summary>
        private Order currentOrder;

        // Элементы управления
        private Label lblStatus;
        private ComboBox cmbStatus;
        private Label lblOrderId;
        private Label lblOrderInfo;
        private Button btnSave;
        private Button btnCancel;

        private IContainer components = null;

        /// <summary>
        /// orderId is assigned before CreateCustomControls because the title label interpolates it.
        /// LoadOrder runs last because it writes into controls created there.
        /// </summary>
        public FormEditOrder(int id)
        {
            db = new DatabaseManager();
            orderId = id;

            InitializeComponent();
            CreateCustomControls();
            LoadOrder();
        }

        private void CreateCustomControls()
        {
            this.Text = "Редактирование заказа";
            this.Size = new Size(450, 280);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.BackColor = Color.White;

            lblOrderId = new Label();
            lblOrderId.Text = $"Заказ №{orderId}";
            lblOrderId.Location = new Point(20, 20);
            lblOrderId.Size = new Size(400, 30);
            lblOrderId.Font = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);

            lblOrderInfo = new Label();
            lblOrderInfo.Location = new Point(20, 60);
            lblOrderInfo.Size = new Size(400, 60);
            lblOrderInfo.Font = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);

            lblStatus = new Label();
            lblStatus.Text = "Статус заказа:";
            lblStatus.Location = new Point(20, 140);
            lblStatus.Size = new Size(100, 25);

            cmbStatus = new ComboBox();
            cmbStatus.Location = new Point(130, 140);
            cmbStatus.Size = new Size(250, 25);
            cmbStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            // These four strings are the only selectable statuses. "новый" matches the status that
            // FormCreateOrder gives new orders.
            cmbStatus.Items.AddRange(new object[] { "новый", "в работе", "выполнен", "отменён" });

            btnSave = new Button();
            btnSave.Text = "Сохранить";
            btnSave.Location = new Point(100, 200);
            btnSave.Size = new Size(100, 35);
            btnSave.BackColor = Color.LightGreen;
            btnSave.Click += BtnSave_Click;

            btnCancel = new Button();
            btnCancel.Text = "Отмена";
            btnCancel.Location = new Point(220, 200);
            btnCancel.Size = new Size(100, 35);
            btnCancel.BackColor = Color.LightCoral;
            btnCancel.Click += (s, e) => this.Close();

            this.Controls.Add(lblOrderId);
            this.Controls.Add(lblOrderInfo);
            this.Controls.Add(lblStatus);
            this.Controls.Add(cmbStatus);
            this.Controls.Add(btnSave);
            this.Controls.Add(btnCancel);
        }

        /// <summary>
        /// Reads every order and takes the first one whose order_id matches, using List.Find.
        /// </summary>
        private void LoadOrder()
        {
            var orders = db.GetAllOrders();
            currentOrder = orders.Find(o => o.order_id == orderId);

            // If no order has this id, currentOrder stays null and the status box is disabled and
            // stays empty, so the save check below stops with a message.
            if (currentOrder != null)
            {
                lblOrderInfo.Text = $"Заказчик: {currentOrder.customer_name}\n" +
                                    $"Адрес подачи: {currentOrder.pickup_address}\n" +
                                    $"Адрес назначения: {currentOrder.destination_address}";

                // SelectedItem matches by string equality. A stored status that is not one of the
                // four items leaves nothing selected, so the user must pick one before saving.
                cmbStatus.SelectedItem = currentOrder.status;
            }
            else
            {
                cmbStatus.Enabled = false;
            }
        }

        /// <summary>
        /// Only status is replaced; every other field of currentOrder goes to UpdateOrder exactly
        /// as it was loaded.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (cmbStatus.SelectedItem == null)
                {
                    MessageBox.Show("Выберите статус заказа");
                    return;
                }

                // SelectedItem is one of the strings added to Items, so ToString returns that
                // exact status text.
                currentOrder.status = cmbStatus.SelectedItem.ToString();
                db.UpdateOrder(currentOrder);
                MessageBox.Show("Заказ успешно обновлён", "Успех", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка при обновлении заказа: {ex.Message}", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void FormEditOrder_Load(object sender, EventArgs e)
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
            this.ClientSize = new Size(450, 280);
            this.Name = "FormEditOrder";
            this.Text = "Редактирование заказа";
            this.Load += new EventHandler(this.FormEditOrder_Load);
            this.ResumeLayout(false);
        }
    }
}
