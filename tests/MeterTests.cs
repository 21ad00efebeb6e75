/*
 * Tests each Ixdevel550 command the form uses against the stub, with a fresh stand per case. They
 * check returned values, read-back after writes, and the error text after a silent or exception
 * reply. Parameter tests call LoadAllParam and then inspect GetParam.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelneVan;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Команды Ixdevel550, как их вызывает MainForm, против заменителя счетчика
    /// </summary>
    public class MeterTests
    {
        /// <summary>
        /// One progress bar, never shown, serves every call that reports progress.
        /// </summary>
        private readonly ToolStripProgressBar bar = new ToolStripProgressBar();

        [Fact]
        public void GetRegim_MasksBit4AndAddsOne()
        {
            using (var stand = new MeterStand(MeterStand.Data()))
            {
                //0x70: маска 0xEF снимает бит 4, биты 5-7 дают 3
                Assert.Equal(4, stand.Meter.GetRegim());
            }
        }

        [Fact]
        public void LoadSN_ReadsSerialNumber()
        {
            using (var stand = new MeterStand(MeterStand.Data()))
            {
                Assert.Equal("123456", stand.Meter.LoadSN());
            }
        }

        [Theory]
        [InlineData("01", "")]
        [InlineData("02", "217E")]
        [InlineData("03", "217E")]
        public void LoadID_ReadsIdentification_SecondCrcFor02And03(string version, string secondCrc)
        {
            using (var stand = new MeterStand(MeterStand.Data(version)))
            {
                string crc = "", name = "", id = "", ver = "", calib = "", crcP = "";
                Assert.True(stand.Meter.LoadID(ref crc, ref name, ref id, ref ver, ref calib, ref crcP));
                Assert.Equal("A53C", crc);
                Assert.Equal("I550", name);
                Assert.Equal("550-01", id);
                Assert.Equal(version, ver);
                // Only versions 02 and 03 are expected to yield the second CRC; 01 leaves crcP
                // empty.
                Assert.Equal(secondCrc, crcP);
                //вторая запись градуировки пустая (0xFF)
                Assert.Equal("Градуировка: 1 - " + new DateTime(2024, 3, 15).ToShortDateString() + "\n2 - "
                    + new DateTime(2025, 6, 2).ToShortDateString() + "\n", calib);
            }
        }

        [Fact]
        public void LoadID_SkipsDayBeyondMonth_EndsWhenSecondCrcReadFails()
        {
            string crc = "", name = "", id = "", ver = "", calib = "", crcP = "";
            //первая запись градуировки - 30.02.2024: пропускается
            using (var stand = new MeterStand(MeterStand.Data().Replace("18 03 0F 01", "18 02 1E 01")))
            {
                Assert.True(stand.Meter.LoadID(ref crc, ref name, ref id, ref ver, ref calib, ref crcP));
                Assert.Equal("Градуировка: 2 - " + new DateTime(2025, 6, 2).ToShortDateString() + "\n", calib);
            }
            //версия 02 без регистров CRC ПО: каждое их чтение - исключение 2
            using (var stand = new MeterStand(MeterStand.Data("02").Replace("224 x 7E 21 00 00 00 00 00 00\n", "")))
            {
                // Run on a task so a read that never finishes fails the test after 10 s instead of
                // hanging it.
                Task<bool> load = Task.Run(() => stand.Meter.LoadID(ref crc, ref name, ref id, ref ver, ref calib, ref crcP));
                Assert.True(load.Wait(10000));
                // With registers 224 onward gone, the stub answers exception 2 and LoadID reports
                // false.
                Assert.False(load.Result);
            }
        }

        [Theory]
        [InlineData("2000", 360)]
        [InlineData("250", 36)]
        [InlineData("50", 3.6)]
        [InlineData("5", 0.36)]
        public void LoadAllParam_ScalesOlderCountersByPulseFactor(string koef, double scale)
        {
            using (var stand = new MeterStand(MeterStand.Data("01", koef)))
            {
                // 19 is the register count LoadAllParam reports for this data, whatever the
                // factor.
                Assert.Equal(19, stand.Meter.LoadAllParam(bar));
                ParametrsIxdevel550 p = stand.Meter.GetParam();
                // Expected counters are the raw values at registers 0 and 2 (100 and 20) times the
                // scale given for the factor, e.g. 100 × 36 = 3600 for 250, to three decimals.
                Assert.Equal(100 * scale, p.Count, 3);
                Assert.Equal(20 * scale, p.CountBack, 3);
                Assert.Equal(7200u, p.WorkingTime);
                Assert.Equal(123456u, p.sNomer);
                Assert.Equal(20.5f, p.CalibrTemper);
                Assert.Equal(12.5f, p.MaxRashod);
                Assert.Equal("3.6.0.0", p.VerPO);
                Assert.Equal("2.6.2024 - 2", p.DateCalib);
            }
        }

        [Fact]
        public void LoadAllParam_Version03_ReadsCountersAt54()
        {
            using (var stand = new MeterStand(MeterStand.Data("03")))
            {
                Assert.Equal(19, stand.Meter.LoadAllParam(bar));
                ParametrsIxdevel550 p = stand.Meter.GetParam();
                // Counts are the integer at 54 plus the float at 58 (5000 + 0.25) and 56 plus 60
                // (300 + 0.5); working time and NSTime come from 62 and 64.
                Assert.Equal(5000.25f, p.Count);
                Assert.Equal(300.5f, p.CountBack);
                Assert.Equal(9000u, p.WorkingTime);
                Assert.Equal(60u, p.NSTime);
            }
        }

        [Fact]
        public void SaveParam_EachModeWritesItsBlock_ReadBackByLoadAllParam()
        {
            using (var stand = new MeterStand(MeterStand.Data()))
            {
                Ixdevel550 m = stand.Meter;
                m.LoadAllParam(bar);
                ParametrsIxdevel550 edited = m.GetParam();
                edited.sNomer = 654321;
                edited.CalibrTemper = 23.25f;
                edited.KoefOutPulse = 400;
                edited.MaxRashod = 20.5f;
                edited.MedFilterU = 7;
                edited.USuply = 12.5f;
                edited.regControl = 1;
                // Each call saves the same edited set with one mode and reads everything back, so
                // a field changes only when that mode's block includes it.
                Func<int, ParametrsIxdevel550> save = mode =>
                {
                    m.SetParam(edited);
                    Assert.True(m.SaveParam(mode, bar));
                    m.LoadAllParam(bar);
                    return m.GetParam();
                };

                // The order 3, 1, 2, 4 leaves each later mode's field unsaved until its turn:
                // after mode 3 the temperature still holds 20.5 from the data.
                ParametrsIxdevel550 r = save(3);
                Assert.Equal(654321u, r.sNomer);
                Assert.Equal(1u, r.regControl);
                Assert.Equal(20.5f, r.CalibrTemper);

                // Mode 1 stores the temperature but leaves the pulse factor at 250.
                r = save(1);
                Assert.Equal(23.25f, r.CalibrTemper);
                Assert.Equal(250f, r.KoefOutPulse);

                // Mode 2 stores pulse factor and maximum flow, while MedFilterU still holds 3.
                r = save(2);
                Assert.Equal(400f, r.KoefOutPulse);
                Assert.Equal(20.5f, r.MaxRashod);
                Assert.Equal(3u, r.MedFilterU);

                // Mode 4 then writes the remaining fields.
                r = save(4);
                Assert.Equal(7u, r.MedFilterU);
                Assert.Equal(12.5f, r.USuply);
            }
        }

        [Fact]
        public void SetWaiteState_CalibrateAndCancelReadBack_RestartNeverTrue()
        {
            using (var stand = new MeterStand(MeterStand.Data()))
            {
                Assert.True(stand.Meter.SetWaiteState(ComCalibrate.calibrate));
                Assert.True(stand.Meter.SetWaiteState(ComCalibrate.cansel));
                // Restart returns false while GetLastError still reports "Ок" rather than a link
                // error.
                Assert.False(stand.Meter.SetWaiteState(ComCalibrate.restart));
                Assert.Equal("Ок", stand.Meter.GetLastError());
            }
        }

        [Fact]
        public void WrongAddress_GivesNoLink()
        {
            using (var stand = new MeterStand(MeterStand.Data()))
            {
                stand.Meter.SetAddress(2);
                // The stub ignores frames for another address, so GetRegim gets no reply and
                // returns 0.
                Assert.Equal(0, stand.Meter.GetRegim());
                Assert.Equal(" Нет связи.", stand.Meter.GetLastError());
            }
        }

        [Fact]
        public void ExceptionReply_GivesItsCode()
        {
            //образ счетчика кончается на регистре 1: чтение регистра 40 - исключение 2
            using (var stand = new MeterStand("0 u 0\n"))
            {
                // A 4-byte image holds registers 0 and 1; the stub's check (start + count) × 2 >
                // length rejects register 40 with exception 2.
                Assert.Equal(0, stand.Meter.GetRegim());
                Assert.Equal(" Неверный адрес памяти устройства.", stand.Meter.GetLastError());
            }
        }
    }
}
