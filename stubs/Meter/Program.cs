// Заглушка: заменитель счетчика Ixdevel550 (устройство не воссоздается).
// Ведомый Modbus RTU: принимает запросы из stdin и отвечает в stdout; socat связывает их
// с виртуальным последовательным портом. Функции 3 и 16 с CRC-16.
// Регистры хранятся как образ в байтах little-endian: запись копирует байты данных кадра
// как есть, чтение передает каждый регистр старшим байтом вперед.
// Запуск: Meter.exe адрес файл_данных
// Строка файла данных: "регистр тип значение", тип u - uint, f - float, s - строка ASCII,
// x - байты в hex через пробел; после # - комментарий. Образ кончается на последнем
// заданном регистре, за ним - исключение 2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Meter
{
    static class Program
    {
        #region Переменные
        private static byte slave;
        private static byte[] image = new byte[0];
        //регистр команды градуировки: 2 - отмена, 4 - перезапуск возвращают его в 0
        private const int adr_WM = 44;
        #endregion

        static void Main(string[] args)
        {
            slave = Byte.Parse(args[0]);
            foreach (string line in File.ReadAllLines(args[1]))
            {
                string[] f = line.Split('#')[0].Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 3)
                {
                    Put(Int32.Parse(f[0]), ToBytes(f[1], f[2].Trim()));
                }
            }
            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            byte[] req = new byte[300];
            while (ReadAll(input, req, 0, 2))
            {
                //запись: 7 байт заголовка, данные по счетчику байт и CRC; чтение: 8 байт
                bool write = req[1] == 16;
                if (!ReadAll(input, req, 2, write ? 5 : 6) || (write && !ReadAll(input, req, 7, req[6] + 2)))
                {
                    break;
                }
                int len = write ? 9 + req[6] : 8;
                //чужой адрес или неверная CRC - молчим
                if (req[0] != slave || Crc(req, len - 2) != (req[len - 2] | req[len - 1] << 8))
                {
                    continue;
                }
                byte[] reply = Answer(req);
                ushort crc = Crc(reply, reply.Length);
                reply = reply.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
                output.Write(reply, 0, reply.Length);
                output.Flush();
            }
        }

        /// <summary>
        /// Ответ на запрос без CRC
        /// </summary>
        private static byte[] Answer(byte[] req)
        {
            int start = req[2] << 8 | req[3];
            int count = req[4] << 8 | req[5];
            if (req[1] != 3 && req[1] != 16)
            {
                return new byte[] { slave, (byte)(req[1] | 0x80), 1 };
            }
            if ((start + count) * 2 > image.Length)
            {
                return new byte[] { slave, (byte)(req[1] | 0x80), 2 };
            }
            if (req[1] == 16)
            {
                Put(start, req.Skip(7).Take(req[6]).ToArray());
                uint command = BitConverter.ToUInt32(image, adr_WM * 2);
                if (start == adr_WM && (command == 2 || command == 4))
                {
                    Put(adr_WM, new byte[4]);
                }
                return req.Take(6).ToArray();
            }
            List<byte> reply = new List<byte> { slave, 3, (byte)(count * 2) };
            for (int r = start; r < start + count; r++)
            {
                reply.Add(image[r * 2 + 1]);
                reply.Add(image[r * 2]);
            }
            return reply.ToArray();
        }

        private static byte[] ToBytes(string type, string value)
        {
            switch (type)
            {
                case "u": return BitConverter.GetBytes(UInt32.Parse(value));
                case "f": return BitConverter.GetBytes(Single.Parse(value, CultureInfo.InvariantCulture));
                case "s": return Encoding.ASCII.GetBytes(value);
                default: return value.Split(' ').Select(b => Byte.Parse(b, NumberStyles.HexNumber)).ToArray();
            }
        }

        /// <summary>
        /// Положить байты в образ с регистра reg, расширяя образ до целого регистра
        /// </summary>
        private static void Put(int reg, byte[] data)
        {
            int end = (reg * 2 + data.Length + 1) & ~1;
            if (end > image.Length)
            {
                Array.Resize(ref image, end);
            }
            data.CopyTo(image, reg * 2);
        }

        private static bool ReadAll(Stream s, byte[] buf, int at, int n)
        {
            while (n > 0)
            {
                int r = s.Read(buf, at, n);
                if (r <= 0)
                {
                    return false;
                }
                at += r;
                n -= r;
            }
            return true;
        }

        /// <summary>
        /// CRC-16 Modbus: полином 0xA001, начальное значение 0xFFFF
        /// </summary>
        private static ushort Crc(byte[] data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }
            return crc;
        }
    }
}
