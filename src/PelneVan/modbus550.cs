using System;

namespace PelneVan
{
    /// <summary>
    /// Modbus RTU master over the serial port; every request is framed, sent, awaited and checked
    /// here, and the reply payload is left word-swapped at the start of ComPort.BuffIn.
    /// </summary>
    public class ModBus:ComPort
    {
        protected byte lastErr;                       //Ошибка связи 0-Ок, 1-(код ошибки)
        protected int countErr;                       //чичесло попыток связи
        public const byte READ_D = 3;           //read holding registers 4х
        public const byte WRITE_D = 16;         //preset multi registers 4х

        private byte[] command = new byte[256];

        public ModBus()
        {
            // Even parity is set for every instance; a port opened with other framing will not
            // talk to the meter.
            Parity = System.IO.Ports.Parity.Even;
        }
        /// <summary>
        /// Maps a status code to operator text: 1-3 and device exception codes read from the reply,
        /// 5 no link, 6 short reply, 7 slave out of range, 8 CRC mismatch, 9 port open failure;
        /// anything else, including 0, gives "Ок".
        /// </summary>
        public string GetLastError(byte err)
        {
            string description = "Ок";

            switch(err)
            {
                case 1: description = " Функция не поддерживается.";
                break;
                case 2: description = " Неверный адрес памяти устройства.";
                break;
                case 3: description = " Количество регистров ошибочно.";
                break;
                case 4: description = " Ошибка чтения регистра.";
                break;
                case 5: description = " Нет связи.";
                break;
                case 6: description = " Данные неполные.";
                break;
                case 7: description = " Адрес модуля превышает диапазон.";
                break;
                case 8: description = " Ошибка CRC.";
                break;
                case 9: description = " Ошибка открытия сом порта.";
                break;
            }
            return description;
        }

        public string GetLastError()
        {
            return GetLastError(lastErr);
        }
        
        /// <summary>
        /// Modbus CRC-16 (reflected polynomial 0xA001, start 0xFFFF) over the first lengh bytes.
        /// The result is byte-swapped at the end so the high byte of crcValue is the low CRC byte,
        /// matching the order callers place on the wire.
        /// </summary>
        private void CRC(byte[] dataBuff,int lengh, ref ushort crcValue)
        {
	        int i;
	        byte CRCH=0; 		
	        ushort tmp_crc;
	        crcValue = 0xFFFF;
	
	        for (i = 0; i < lengh; i++) 
	        {
                // Only the low byte is XORed with the data byte; the high byte is kept, which
                // equals crc ^= data for a 16-bit register.
                CRCH = (byte)(crcValue & 0xFF);
                crcValue = (ushort)(crcValue & 0xFF00);
                crcValue = (ushort)(crcValue + (dataBuff[i] ^ CRCH));
		        for (int j = 0; j < 8; j++) 	    
		        {
			        if ((crcValue & 1) == 1) 
			        {
				        crcValue = (ushort)(crcValue >> 1);
                        crcValue = (ushort)(crcValue ^ 0xA001);
			        } 
			        else 
			        {
				        crcValue = (ushort)(crcValue >> 1);
			        }
		        }
	        }
            tmp_crc = crcValue;
            crcValue = (ushort)(crcValue >> 8);
            tmp_crc <<= 8;         
            crcValue = (ushort)(crcValue + tmp_crc);
        }


        /// <summary>
        /// The CRC occupies the last two bytes of the frame, so len must include them; after the
        /// swap in CRC, data[len-2] gets the low CRC byte and data[len-1] the high, as Modbus RTU
        /// requires.
        /// </summary>
        private void SendDataToComPort(byte[] data,int len)
        {
            ushort buff=0;
            CRC(data, len - 2, ref buff);
            data[len-1] = (byte)buff;
            data[len-2] = (byte)(buff>>8);
            Write(data,len);
        }
        /// <summary>
        /// Expected reply length: a write (16) always answers with 8 bytes, a read with 5 plus two
        /// bytes for each register asked in request bytes 4-5, so a read of 3 values (6 registers)
        /// gives 5 + 6*2 = 17.
        /// </summary>
        private void SetCommInLen(byte[] data)
        {
            if (data[1] == WRITE_D)
            {
                lengthCom = 8;
                return;
            }
            lengthCom = 5; //минимум - адрес, номер функции, количество байт, 2 байта контрольной суммы;

            ushort i = data[4];
            i <<= 8;
            i |= data[5];
            lengthCom += i * 2;
 
        }

