// Test helper: runs a program (args[0]) with the other arguments in this process, answering each message
// box it shows with the next of BOX_ANSWERS (comma separated, default Yes) and printing "BOX: <text>";
// each "unit|user|password" of LOGIN_TRIES (separated by ';') is typed into the login window in turn;
// then each shell menu item named in MENU_CLICKS (comma separated) is clicked, and SHELL_THROW
// ("ui" or "thread", ":", an exception type's full name) raises that exception on that thread. The
// window titled FORM_TITLE is printed as "FORM: <title>|<text of its text boxes>" and closed.
using System;
using System.Linq;
using System.Windows.Forms;

namespace BoxCloser
{
    static class Program
    {
        static int Main(string[] args)
        {
            var ui = new SmartClient.Tests.Ui();
            foreach (string answer in (Environment.GetEnvironmentVariable("BOX_ANSWERS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                ui.Answers.Enqueue((DialogResult)Enum.Parse(typeof(DialogResult), answer));
            foreach (string login in (Environment.GetEnvironmentVariable("LOGIN_TRIES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = login.Split('|');
                ui.Do<SmartClient.Login.LoginForm>(f => SmartClient.Tests.Ui.Login(f, parts[0] == "" ? null : parts[0], parts[1], parts[2]));
            }
            foreach (string item in (Environment.GetEnvironmentVariable("MENU_CLICKS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                ui.Do<SmartClient.Forms.ShellForm>(f => SmartClient.Tests.Ui.Click(f, item));
            string raise = Environment.GetEnvironmentVariable("SHELL_THROW");
            if (!string.IsNullOrEmpty(raise))
                ui.Do<SmartClient.Forms.ShellForm>(f => Raise(raise.Split(':')[0], raise.Split(':')[1]));
            string title = Environment.GetEnvironmentVariable("FORM_TITLE");
            if (!string.IsNullOrEmpty(title))
                ui.Do(f => f.Text == title, f =>
                {
                    Console.WriteLine("FORM: " + title + "|" + string.Join("|", SmartClient.Tests.Ui.AllControls(f).OfType<TextBox>().Select(t => t.Text)));
                    f.Close();
                });
            ui.BoxShown += text => Console.WriteLine("BOX: " + text.Replace("\r", "").Replace("\n", " "));
            return AppDomain.CurrentDomain.ExecuteAssembly(args[0], args.Skip(1).ToArray());
        }

        private static void Raise(string where, string typeName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
            var ex = type == typeof(System.Net.Sockets.SocketException)
                ? new System.Net.Sockets.SocketException(10061)
                : (Exception)Activator.CreateInstance(type, "raised by the test");
            if (where == "ui")
                Application.OnThreadException(ex);
            else
                new System.Threading.Thread(() => { throw ex; }).Start();
        }
    }
}
