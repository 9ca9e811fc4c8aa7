// Test helper: runs a program (args[0]) with the other arguments in this process, answering each message
// box it shows with the next of BOX_ANSWERS (comma separated, default Yes) and printing "BOX: <text>";
// each "unit|user|password" of LOGIN_TRIES (separated by ';') is typed into the login window in turn.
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
            ui.BoxShown += text => Console.WriteLine("BOX: " + text.Replace("\r", "").Replace("\n", " "));
            return AppDomain.CurrentDomain.ExecuteAssembly(args[0], args.Skip(1).ToArray());
        }
    }
}