        /// <summary>
        /// One request/response exchange; returns 0 on success or an error code. Every failure
        /// increments countErr, which is what ends the callers' retry loops, so a caller must reset
        /// countErr before a loop and test countErr &lt; c_COUNT afterwards.
        /// </summary>
        protected byte WRModBus550(byte slave, byte function, ushort address, ushort count)
        {
            byte Err = 0x05;

            if(slave>247)
            {
                Err = 0x07;//некорректный адрес устройства.
                goto End;
            }

            command[0] = slave;

            if(function == WRITE_D || function == READ_D)
            {
                command[1] = function;
             }
             else
             {
                Err = 0x01;//номер функции неверен.
                goto End;
             }

             // Register addresses above 772 are refused before anything is sent.
             if(address>772)
             {
                Err = 0x02;//некорректный адрес.
                goto End;
             }

            command[2] = (byte)(address>>8);
            command[3] = (byte)(address);

            // Bytes 4-5 carry the register count, two 16-bit registers per 32-bit value, so count 3
            // asks for 6. The 127 limit therefore allows at most 63 values from the caller.
            ushort Len = (ushort)(count*2);//длина данных в байтах.

            if(Len>127)
            {
                Err = 0x03;//недопустимый размер блока данных.
                goto End;
            }

            command[4] = (byte)(Len>>8);
            command[5] = (byte)(Len);

            // Doubled again, then truncated to a byte for the write byte-count field: count 1
            // gives 4, count 12 gives 48.
            Len = (ushort)(Len*2);
  
            //клиентская команда
            int size = 8; 

            if(function == WRITE_D)//если пишем данные - добавляем их к запросу.
            {
                 command[6] = (byte)(Len);
                 size++;
                 // Values are staged by ToCommand at 7 + poz*4, four bytes per word, so the frame
                 // grows by count*4 data bytes.
                 size += count*4;//4 байта на слово - реверс при передаче.
            }
 
            //очищаем входной буфер
            ClearComPort();
            SetCommInLen(command);
            SendDataToComPort(command, size);
 
             
            if(WaitDataComPort()==false)//"Нет связи"
            {
                Err = 5;
                goto End;
            }

            ushort _CRC=0;
            int len = lengthCom;

            // When the reply came back shorter than expected, CRC is checked over the bytes
            // actually received, so a complete Modbus exception frame can still pass and reach the
            // exception check below.
            if(IsData==false)
            {
                len = lengthRecive;
            }
            CRC(ComPort.BuffIn, len - 2, ref _CRC);
            if ((ComPort.BuffIn[len - 1] ^ (byte)_CRC) != 0 || (ComPort.BuffIn[len - 2] ^ (byte)(_CRC >> 8)) != 0)
            {
                Err = 8; //"Ошибка CRC"
                goto End;
            }

            // Bit 7 of the function byte marks a device exception; its code in byte 2 becomes the
            // return value, 1-4 matching GetLastError.
            if((ComPort.BuffIn[1] & 0x80)!=0)
            {
                Err = ComPort.BuffIn[2];//Ошибка, код в третьем байте
                goto End;
            }
            if(IsData==true)
            {
                Err = 0;
                countErr = 0;
                goto End;
            }

            Err = 6; //"Данные неполные"


         // The swap into the buffer start runs on every path, errors included, so BuffIn is
         // overwritten even when the exchange failed.
         End:  	

            lastErr = Err;
            if(Err > 0)
            {
                countErr++;
            }
            ReversCopyByte(ref ComPort.BuffIn,count);
            return Err;
        }
        /// <summary>
        /// Strips the 3-byte header (address, function, byte count) and swaps each byte pair, so
        /// 16-bit big-endian wire words become little-endian for BitConverter. Then clears the
        /// whole buffer and puts count*4 bytes at its start. response must hold at least 3 +
        /// count*4 bytes.
        /// </summary>
        private void ReversCopyByte(ref byte[] response,ushort count)
        {
            byte[] mass2 = new byte[count * 4];
            System.Console.WriteLine(BitConverter.ToString(response));

            for(int i =0;i < count * 4;i += 2)
            {
                mass2[i + 1] = response[3 + i];
                mass2[i + 0] = response[3 + i + 1];
            }
            System.Console.WriteLine("+++++++++++++++++++++++++++++");
            System.Console.WriteLine(BitConverter.ToString(mass2));
            for (int i = 0; i < response.Length; i++)
            {
                response[i] = 0x00;
            }
            mass2.CopyTo(response, 0);
        }

    
        /// <summary>
        /// Stages a value for the next write at 7 + poz*4, just after the byte-count field at index
        /// 6; positions are 4 bytes apart.
        /// </summary>
        public void ToCommand(ushort f,int poz)
        {
            BitConverter.GetBytes(f).CopyTo(command,7+poz*4);
        }
        public void ToCommand(uint   f, int poz)
        {
            BitConverter.GetBytes(f).CopyTo(command, 7 + poz * 4);
        }
        public void ToCommand(float f,int poz)
        {
            BitConverter.GetBytes(f).CopyTo(command, 7 + poz * 4);
        }
        /// <summary>
        /// Reads the value at poz*4 in the swapped buffer; poz counts 4-byte slots, not registers.
        /// </summary>
        public float	FromBufFloat(int poz)   //Достать float
        { 
            return BitConverter.ToSingle(ComPort.BuffIn, poz * 4);
        }
        public uint		FromBufUint(int poz)    //Достать unsigned int
        {
            return BitConverter.ToUInt32(ComPort.BuffIn, poz * 4);
        }
      
