/*
 * Windows Forms front end that routes every action through one Ixdevel550 object. The constructor
 * fills the port list and preselects port, speed, save mode and address. Picking a port reopens
 * the meter. Each button calls one meter method and hands the outcome to ShowResult, which shows
 * either the success text or the meter's last error. Parameters travel by reflection: Load puts
 * each public field of ParametrsIxdevel550 into the grid as a name/value row, and Save writes the
 * rows back into those fields before SetParam and SaveParam.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Windows.Forms;

namespace PelneVan
{
    /// <summary>
    /// Главное окно сервисной программы счетчика Ixdevel550
    /// </summary>
    public partial class MainForm : Form
    {
        #region Переменные
        private Ixdevel550 meter = new Ixdevel550();
        #endregion

        #region Конструктор
        public MainForm()
        {
            InitializeComponent();
            //список портов, массив на все имена
            string[] coms = new string[SerialPort.GetPortNames().Length];
            // The array is sized for every name SerialPort reports, but only the first count
            // entries from GetFreeComs are listed; with zero the list stays empty.
            int count = meter.GetFreeComs(ref coms);
            for (int i = 0; i < count; i++)
            {
                comboPort.Items.Add(coms[i]);
            }
            // Setting SelectedItem raises comboPort_SelectedIndexChanged, which opens the meter's
            // current port; a name not in the list selects nothing and no handler runs.
            comboPort.SelectedItem = meter.PortName;
            comboSpeed.SelectedItem = meter.BaudRate.ToString();
            // Index 3 is the fourth designer item, "4 - Все настройки", since buttonSave sends
            // SelectedIndex + 1.
            comboSaveMode.SelectedIndex = 3;
            meter.SetAddress((byte)numAddress.Value);
        }
        #endregion

        #region Порт и адрес
        private void comboPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old port is released before the name changes, then the chosen one is opened.
            meter.Close();
            meter.PortName = (string)comboPort.SelectedItem;
            labelResult.Text = (meter.Open() ? "Порт открыт: " : "Порт не открыт: ") + meter.PortName;
        }

        private void comboSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            meter.BaudRate = Int32.Parse((string)comboSpeed.SelectedItem);
        }

        private void numAddress_ValueChanged(object sender, EventArgs e)
        {
            meter.SetAddress((byte)numAddress.Value);
        }
        #endregion

        #region Комманды
        /// <summary>
        /// Показать результат команды, при ошибке - описание последней ошибки связи
        /// </summary>
        private void ShowResult(bool ok, string text)
        {
            labelResult.Text = ok ? text : "Ошибка:" + meter.GetLastError();
        }

        private void buttonRegim_Click(object sender, EventArgs e)
        {
            int regim = meter.GetRegim();
            ShowResult(regim != 0, "Режим: " + regim);
        }

        private void buttonSN_Click(object sender, EventArgs e)
        {
            string sn = meter.LoadSN();
            // A serial number starting with "-" counts as failure.
            ShowResult(!sn.StartsWith("-"), "Серийный номер: " + sn);
        }

        private void buttonID_Click(object sender, EventArgs e)
        {
            string crc = "", name = "", id = "", ver = "", calib = "", crcP = "";
            bool ok = meter.LoadID(ref crc, ref name, ref id, ref ver, ref calib, ref crcP);
            // No newline precedes "CRC ПО" because calib ends each of its entries with one.
            ShowResult(ok, "CRC идентификатора: " + crc + "\nПО: " + name + "\nID: " + id + "\nВерсия: " + ver
                + "\n" + calib + "CRC ПО: " + crcP);
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            int count = meter.LoadAllParam(progressBar);
            ParametrsIxdevel550 par = meter.GetParam();
            gridParam.Rows.Clear();
            foreach (FieldInfo field in typeof(ParametrsIxdevel550).GetFields())
            {
                //адрес задается в поле "Адрес"
                if (field.Name != "Address")
                {
                    // The name lets buttonSave find the field again, and the value keeps the
                    // field's own boxed type.
                    gridParam.Rows.Add(field.Name, field.GetValue(par));
                }
            }
            ShowResult(count != 0, "Считано регистров: " + count + "\nВремя работы: " + meter.TimeToString(par.WorkingTime)
                + "\nВерсия ПО: " + par.VerPO + "\nДата градуировки: " + par.DateCalib);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Held as object so that, if ParametrsIxdevel550 is a value type, every SetValue
            // changes this one boxed copy, which is then unboxed for SetParam.
            object par = meter.GetParam();
            foreach (DataGridViewRow row in gridParam.Rows)
            {
                FieldInfo field = typeof(ParametrsIxdevel550).GetField((string)row.Cells[0].Value);
                // Cell text is converted with the current culture; text that does not parse throws
                // before SetParam, so nothing is saved.
                field.SetValue(par, Convert.ChangeType(row.Cells[1].Value, field.FieldType));
            }
            meter.SetParam((ParametrsIxdevel550)par);
            //SaveParam не проверяет порт
            ShowResult(meter.IsOpen && meter.SaveParam(comboSaveMode.SelectedIndex + 1, progressBar), "Параметры записаны");
        }

        private void buttonCalibrate_Click(object sender, EventArgs e)
        {
            // Shared by three buttons, each carrying its ComCalibrate command in the Tag set in
            // the designer.
            Button button = (Button)sender;
            ShowResult(meter.SetWaiteState((ComCalibrate)button.Tag), button.Text + ": выполнено");
        }
        #endregion
    }
}
