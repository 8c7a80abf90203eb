using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>
    /// Runs the program's Main on the test's (STA) thread as a user starts it, and plays a script
    /// from a timer inside its message loops: each step the script yields is a condition to wait
    /// for. Message boxes are answered with their first button (or as the script asked) and their
    /// texts kept in Messages.
    /// </summary>
    public class ProgramRun
    {
        public readonly List<string> Messages = new List<string>();
        private readonly List<KeyValuePair<string, string>> answers = new List<KeyValuePair<string, string>>();
        private readonly List<Func<Form, bool>> dialogs = new List<Func<Form, bool>>();

        private static MainForm mainForm;

        /// <summary>The program's main form, once it has been open.</summary>
        public static MainForm MainForm
        {
            get { return mainForm ?? (mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault()); }
        }

        /// <summary>Answers the next message box whose text holds textPart with the button named.</summary>
        public void Answer(string textPart, string button) { answers.Add(new KeyValuePair<string, string>(textPart, button)); }

        /// <summary>Lets handler act on the next dialog it returns true for.</summary>
        public void OnDialog(Func<Form, bool> handler) { dialogs.Add(handler); }

        private Exception failure;
        private bool busy, done, closing;
        private IEnumerator<Func<bool>> steps;
        private Func<bool> waiting;
        private DateTime deadline;
        private Timer timer;
        private static ProgramRun current;

        /// <summary>
        /// Runs the program as a user starts it, in a process of its own, while the static script
        /// method of fixture plays in it. Returns the message box texts; a failed step fails the test.
        /// </summary>
        public static List<string> Run(string[] args, Type fixture, string script, int timeoutSeconds = 90)
        {
            string result = Path.GetTempFileName();
            var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "\"" + typeof(ProgramRun).Assembly.Location + "\" " + string.Join(" ", new[] { result, fixture.AssemblyQualifiedName, script, timeoutSeconds.ToString() }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Environment.CurrentDirectory
            };
            string output;
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                if (!process.WaitForExit((timeoutSeconds + 30) * 1000)) process.Kill();
            }
            string[] parts = File.ReadAllText(result).Split(new[] { Separator }, StringSplitOptions.None);
            File.Delete(result);
            if (parts.Length < 2) Assert.Fail("The program's process ended without a result: " + output);
            var messages = parts[0].Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parts[1] != "") Assert.Fail(parts[1] + Environment.NewLine + "Messages: " + string.Join(" | ", messages));
            return messages;
        }

        const string Separator = "\n=====\n";

        /// <summary>
        /// The process of one run: the program's exe runs in an application domain of its own (so
        /// that it is the entry assembly, as when a user starts it) and the script in that domain.
        /// </summary>
        public static int Main(string[] args)
        {
            string folder = Path.GetDirectoryName(typeof(ProgramRun).Assembly.Location);
            AppDomain domain = AppDomain.CreateDomain("WindowsFormsApplication1", null,
                new AppDomainSetup { ApplicationBase = folder + Path.DirectorySeparatorChar, ConfigurationFile = Path.Combine(folder, "WindowsFormsApplication1.exe.config") });
            domain.SetData("script", string.Join("|", args.Skip(1).Take(3)));
            domain.DoCallBack(Install);
            domain.ExecuteAssemblyByName("WindowsFormsApplication1", args.Skip(4).ToArray());
            domain.DoCallBack(Collect);
            File.WriteAllText(args[0], domain.GetData("messages") + Separator + (domain.GetData("failure") ?? ""));
            Environment.Exit(0);
            return 0;
        }

        private static void Install()
        {
            string[] script = ((string)AppDomain.CurrentDomain.GetData("script")).Split('|');
            MethodInfo method = Type.GetType(script[0]).GetMethod(script[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            current = new ProgramRun();
            current.steps = ((IEnumerable<Func<bool>>)method.Invoke(null, new object[] { current })).GetEnumerator();
            current.deadline = DateTime.Now.AddSeconds(int.Parse(script[2]));
            current.timer = new Timer { Interval = 100 };
            current.timer.Tick += delegate { current.Tick(); };
            current.timer.Start();
        }

        private static void Collect()
        {
            current.timer.Stop();
            string failure = current.failure != null ? current.failure.Message + Environment.NewLine + current.failure.StackTrace
                           : current.done ? null : "The program ended before the script did";
            AppDomain.CurrentDomain.SetData("failure", failure);
            AppDomain.CurrentDomain.SetData("messages", string.Join("\n\n", current.Messages));
        }

        private readonly Control invoker = new Control();

        /// <summary>
        /// Answers dialogs, and has the next steps run from the message loop rather than from the
        /// timer, so that a dialog a step opens still lets the timer answer it.
        /// </summary>
        private void Tick()
        {
            HandleDialogs();
            if (busy) return;
            if (done) { CloseAll(); return; }
            busy = true;
            if (!invoker.IsHandleCreated) invoker.CreateControl();
            invoker.BeginInvoke(new MethodInvoker(Advance));
        }

        private void Advance()
        {
            try
            {
                if (DateTime.Now > deadline) throw new TimeoutException("The script did not finish in time");
                while (waiting == null || waiting())
                {
                    if (!steps.MoveNext()) { done = true; CloseAll(); break; }
                    waiting = steps.Current;
                }
            }
            catch (Exception e)
            {
                failure = e is TargetInvocationException ? e.InnerException : e;
                done = true;
                CloseAll();
            }
            busy = false;
        }

        private void HandleDialogs()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                string text = MessageText(form);
                if (text == null)
                {
                    Func<Form, bool> handler = dialogs.FirstOrDefault(h => h(form));
                    if (handler != null) dialogs.Remove(handler);
                    continue;
                }
                if (!form.Visible || form.Tag as string == "answered") continue;
                form.Tag = "answered";
                Messages.Add(text);
                var answer = answers.FirstOrDefault(a => text.Contains(a.Key));
                if (answer.Key != null) answers.Remove(answer);
                Button button = form.Controls.OfType<Button>().FirstOrDefault(b => answer.Key != null && b.Text == answer.Value)
                                ?? form.Controls.OfType<Button>().First();
                button.PerformClick();
            }
        }

        /// <summary>The text of a message box (Mono's MessageBoxForm), or null for other forms.</summary>
        private static string MessageText(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? null : (string)text.GetValue(form);
        }

        /// <summary>Ends the program: answers what is open, then closes the main form.</summary>
        private void CloseAll()
        {
            HandleDialogs();
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is MainForm) && MessageText(f) == null).ToList())
                form.DialogResult = DialogResult.Cancel;
            if (MainForm == null) return; // before the main form the program ends by itself
            if (MainForm.Visible && !closing) MainForm.Close();
            else Application.Exit();
            closing = true;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>The controls of type T under parent, depth first.</summary>
        public static IEnumerable<T> Find<T>(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) yield return (T)(object)child;
                foreach (T grandChild in Find<T>(child)) yield return grandChild;
            }
        }
    }
}