        public ushort	FromBufUshort(int poz)	//Достать unsigned short
        {
            return BitConverter.ToUInt16(ComPort.BuffIn, poz * 4);
        }

        /// <summary>
        /// Unlike the other readers, poz here is a raw byte index.
        /// </summary>
        public byte FromBufByte(int poz)
        {
            return ComPort.BuffIn[poz];
        }
    }
    
    
    public enum ComCalibrate 
    {
        cansel =0,
        calibrate=1,
        restart=2
    }

    public struct ParametrsIxdevel550
    {
        public byte Address;
        //регистры (рабочие параметры)
        public float  Count;          //  накопитель
        public float  CountBack;         //  накопитель обрат.потока
        public uint MedFilterU;         //  усреднения канала напряжения
        public uint MedFilterI;         //  усреднения канала потока
        public uint DPT;                //  результат диагностики
        public uint WorkingTime;        //  время работы
        public uint PulseCounter;       //  счетчик импульсов
        public uint AvaragU;            //  диапазон сигнала напряжения
        public uint sNomer;             //  старший серийный номер
        public uint TestTime;
        public uint Circuit;
        public uint Setup;
        public uint CountCalibrPoint;
        

        public float KoefOutPulse;      //  коэффициент передачи
        public float GyeMax;            //  гистерезис
        public float CalibrTemper;      //  температура на которой проведена градуировка
        public float OutFreqMax;        //  максимальная выходная частота
        public float FreqPulse;         //  частота импульсов
        public float MinRashod;         //  минимально изм.расход
        public float MaxRashod;         //  максимально изм.потребление
        public float USuply;            //  напряжение питания канала тока
        public float R;                 //  сопротивление

        public uint regControl;         //  регистр управления  
        public string DateCalib;        //  дата градуировки
        public string VerPO;            //  версия ПО
        public uint NSTime;             //  время до отключения в минутах
    }
}
