/*
 * Writes the settings to dbKantar.txt and the optional mail settings to eposta.txt in
 * TestEnv.BinDir before creating MainForm. It then reaches the form's members by reflection: Call
 * invokes methods by name, Get and Set read and write private fields, and Log reads the
 * labelMessage box. Dispose stops timerPrint and hides the tray icon before disposing the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace KantarWinService.Tests
{
    /// <summary>Creates MainForm with the given dbKantar.txt settings and reaches its members.</summary>
    public sealed class FormDriver : IDisposable
    {
        public readonly Form Form;

        public FormDriver(object settings, object eposta = null)
        {
            File.WriteAllText(Path.Combine(TestEnv.BinDir, "dbKantar.txt"), JsonConvert.SerializeObject(settings));
            string epostaFile = Path.Combine(TestEnv.BinDir, "eposta.txt");
            // Without mail settings the file is deleted, so an earlier test's eposta.txt is not
            // left behind.
            if (eposta != null) File.WriteAllText(epostaFile, JsonConvert.SerializeObject(eposta)); else File.Delete(epostaFile);
            Form = (Form)Activator.CreateInstance(typeof(KantarWinService.MainForm));
            Form.CreateControl();
            // CreateControl does not create a handle for a control that is not visible, so reading
            // Handle forces the window handle into existence.
            var handle = Form.Handle;
        }

        public object Call(string method, params object[] args)
        {
            var m = typeof(KantarWinService.MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            var parameters = m.GetParameters();
            var full = new object[parameters.Length];
            // Missing trailing arguments take the parameter's default. A parameter with no default
            // gets DBNull.Value, which makes Invoke throw.
            for (int i = 0; i < full.Length; i++) full[i] = i < args.Length ? args[i] : parameters[i].DefaultValue;
            // Unwrapping TargetInvocationException lets a test see the method's own exception type
            // and message.
            try { return m.Invoke(Form, full); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        /// <summary>
        /// Only non-public instance fields are searched; an unknown name throws
        /// NullReferenceException from GetValue.
        /// </summary>
        public T Get<T>(string field) => (T)typeof(KantarWinService.MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        public void Set(string field, object value) => typeof(KantarWinService.MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, value);

        public string Log => Get<TextBox>("labelMessage").Text;

        /// <summary>Pumps the message loop until the condition holds or the time runs out.</summary>
        public bool WaitFor(Func<bool> condition, int seconds)
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                // DoEvents pumps the message loop, so WinForms timer ticks and posted updates run
                // while the test waits.
                Application.DoEvents();
                if (condition()) return true;
                System.Threading.Thread.Sleep(20);
            }
            // A last check after the time runs out, so a condition met during the final sleep
            // still counts.
            return condition();
        }

        public void Dispose()
        {
            // The timer is stopped and the tray icon hidden before the form is disposed.
            Get<Timer>("timerPrint").Stop();
            Get<NotifyIcon>("notifyIconPrint").Visible = false;
            Form.Dispose();
        }
    }
}
