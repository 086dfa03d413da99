/*
 * Entry point: shows the login dialog modally and runs the main form only after a successful
 * login.
 */
using System;
using System.Windows.Forms;

namespace АвтотранспортноеПредприятие
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            using (var loginForm = new FormLogin())
            {
                // Only OK starts the message loop, with FormMain receiving the user that the login
                // form exposes. Any other result ends the program.
                if (loginForm.ShowDialog() == DialogResult.OK)
                {
                    // Передаем пользователя в главную форму
                    Application.Run(new FormMain(loginForm.CurrentUser));
                }
                else
                {
                    Application.Exit();
                }
            }
        }
    }
}
