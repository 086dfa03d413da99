/*
 * Asks for a phone and a password and checks them through the database layer. On a match, it
 * stores the returned Customer in CurrentUser and closes with DialogResult.OK. Empty input, a
 * failed match or a database exception keep the dialog open with a message. Cancel closes with
 * DialogResult.Cancel. Controls are built by InitializeForm, and SetupEvents then attaches the
 * click and Load handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using АвтотранспортноеПредприятие.Database;
using АвтотранспортноеПредприятие.Models;

namespace АвтотранспортноеПредприятие
{
    public class FormLogin : Form
    {
        private DatabaseManager db;

        // Элементы управления
        private Label lblTitle;
        private Label lblPhone;
        private Label lblPassword;
        private TextBox txtPhone;
        private TextBox txtPassword;
        private Button btnLogin;
        private Button btnCancel;

        /// <summary>
        /// Hidden stops the Windows Forms designer from serializing this runtime-only property. It
        /// is set only after Authenticate returns a customer, so callers should read it only after
        /// an OK result.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Customer CurrentUser { get; set; }

        private IContainer components = null;

        /// <summary>
        /// InitializeForm must run before SetupEvents, because SetupEvents subscribes to the Click
        /// events of buttons that InitializeForm creates.
        /// </summary>
        public FormLogin()
        {
            db = new DatabaseManager();
            InitializeForm();
            SetupEvents();
        }

        private void InitializeForm()
        {
            this.Text = "Авторизация";
            this.Size = new Size(400, 320);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = Color.White;

            // Заголовок
            lblTitle = new Label();
            lblTitle.Text = "Вход в систему";
            lblTitle.Font = new Font("Microsoft Sans Serif", 16, FontStyle.Bold);
            lblTitle.ForeColor = Color.DarkBlue;
            lblTitle.Size = new Size(200, 30);
            lblTitle.Location = new Point(100, 20);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;

            // Телефон
            lblPhone = new Label();
            lblPhone.Text = "Телефон:";
            lblPhone.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
            lblPhone.Size = new Size(80, 25);
            lblPhone.Location = new Point(50, 80);

            txtPhone = new TextBox();
            txtPhone.Size = new Size(200, 25);
            txtPhone.Location = new Point(140, 80);
            txtPhone.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
            txtPhone.BackColor = Color.WhiteSmoke;

            // Пароль
            lblPassword = new Label();
            lblPassword.Text = "Пароль:";
            lblPassword.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
            lblPassword.Size = new Size(80, 25);
            lblPassword.Location = new Point(50, 130);

            txtPassword = new TextBox();
            txtPassword.Size = new Size(200, 25);
            txtPassword.Location = new Point(140, 130);
            txtPassword.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
            txtPassword.PasswordChar = '*';
            txtPassword.BackColor = Color.WhiteSmoke;

            // Кнопка Вход
            btnLogin = new Button();
            btnLogin.Text = "Вход";
            btnLogin.Size = new Size(100, 35);
            btnLogin.Location = new Point(80, 200);
            btnLogin.BackColor = Color.LightGreen;
            btnLogin.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold);
            btnLogin.ForeColor = Color.DarkGreen;
            btnLogin.FlatStyle = FlatStyle.Flat;

            // Кнопка Отмена
            btnCancel = new Button();
            btnCancel.Text = "Отмена";
            btnCancel.Size = new Size(100, 35);
            btnCancel.Location = new Point(200, 200);
            btnCancel.BackColor = Color.LightCoral;
            btnCancel.Font = new Font("Microsoft Sans Serif", 10, FontStyle.Bold);
            btnCancel.ForeColor = Color.DarkRed;
            btnCancel.FlatStyle = FlatStyle.Flat;

            this.Controls.Add(lblTitle);
            this.Controls.Add(lblPhone);
            this.Controls.Add(txtPhone);
            this.Controls.Add(lblPassword);
            this.Controls.Add(txtPassword);
            this.Controls.Add(btnLogin);
            this.Controls.Add(btnCancel);
        }

        private void SetupEvents()
        {
            btnLogin.Click += BtnLogin_Click;
            btnCancel.Click += BtnCancel_Click;
            this.Load += FormLogin_Load;
        }

        /// <summary>
        /// Runs on each load of the form. It clears both fields so no earlier input is prefilled
        /// and puts the cursor in the phone box.
        /// </summary>
        private void FormLogin_Load(object sender, EventArgs e)
        {
            txtPhone.Clear();
            txtPassword.Clear();
            txtPhone.Focus();
        }

        private void BtnLogin_Click(object sender, EventArgs e)
        {
            // Both values are trimmed, so leading or trailing spaces typed into either box are not
            // sent to Authenticate. A box holding only spaces counts as empty in the check below.
            string phone = txtPhone.Text.Trim();
            string password = txtPassword.Text.Trim();

            if (string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(password))
            {
                MessageBox.Show("Введите телефон и пароль!", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Only the Authenticate call and its result handling are guarded. Any exception from
            // it is reported as a database connection error, and the form stays open.
            try
            {
                var customer = db.Authenticate(phone, password);
                if (customer != null)
                {
                    CurrentUser = customer;
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // On a failed match the phone is kept and only the password is cleared and
                    // refocused, so the user can retype just the password.
                    MessageBox.Show("Неверный телефон или пароль!", "Ошибка авторизации",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtPassword.Clear();
                    txtPassword.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Ошибка подключения к базе данных: {ex.Message}", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Setting Cancel explicitly lets the caller tell this from a successful login before the
        /// form closes.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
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
            this.ClientSize = new Size(800, 450);
            this.Name = "FormLogin";
            this.Text = "FormLogin";
            this.Load += new EventHandler(this.FormLogin_Load);
            this.ResumeLayout(false);
        }
    }
}
