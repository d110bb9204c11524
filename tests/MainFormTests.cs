/*
 * Checks MainForm's timer and buttons with an empty run code, so no job does any work. Each test
 * builds the form through FormDriver, shows it and drives it by clicks, reflection calls and field
 * writes. Log reads the labelMessage text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KantarWinService.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// An empty runfirmaKodu1 selects no job, so a timer tick only writes its control message
        /// to the log.
        /// </summary>
        private static object NoJobs() => new { runfirmaKodu1 = "", diskvolumeinteger = "TESTSERIAL" };

        [Fact]
        public void TimerDrivesRunProcess()
        {
            using (var f = new FormDriver(NoJobs()))
            {
                f.Form.Show();
                Assert.Contains("Veri Kontrol", f.Log);
                Assert.True(f.Get<Timer>("timerPrint").Enabled);
                Assert.Equal(1000, f.Get<Timer>("timerPrint").Interval);
                // The interval is 1000 ms; waiting up to 8 s with the message loop pumped lets
                // several ticks pass.
                Assert.True(f.WaitFor(() => f.Log.Contains("Veri Kontrol kod1:"), 8), f.Log);
            }
        }

        [Fact]
        public void StartStopAfterLoginTogglesTimer()
        {
            using (var f = new FormDriver(NoJobs()))
            {
                f.Form.Show();
                // datelogin is set to tomorrow, and with it the Start/Stop button toggles without
                // a login dialog.
                f.Set("datelogin", DateTime.Today.AddDays(1));
                var button = f.Get<Button>("btnStartStop");
                button.PerformClick();
                Assert.False(f.Get<Timer>("timerPrint").Enabled);
                // Stopping shows "Başlat" and starting shows "Durdur".
                Assert.Equal("Başlat", button.Text);
                button.PerformClick();
                Assert.True(f.Get<Timer>("timerPrint").Enabled);
                Assert.Equal("Durdur", button.Text);
            }
        }

        [Fact]
        public void ClearButtonEmptiesLog()
        {
            using (var f = new FormDriver(NoJobs()))
            {
                f.Form.Show();
                Assert.NotEqual("", f.Log);
                f.Get<Button>("btnTemizle").PerformClick();
                Assert.Equal("", f.Log);
            }
        }

        [Fact]
        public void MinimizeHidesAndNextStartStopAsksLogin()
        {
            using (var f = new FormDriver(NoJobs()))
            {
                f.Form.Show();
                f.Set("datelogin", DateTime.Today.AddDays(1));
                f.Get<Button>("btnMinimumButton").PerformClick();
                Assert.False(f.Form.Visible);
                bool loginShown = false;
                // The login form blocks the handler, so a UI timer finds FormLogin in OpenForms
                // and closes it.
                var closer = new Timer { Interval = 200 };
                closer.Tick += (s, e) =>
                {
                    var login = Application.OpenForms.OfType<FormLogin>().FirstOrDefault();
                    if (login != null) { loginShown = true; closer.Stop(); login.Close(); }
                };
                closer.Start();
                // The handler is called through reflection because the form is now hidden.
                f.Call("btnStartStop_Click", null, EventArgs.Empty);
                closer.Stop();
                Assert.True(loginShown);
                // After the login form is closed, timerPrint is running.
                Assert.True(f.Get<Timer>("timerPrint").Enabled);
            }
        }
    }
}
