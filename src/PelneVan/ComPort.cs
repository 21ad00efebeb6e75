using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
 
namespace PelneVan
{    
    /// <summary>
    /// Класс com порта
    /// </summary>
    public class ComPort
    {
        #region  Пременные        
        #region Private
        //com порт
        private SerialPort comPort;
        private int m_inLen;
        private int m_comLen;
        private bool b_dataRead;
        //Ожидание приема данных из СОМ порта в циклах
        private UInt32 countCycleWaite;
        //поток чтения ответа под Mono, где событие DataReceived не вызывается
        private Thread monoReader;
        #endregion   
        #region Public
        public static byte[] BuffIn = new byte[300]; 
        #endregion
        #endregion
        #region Конструктор
        //конструктор
        public ComPort()
        {
            m_inLen = 0;
            m_comLen = 0;
            b_dataRead = false;
            // The default wait is 100 cycles of about 1 ms each.
            countCycleWaite = 100;            
            //создаем экземпляр класса
            comPort = new SerialPort();
            //устанавливаем настроки порта
            comPort.Parity = Parity.None; //parity
            comPort.StopBits = StopBits.One; //stop bits (1 stop bit)
            // This timeout also bounds how long ComPortDataReceived keeps reading after the last
            // byte.
            comPort.ReadTimeout = 1000; //устанавливаем таймаут на ожидание приема данных
                       
            //добавляем обработчик события, вызываемый при приеме данных из события
            comPort.DataReceived += new SerialDataReceivedEventHandler(ComPortDataReceived);
        }
        #endregion

        #region Комманды
        /// <summary>
        /// Инициализация com порта
        /// </summary>
        public void Init()
        {
            try 
            {
                // Init only checks that the port can be opened. It reports a failure to the user
                // and always leaves the port closed.
                comPort.Open();                
            }
            catch (Exception ex)
            { 
                MessageBox.Show("СОМ порт не открыт " + ex.Message, "Предупреждение!");                
            }
            try 
            { 
                comPort.Close(); 
            }
            catch { }
        }

