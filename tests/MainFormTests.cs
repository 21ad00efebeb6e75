/*
 * UI tests that build MainForm, drive its controls by their designer names and check what reaches
 * the grid and the result label, with the socat-backed meter stub as the device. One test instead
 * runs ComPort in a separate process whose mount namespace hides the serial devices.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using PelneVan;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Главное окно, созданное как в Program
    /// </summary>
    public class MainFormTests
    {
        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; a missing name fails with an index exception, not
            // null.
            return (T)form.Controls.Find(name, true)[0];
        }

        private static DataGridViewCell Value(Form form, string field)
        {
            // Finds the row whose first column holds the field name and returns its value cell.
            return Find<DataGridView>(form, "gridParam").Rows.Cast<DataGridViewRow>()
                .First(row => (string)row.Cells[0].Value == field).Cells[1];
        }

        [Fact]
        public void PortList_HoldsWhatGetFreeComsGives()
        {
            using (var form = new MainForm())
            {
                form.Show();
                ComPort port = new ComPort();
                string[] coms = new string[SerialPort.GetPortNames().Length];
                int count = port.GetFreeComs(ref coms);
                port.Close();
                Assert.NotEqual(0, count);
                // The combo must list exactly the first count names that a separate ComPort finds.
                Assert.Equal(coms.Take(count), Find<ComboBox>(form, "comboPort").Items.Cast<string>());
            }
        }

        [Fact]
        public void PortList_NoPortsListed_KeepsCurrentPort()
        {
            //в своем пространстве имен монтирования /dev без портов, остается /dev/pts для порта заменителя
            using (var stand = new MeterStand(MeterStand.Data()))
            {
                // Each \\\" becomes \" in the argument, which the sh -c double quotes turn into a
                // plain quote inside the C# snippet run by csharp.
                string code = "var p = new PelneVan.ComPort(); p.PortName = \\\"" + stand.Port
                    + "\\\"; string[] c = new string[0]; print(p.GetFreeComs(ref c) + \\\" \\\" + p.IsOpen);";
                // In a new mount namespace /dev/pts is parked on /mnt, /dev becomes an empty
                // tmpfs, and /dev/pts is moved back, so the stand's pty stays reachable while
                // nothing else appears.
                Process child = Process.Start(new ProcessStartInfo("unshare", "-m sh -c \"mount --bind /dev/pts /mnt && mount -t tmpfs none /dev"
                    + " && mkdir /dev/pts && mount --move /mnt /dev/pts && env -u DISPLAY csharp -r:PelneVan.exe -e '" + code + "'\"")
                    { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
                // Expected: no free ports found, and the port named beforehand still open.
                Assert.Equal("0 True", child.StandardOutput.ReadToEnd().Trim());
            }
        }

        [Fact]
        public void ChosenPortAndAddress_ReadAndWriteParameters()
        {
            //порт должен быть в списке SerialPort.GetPortNames
            using (var stand = new MeterStand(MeterStand.Data(), 5, "/dev/ttyUSB77"))
            using (var form = new MainForm())
            {
                form.Show();
                // Selecting the port runs the form's handler, which opens the form's own meter on
                // the stand.
                Find<ComboBox>(form, "comboPort").SelectedItem = stand.Port;
                Find<ComboBox>(form, "comboSpeed").SelectedItem = "19200";
                Find<NumericUpDown>(form, "numAddress").Value = 5;
                Find<Button>(form, "buttonLoad").PerformClick();
                Assert.Equal(20.5f, Value(form, "CalibrTemper").Value);
                Assert.Contains("Версия ПО: 3.6.0.0", Find<Label>(form, "labelResult").Text);

                // Entered as text in the current culture, as a user would type it, so buttonSave's
                // conversion is exercised.
                Value(form, "CalibrTemper").Value = 21.5f.ToString();
                Find<ComboBox>(form, "comboSaveMode").SelectedIndex = 0;
                Find<Button>(form, "buttonSave").PerformClick();
                Assert.Equal("Параметры записаны", Find<Label>(form, "labelResult").Text);
                Find<Button>(form, "buttonLoad").PerformClick();
                Assert.Equal(21.5f, Value(form, "CalibrTemper").Value);
            }
        }
    }
}
