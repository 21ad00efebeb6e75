/*
 * Test fixture that starts the meter stub under socat on a pseudo-terminal and opens an Ixdevel550
 * on it; Dispose tears both down. The assembly attribute runs tests one at a time, so stands and
 * forms never compete for a port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PelneVan;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Заменитель счетчика (stubs/Meter) на виртуальном порту socat с данными теста
    /// и Ixdevel550, открытый на этом порту
    /// </summary>
    class MeterStand : IDisposable
    {
        public readonly string Port;
        public readonly Ixdevel550 Meter = new Ixdevel550();
        private readonly Process socat;

        public MeterStand(string data, byte address = 1, string port = null)
        {
            // A fresh directory per stand keeps data files and default port links apart.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "meter.txt");
            File.WriteAllText(file, data);
            Port = port ?? Path.Combine(dir, "tty");
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Meter.exe");
            // socat makes a raw pty without echo, links it at Port and pipes its traffic to the
            // stub, started with the address and data file.
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + Port + " EXEC:\"mono " + exe + " " + address + " " + file + "\"") { UseShellExecute = false });
            // Waits up to 100 × 50 ms = 5 s for the link; the constructor goes on even if it never
            // appears.
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
            {
                Thread.Sleep(50);
            }
            Meter.PortName = Port;
            Meter.Open();
            Meter.SetAddress(address);
        }

        /// <summary>
        /// Данные счетчика: версия ПО в регистрах 154-155, импульсов на литр в 206
        /// </summary>
        public static string Data(string version = "01", string koef = "250")
        {
            // Each line is "register type value" as the stub reads it; version and pulse factor
            // are the only parts a test can vary.
            return "0 u 100\n2 u 20\n4 u 7200\n40 u 112\n44 u 0\n"
                + "54 u 5000\n56 u 300\n58 f 0.25\n60 f 0.5\n62 u 9000\n64 u 60\n"
                + "140 x 18 03 0F 01 00 00 00 FF 19 06 02 02\n147 x 3C A5\n149 s I550\n151 s 550-01\n154 s " + version + "\n155 s " + version + "\n"
                + "188 u 3\n190 u 4\n192 u 0\n194 u 2\n196 u 123456\n198 f 24\n200 f 250\n202 f 20.5\n204 u 1\n"
                + "206 f " + koef + "\n208 f 0.5\n210 f 1000\n212 u 8\n214 f 0.01\n216 f 12.5\n218 u 0\n"
                + "220 x 18 06 02 02 00 00 06 03\n224 x 7E 21 00 00 00 00 00 00\n";
        }

        public void Dispose()
        {
            //сначала socat: порт отключается, и поток чтения ComPort не ждет таймаута на закрытом порту
            socat.Kill();
            socat.WaitForExit();
            Meter.Close();
            // Removes the pty link at Port.
            File.Delete(Port);
        }
    }
}