        /// <summary>
        /// Функция обработки события приема данных из СОМ порта
        /// </summary>
        private void ComPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] buffer = new byte[9];
            int rl = 0;
            try
            {
                do
                {
                    // Reads in chunks of up to 9 bytes. When no more bytes arrive within
                    // ReadTimeout (1000 ms), SerialPort.Read throws TimeoutException. The empty
                    // catch swallows it and ends the handler, so this handler can hold its event
                    // thread for up to a second after the last byte.
                    rl = comPort.Read(buffer, 0, 9);
                    if (rl > 0)
                    {
                        for (int i = 0; i < rl; i++)
                        {
                            // BuffIn is static, so every ComPort instance writes into the same
                            // 300-byte buffer. Bytes are appended after whatever m_inLen already
                            // counts, and only ClearComPort or lengthRecive resets that count.
                            BuffIn[m_inLen++] = buffer[i];
                        }
                        //смотрим все ли принято
                        if (m_inLen >= m_comLen)
                        {
                            b_dataRead = true;
                        }
                    }
                } while (rl != 0);
            }
            catch { }
        }

        /// <summary>
        /// Получить список свободных портов
        /// </summary>
        /// <param name="coms">Список полученных значений</param>
        /// <returns>Колличество элементов в полученном списке</returns>
        public int GetFreeComs(ref string[] coms)
        {
            int count = 0;
            if (comPort.IsOpen)
            { 
                // SerialPort does not allow PortName to change while the port is open, so the port
                // is closed before a new name is chosen.
                comPort.Close();
            }            
            List<string> lst = new List<string>(SerialPort.GetPortNames());
            if (lst != null)
            {
                foreach (string item in lst)
                {
                    // The caller's array must already have room for every port name the system
                    // reports.
                    coms[count++] = item;
                }
            }
            // Keeps the current port if it is still listed; otherwise the first listed port is
            // taken. With no ports listed the current port stays.
            if (lst.FirstOrDefault(it => it.Trim() == PortName) != null)
            {
                comPort.PortName = this.PortName;
            }
            else if (lst.Count > 0)
            { 
                comPort.PortName = lst.FirstOrDefault();                
            }
            try
            {
                comPort.Open();                
            }
            catch
            {
                MessageBox.Show("СОМ порт не активизирован!!!", "Предупреждение!");
            }
            return count;
        }

        /// <summary>
        /// Закрыть СОМ порт
        /// </summary>
        public void Close()
        {
            if (comPort.IsOpen)
            {
                comPort.Close();
            }            
        }

        /// <summary>
        /// Открыть СОМ порт
        /// </summary>
        /// <returns>если порт открыт успешно то true</returns>
        public bool Open()
        {
            bool rez = false;
            if (!comPort.IsOpen)
            {
                try
                {
                    comPort.Open();
                    // Returns false both when opening fails and when the port was already open.
                    rez = true;
                }
                catch { }
            }
            return rez;
        }
        /// <summary>
        /// Очистка входного буфера СОМ порта
        /// </summary>
        public void ClearComPort()
        { 
            //сбрасывам флаг "данные получены"
            comPort.DiscardInBuffer();
            // The driver buffer is discarded first, then the local count and flag are reset, so
            // the next reply is stored from BuffIn[0].
            m_inLen = 0;
            b_dataRead = false;
        }
        
        /// <summary>
        /// Функция ожидания данных в СОМ порте, выход из функции осуществляется по истечении заданного числа циклов ожидания, либо при получении данных
        /// </summary>
        /// <returns>Если данные получены вернет true, иначе false</returns>
        public bool WaitDataComPort()
        {
            //ставим задержку в 3 мс
            Thread.Sleep(3);
            //ждем прерывания о принятых данных или закивания таймаута
                
            for (int k = (int)countCycleWaite; k > 0; k--)
            {
                // The total wait is about 3 + countCycleWaite ms, so the default 100 gives roughly
                // 103 ms. Sleep(1) often lasts longer on Windows, so the real time can be several
                // times that.
                Thread.Sleep(1);
                if (IsData)
                {
                    break;
                }
            }
            // Returns true on any received byte, even if fewer than lengthCom arrived. Check
            // IsData or lengthRecive when the full reply matters.
            return m_inLen > 0;
        }
        
        /// <summary>
        /// Вывести в СОМ порт данные
        /// </summary>
        /// <param name="data">Буфер данных</param>
        /// <param name="len">Длина данных</param>
        public void Write(byte[] data, int len)
        {
            if (comPort.IsOpen)
            {
                // A closed port makes this a silent no-op, with no exception and no return value.
                comPort.Write(data, 0, len);
                // Mono не вызывает DataReceived: пока порт открыт, ответы принимает фоновый поток
                if (Type.GetType("Mono.Runtime") != null && (monoReader == null || !monoReader.IsAlive))
                {
                    monoReader = new Thread(() => { while (comPort.IsOpen) { ComPortDataReceived(comPort, null); Thread.Sleep(1); } });
                    monoReader.IsBackground = true;
                    monoReader.Start();
                }
            }
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Свойство полученного количества байт от устройства
        /// </summary>
        public int lengthRecive
        {
            get
            {
                return m_inLen;
            }
            set
            {
                m_inLen = value;
            }
        }
        /// <summary>
        /// Свойство устанавливает ожидаемое количество байт для последиющего приема от устройства
        /// </summary>
        public int lengthCom
        {
            get
            {
                return m_comLen;
            }
            set
            {
                m_comLen = value;
            }
        }

        /// <summary>
        /// Данные получены их последнего запроса
        /// </summary>
        public bool IsData
        {
            get 
            {
                return b_dataRead;
            }
        }

        /// <summary>
        /// Кол-во циклов ожидания приема данных из СОМ порта
        /// </summary>
        public UInt32 CountCycleWaite
        {
            get
            {
                return countCycleWaite;
            }
            set
            {
                if (value < 0 || value > 10000)
                {
                    throw new ArgumentOutOfRangeException("Выход за диапазон");
                }
                countCycleWaite = value;
            }
        }
        /// <summary>
        /// Имя СОМ порта
        /// </summary>
        public string PortName
        {
            get
            {
                return comPort.PortName;
            }
            set
            {
                comPort.PortName = value;
            }
        }
        /// <summary>
        /// Скорость обмена
        /// </summary>
        public Int32 BaudRate
        {
            get
            {
                return comPort.BaudRate;
            }
            set
            {
                // Only 4800 to 19200 baud is accepted; values outside that range throw before the
                // port is touched.
                if (value < 4800 || value > 19200)
                {
                    throw new ArgumentOutOfRangeException("Выход за диапазон скорости передачи.");
                }
                comPort.BaudRate = value;
            }
        }
        /// <summary>
        /// Количество бит данных
        /// </summary>
        public Int32 DataBits
        {
            get
            {
                return comPort.DataBits;
            }
            set
            {
                // Only 7 or 8 data bits are accepted.
                if (value < 7 || value > 8)
                {
                    throw new ArgumentOutOfRangeException("Выход за диапазон количества бит.");
                }
                comPort.DataBits = value;
            }
        }
        /// <summary>
        /// Длина стоп бита
        /// </summary>
        public StopBits StopBits
        {
            get
            {
                return comPort.StopBits;
            }
            set
            {
                comPort.StopBits = value;
            }
        }
        /// <summary>
        /// Контроль четности
        /// </summary>
        public Parity Parity
        {
            get
            {
                return comPort.Parity;
            }
            set
            {
                comPort.Parity = value;
            }
        }
        /// <summary>
        /// Флаг открытого порта
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return comPort.IsOpen;
            }
        }
        #endregion
    }
}
