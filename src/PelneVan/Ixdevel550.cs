/*
 * Reads and writes one device's registers over Modbus through the inherited WRModBus550 call. The
 * device address and the values last read, or about to be written, live in one shared
 * ParametrsIxdevel550 struct. Each exchange runs in a retry loop that watches the shared countErr
 * field: WRModBus550 raises it on each failure and clears it on success, so a loop gives up after
 * c_COUNT failures without a success. After each reply the payload sits at the start of
 * ComPort.BuffIn, and FromBufUint and FromBufFloat read it in 4-byte slots. Set the address and
 * open the port before reading, or the read methods return their defaults. The progress bar passed
 * to the bulk load and save methods is set back to zero when they finish.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PelneVan
{
    public class Ixdevel550 : ModBus
    {
        /// <summary>
        /// Start register of the three-value counter block read by Loadclassic: forward count,
        /// reverse count and working time.
        /// </summary>
        private const ushort adr_Counters = 0;
        /// <summary>
        /// Start register of the six-value counter block, read only when TestVerPO passes; besides
        /// the counters it also holds NSTime.
        /// </summary>
        private const ushort adr_Counters_New = 54;
        
        private const ushort adr_CalPoint = 6;
        private const ushort adr_Freq = 10;
        private const ushort adr_SamplADC = 14;

    
        private const ushort adr_DTP = 36;
        private const ushort adr_sample = 38;

        //Регистры состояния системы
        private const ushort adr_RSCD = 42;
        private const ushort adr_MS = 40;

        private const ushort adr_WM = 44;//запись градуировки

 

        private const ushort adr_id_ver = 155; 
        private const ushort  adr_MFiltrs = 188;
        private const ushort  adr_Temper  = 202;
        private const ushort adr_Modul = 204;

        private const ushort adr_CountPoint = 212;

        private const ushort adr_SN = 196;//серийный номер
        private const ushort adr_Points = 100;//точки градуировки  
        private const ushort adr_RUS = 218;
        private const ushort adr_UR = 198;
        private const ushort adr_WImpuls = 206;
        private const ushort adr_OutFreqMax = 210;
        private const ushort adr_GyeMax = 208;

        private const ushort adr_VerPO = 220;
        private const ushort adr_CRC_P = 224;

        /// <summary>
        /// Retry limit for every loop below. Because a successful exchange clears countErr, it
        /// means three failures with no success between them.
        /// </summary>
        private const ushort c_COUNT = 3;
        private const ushort adr_ID = 140;
        private const ushort adr_ID_MI = 8;
        private const ushort adr_CRC_MI = 50;


        /// <summary>
        /// Shared by all methods. Address selects the slave, and the read methods treat 0 as unset.
        /// The other fields hold values last read from the device, or values that SaveParam will
        /// write.
        /// </summary>
        private ParametrsIxdevel550 param;

        #region Работа с ID 

        //Задать адрес устройства
        public void SetAddress(byte adr)
        {
            // Only stored here and used by the next exchange; WRModBus550 rejects values above
            // 247.
            param.Address = adr;
        }

        //Читаем регим устройства
        public int GetRegim()
        {
            int ret = 0;
             if (IsOpen == false)
                 return ret;
             if (param.Address == 0)
                 return ret;

             // The loop below stops early on any answer other than "no connection" (5), so a CRC
             // or exception error is not retried; only 0 produces a result.
             int Err = 5;
             countErr = 0;
             
             while (countErr < c_COUNT)
             {
                 Err = WRModBus550(param.Address, READ_D, adr_MS, 1);
                 if (Err != 0x05) 
                     break;
             }
             if (Err == 0)
             {
                 // Mask 0x00EF keeps bits 0-3 and 5-7, and the shift drops the low ones, leaving
                 // bits 5-7 as 0..7; the increment gives 1..8. Example: 0x0040 gives (0x40>>5)+1 =
                 // 3. The method returns 0 if the port is closed, the address is unset or the read
                 // fails.
                 ret = (((ushort)FromBufUint(0x00)) & 0x00EF) >> 5;
                 ret ++;
             }
             return ret;
        }


        //Читаем серийный номер устройства 
        public string LoadSN()
        {
            // Returned unchanged when the port is closed, the address is 0 or all attempts fail;
            // on success the serial is also stored in param.sNomer.
            string str = "------------";
            int Err = 5;
            if (IsOpen == false)
                return str;

            if (param.Address == 0)
                return str;

            


            countErr = 0;
            while (countErr < c_COUNT)
            {
                Err = WRModBus550(param.Address, READ_D, adr_SN, 1);
                if (Err == 0)
                {
                    param.sNomer = FromBufUint(0);
                    str = String.Format("{0:G}", param.sNomer);
                    break;
                }
            }
            
            return str;
        }
        //Заружаем ID устройства
        public bool LoadID(ref string id_CRC, ref string id_name_PO, ref string id_ID, ref string id_ver, ref string data_calib, ref string id_CRC_P)
        {
            bool r = false;
            int Err = 5;
           
            if (IsOpen == false)
                return r;

            if (param.Address == 0)
                return r;



            countErr = 0;
            while (countErr < c_COUNT)
            {

                //удачное чтение ID сбрасывает countErr: сохраняем неудачи чтения CRC ПО
                int tries = countErr;
                // Asks for 16 values. After the pairwise byte swap in WRModBus550, the payload
                // starts at BuffIn[0], and only its first 30 bytes are used below.
                Err = WRModBus550(param.Address, READ_D, adr_ID, 16);
                if (Err == 0)
                {
                    countErr = tries;
                    byte[] outBuf = new byte[30];
                    int index = 0;
                    int countInBuf = 0;
                    ushort ic = 0;

                    // Copies 30 bytes: three 4-byte calibration records, a 2-byte gap, the 2-byte
                    // CRC, another 2-byte gap, 4 name bytes, 6 ID bytes and 2 version bytes.
                    for (int i = 0; i < (16 - 1); i++)
                    {
                        outBuf[index++] = ComPort.BuffIn[countInBuf++];
                        outBuf[index++] = ComPort.BuffIn[countInBuf++];
                    }
                    index = 0;

                    // Rebuilt on each pass, so a retry does not append the same lines twice.
                    data_calib = "Градуировка: ";
                    for (int i = 0; i < 3; i++)
                    {
                        // Each record is year, month, day and a fourth byte that is printed before
                        // the date; 0xFF in the fourth byte marks an empty slot, which is skipped
                        // whole.
                        if (outBuf[index + 3] != 0xFF)
                        {
                            DateTime t;
                            int year = outBuf[index++];
                            int month = outBuf[index++];
                            int day = outBuf[index++];

                            // The checks run left to right, so month is already 1..12 when
                            // DaysInMonth is called and the DateTime constructor never gets an
                            // invalid date. A failing record is left out of the text but still
                            // advances index by 4. Example: bytes 24, 3, 15, 2 give "2 - "
                            // followed by 15 March 2024 in the current culture's short date
                            // format.
                            if ((year > 0) && (day > 0) && (month > 0) && month <= 12 && day <= DateTime.DaysInMonth(2000 + year, month) && year <= 99)
                            {

                                t = new DateTime(2000 + year, month, day);

                                data_calib += outBuf[index].ToString() + " - " + t.ToShortDateString() + "\n";
                            }
                            index++;

                        }
                        else
                        {
                            index += 4;
                        }
                    }
                    index += 2;
                    // The CRC is stored low byte first: 0x34 at byte 14 and 0x12 at byte 15 give
                    // 0x1234, shown as "1234".
                    ic = outBuf[index + 1];
                    ic <<= 8;
                    ic += outBuf[index];
                    id_CRC = ic.ToString("X4");
                    index += 4;
                    // The text fields are decoded as UTF-8 exactly as stored, with no trimming of
                    // padding bytes.
                    id_name_PO = System.Text.Encoding.UTF8.GetString(outBuf, index, 4);
                    index += 4;
                    id_ID = System.Text.Encoding.UTF8.GetString(outBuf, index, 6);
                    index += 6;
                    id_ver = System.Text.Encoding.UTF8.GetString(outBuf, index, 2);

                    // Software versions "02" and "03" also need the extra CRC read; on failure the
                    // outer loop retries the full read until c_COUNT failures in all.
                    if (id_ver == "02" || id_ver == "03")
                    {
                        // This read overwrites BuffIn, which is why every field above is parsed
                        // first; this CRC is also low byte first.
                        Err = WRModBus550(param.Address, READ_D, adr_CRC_P, 2);
                        if (Err == 0)
                        {
                            ic = ComPort.BuffIn[0x01];
                            ic <<= 8;
                            ic += ComPort.BuffIn[0x00];

                            id_CRC_P = ic.ToString("X4");

                            r = true;
                            break;
                        }
                    }
                    else
                    {
                        // Any other version succeeds without the extra read and leaves id_CRC_P
                        // unchanged.
                        r = true;
                        break;
                    }
                }
            }
            return r;
        }
        #endregion

        #region Считывание счетчиков с ПО 3.6.
        public String TimeToString(uint time)
        {
            string str = "";
            // Splits seconds into years of 365 days, days, hours and minutes, appending a unit
            // only when its quotient exceeds 1; a quotient of exactly 1 stays in the remainder.
            // Example: 7265 s gives "2 ч.", then 65 s whose minute quotient is 1, so the result is
            // "2 ч. 65 c.".
            UInt32 iter = time /(3600U * 24 * 365);
            if(iter>1)
            {
                time = time % (3600U * 24 * 365);               
                str += iter.ToString() + " г. ";
            }

            iter = time / (3600 * 24);
            if(iter>1)
            {
               time = time % (3600 * 24);
               str += iter.ToString() + " дн. ";
            }

             iter = time / (3600);
            if(iter>1)
            {
               time = time % (3600);
               str += iter.ToString() + " ч. ";
            }

             iter = time /  (60);
            if(iter>1)
            {
               time = time % (60);
               str += iter.ToString() + " мин. ";
            }

            str += time.ToString() + " c.";

            return str;

        }

        /// <summary>
        /// Compares the version's two bytes at the start of the input buffer with "03".
        /// </summary>
        private bool TestVerPO()
        {
            try
            {
            
                // Called right after the adr_id_ver read, whose reply WRModBus550 has already
                // byte-swapped in pairs, so these are the first two bytes of that result.
                if (System.Text.Encoding.UTF8.GetString(ComPort.BuffIn, 0, 2) == "03")
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Counter read used when the newer block is not. On success it returns 3 and sets the bar
        /// to 50; after c_COUNT failures it returns 0 and sets the bar to 0.
        /// </summary>
        private int Loadclassic(ToolStripProgressBar bar)
        {
            int res = 0;

            bar.Value = 0;
            countErr = 0;
            while (countErr < c_COUNT)
            {
                if (WRModBus550(param.Address, READ_D, adr_Counters, 3) == 0)
                {
                    break;
                }
                // Advances the bar by 10 per failed attempt, at most 30.
                bar.Value += 10;
            }

            if (countErr < c_COUNT)
            {
                param.Count = FromBufUint(0);
                param.CountBack = FromBufUint(1);
                param.WorkingTime = FromBufUint(2);
                bar.Value = 50;
                res += 3;
            }
            else
            {
                bar.Value = 0;
            }
            return res;
        }

        /// <summary>
        /// Returns how many values were loaded: 3 for counters plus 16 for settings, so 19 when
        /// every read succeeds, and 0 when the port is closed or the address unset.
        /// </summary>
        public int LoadAllParam(ToolStripProgressBar bar)
        {
            int Ans = 0;
            int count_new = 0;
            



            if (IsOpen == false)
                goto End;
            if (param.Address == 0)
                goto End;

            bar.Value = 0;
            // From here on, countErr is cleared only by a successful exchange or by Loadclassic. A
            // failed version read therefore leaves 1 for the next loop, and a block that ends with
            // c_COUNT failures makes later loops skip at once, so their blocks count as failed.
            countErr = 0;
            #region считываем регистры 
            // If this single read fails, no counter block is read and Ans gets nothing for
            // counters.
            if (WRModBus550(param.Address, READ_D, adr_id_ver, 1) == 0)///узнаем версию ПО
            {
                if (TestVerPO() == true)
                {
                   
                    while (countErr < c_COUNT)
                    {

                        if (WRModBus550(param.Address, READ_D, adr_Counters_New, 6) == 0)
                        {
                            break;
                        }
                        bar.Value += 10;
                    }
                    if (countErr < c_COUNT)
                    {
                        param.Count = FromBufUint(0x00);
                        // Each counter is the uint in slot 0 or 1 plus the float in slot 2 or 3;
                        // count_new = 1 keeps these totals out of the koef scaling below.
                        param.Count += FromBufFloat(0x02);
                        param.CountBack = FromBufUint(0x01);
                        param.CountBack += FromBufFloat(0x03);
                        param.WorkingTime = FromBufUint(0x04);
                        param.NSTime = FromBufUint(0x05);
                        bar.Value = 50;
                        Ans += 3;

                        count_new = 1;
                    }
                    else
                    {
                        Ans += Loadclassic(bar);
                    }
                }
                else
                {
                    Ans += Loadclassic(bar);
                }
            }
            // Reads the 16-value settings block. Slot 8 is not parsed; SaveParam writes the
            // address into that slot.
            while (countErr < c_COUNT)
            {
                if (WRModBus550(param.Address, READ_D, adr_MFiltrs, 16) == 0)
                {
                    break;
                }
                bar.Value += 10;
            }

            if (countErr < c_COUNT)
            {

                bar.Value = 100;
                param.MedFilterU = FromBufUint(0x00);//Диапазон сигнала потока
                param.MedFilterI = FromBufUint(0x01);//0x0BFA//Диапазон потока
                param.DPT = FromBufUint(0x02);//состояние прибора 0 - покой,1-дан.неиспр,2-ток.не изм,3-нереальный вр-изм//
                param.AvaragU = FromBufUint(0x03);//Диапазон сигнала напряжения
                param.sNomer = FromBufUint(0x04);//Серийный номер
                param.USuply = FromBufFloat(0x05);//6V8 напряжение питания
                param.R = FromBufFloat(0x06);//20R Сопротивление линии
                param.CalibrTemper = FromBufFloat(0x07);//28Температура на которой проведена последняя градуировка в градусах цельсия
                param.KoefOutPulse = FromBufFloat(0x09);//Коэффициент передачи импульсы на литр
                param.GyeMax = FromBufFloat(0x0A);//28R Гистерезис
                param.OutFreqMax = FromBufFloat(0x0B);//8HZ Максимальная частота
                param.CountCalibrPoint = FromBufUint(0x0C);
                param.MinRashod = FromBufFloat(0x0D);//Минимально измеренный расход
                param.MaxRashod = FromBufFloat(0x0E);
                param.regControl = FromBufUint(0x0F);


                // Scale chosen from KoefOutPulse: 360 from 1000, 36 from 100, 0.36 below 10, and
                // 3.6 from 10 up to 100. Example: KoefOutPulse 500 gives 36, so a Count of 2.5
                // becomes 90.
                float koef = 3.6f;
                if (param.KoefOutPulse >= 1000.0)
                    koef *= 100;
                else
                    if (param.KoefOutPulse >= 100)
                        koef *= 10;
                else
                        if (param.KoefOutPulse < 10)
                    koef *= 0.1f;

                // Applied only when count_new is 0, that is, when the newer counter block was not
                // used.
                if (count_new == 0)
                {
                    param.Count = param.Count * koef;
                    param.CountBack = param.CountBack * koef;
                }
                Ans += 16;
            }
            while (countErr < c_COUNT)
            {
                // Four values. After the swap, bytes 4-7 hold the software version, printed in
                // reverse order, and bytes 0-3 hold day, month and year with one more byte.
                // Example: bytes 0..3 = 24, 3, 15, 2 give "15.3.2024 - 2".
                if (WRModBus550(param.Address, READ_D, adr_VerPO, 4) == 0)
                {
                    break;
                }
            }
            if (countErr < c_COUNT)
            {
                param.VerPO = ComPort.BuffIn[7] + "." + ComPort.BuffIn[6] + "." + ComPort.BuffIn[5] + "." + ComPort.BuffIn[4];
                param.DateCalib = ComPort.BuffIn[2] + "." + ComPort.BuffIn[1] + "." + (2000 + ComPort.BuffIn[0]) + " - " + ComPort.BuffIn[3];
            }
            else
            {

                // Cleared on failure, so no value from an earlier load remains.
                param.VerPO = "";
                param.DateCalib = "";
            }
        #endregion
        End:
            bar.Value = 0;

            return Ans;
        }
        #endregion

        
        /// <summary>
        /// ParametrsIxdevel550 is a struct, so this returns a copy; the caller's edits take effect
        /// only after SetParam.
        /// </summary>
        public ParametrsIxdevel550 GetParam()
        {
            return param;
        }
        public void SetParam(ParametrsIxdevel550 par)
        {
            param = par;
        }
        //Сохраняем параметры
        public bool SaveParam(int regim, ToolStripProgressBar bar)
        {
            bool r = false;

            countErr = 0;
            bar.Value = 0;
            ushort addr = 0;
            ushort len = 0;
            ushort k = 0;
            // regim picks the block: 4 writes 12 settings at adr_MFiltrs, 2 writes six pulse and
            // flow values at adr_WImpuls, 1 writes the calibration temperature and 3 the serial
            // number. Values go into the shared command buffer by ToCommand slot number and are
            // sent with the matching address and count.
            switch (regim)
            {
                case 4:          //пишем параметры - для кнопки НАСТРАИВАТЬ
                    ToCommand(param.MedFilterU, k++);                                 //диапазон канала напряжения
                    ToCommand(param.MedFilterI, k++);                                 //диапазон канала тока
                    ToCommand(param.DPT, k++);                                        //тип диагностики на простое
                    ToCommand(param.AvaragU, k++);                                    //усреднение усилителя напряжения
                    ToCommand(param.sNomer, k++);                                     //серийный номер
                    ToCommand(param.USuply, k++);                                     //напряжение питания 
                    ToCommand(param.R, k++);                                          //сопротивлениеы
                    ToCommand(param.CalibrTemper, k++);                               //температура градуировки
                    // Slot 8 carries the device address, the slot that LoadAllParam leaves
                    // unparsed.
                    ToCommand((uint)param.Address, k++);                              //адрес периферии - регистр в конце описания в train_data.h



                    ToCommand(param.KoefOutPulse, k++);                               //0x09  k = 9              
                    ToCommand(param.GyeMax, k++);                                     //Гистерезис   k = 10  
                    ToCommand(param.OutFreqMax, k++);                                 //выходная с частота m3m3h        k=11

                    addr = adr_MFiltrs; len = 12;                                     //адрес и длина
                    break;
                case 2:
                    ToCommand(param.KoefOutPulse, 0);                               //0x09  k = 0              
                    ToCommand(param.GyeMax, 1);                                     //Гистерезис   k = 1  
                    ToCommand(param.OutFreqMax, 2);                                 //выходная с частота m3m3h        k=2
                    ToCommand(param.CountCalibrPoint, 3);                           //точки градуировки
                    ToCommand(param.MinRashod, 4);
                    ToCommand(param.MaxRashod, 5);
                    len = 6;
                    addr = adr_WImpuls;
                    break;
                case 1:  // Запись температур для градуировки 
                    ToCommand(param.CalibrTemper, 0);//Температура для градуировки
                    len = 1;
                    addr = adr_Temper;
                    break;
                case 3:
                    ToCommand(param.sNomer, 0);//Серийный номер
                    len = 1;
                    addr = adr_SN;
                    break;
            }

            // Progress is 40 before the data write, then +10 after it and +10 after the control
            // register; the bar is always reset to 0 at the end.
            bar.Value += 40;
            while (countErr < c_COUNT)
            {
                // If any write here or below reaches c_COUNT failures, the later writes are not
                // sent and the method returns false.
                if (WRModBus550(param.Address, WRITE_D, addr, len) == 0)
                    break;
            }
            if (countErr < c_COUNT)
            {
                bar.Value += 10;
                countErr = 0;
                // Each save that gets this far then writes regControl to adr_RUS; slot 0 can be
                // reused because the data write has already been sent.
                ToCommand(param.regControl, 0);
                while (countErr < c_COUNT)
                {
                    if (WRModBus550(param.Address, WRITE_D, adr_RUS, 1) == 0)
                        break;
                }
                if (countErr < c_COUNT)
                {
                    bar.Value += 10;
                    if (regim != 4)
                    {
                        //На случай сохранения серийного
                        countErr = 0;
                        // For every mode except 4, the serial is written again after the control
                        // register, even when regim 3 has already written it.
                        ToCommand(param.sNomer, 0);//Серийный номер
                        len = 1;
                        addr = adr_SN;
                        while (countErr < c_COUNT)
                        {
                            if (WRModBus550(param.Address, WRITE_D, addr, 1) == 0)
                            {
                                break;
                            }
                        }
                        if (countErr < c_COUNT)
                        {
                            r = true;
                        }

                    }
                    else
                    {
                        r = true;
                    }
                }
            }
            bar.Value = 0;
            return r;
        }

     
        public bool SetWaiteState(ComCalibrate t)
        {
            bool r = false;
           
            if (IsOpen == false)
                return r;

            if (param.Address == 0)
                return r;


            // Command codes: 2 for cancel, 4 for restart, and 1 for calibrate and any other enum
            // value.
            uint state = 1;
            if (t == ComCalibrate.cansel)
            {
                state = 2;
            }

            if (t == ComCalibrate.restart)
            {
                state = 4;
            }
            ToCommand(state, 0);
            countErr = 0;
            while (countErr < c_COUNT)
            {

                if (WRModBus550(param.Address, WRITE_D, adr_WM, 1) == 0)
                {
                    break;
                }
            }
            if (countErr < c_COUNT)
            {
                // Waits 100 ms, then reads the register back, retrying only failed reads. The
                // result is true only when it reads 0 after cancel or 1 after calibrate; any other
                // value ends with false.
                Thread.Sleep(100);
                countErr = 0;
                while (countErr < c_COUNT)
                {

                    if (WRModBus550(param.Address, READ_D, adr_WM, 1) == 0)
                    {
                        if (FromBufUint(0) == 0 && state == 2)
                        {
                            r = true;
                            break;
                        }

                        if (FromBufUint(0) == 1 && state == 1)
                        {
                            r = true;
                            break;
                        }
                        break;
                    }
                }
            }
            return r;

        }

    }
}
