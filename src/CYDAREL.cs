/*
 * Routes one parcel to a sorting outlet by asking an HTTP service for an outlet number and then
 * sending hex frames over a serial line to one or two switch stages. All settings are read from
 * the application config when an instance is built, and one SerialPort instance is shared by every
 * send. CYDAREL_ComOpen has to succeed before CYDAREL_MoveCar can write anything. CYDAREL_MoveCar
 * gets the outlet from GetPreSortPortBySectionCode and passes it to opt_Car_Actor. opt_Car_Actor
 * picks the stage methods, and each stage method sends a configured direction frame followed by a
 * fixed frame from 执行运转操作.
 */
using System;
using System.IO.Ports;



namespace SOLNEDEX
{
    public class CYDAREL
    {
        /// <summary>
        /// Convert.ToInt32 throws on an empty string, which is what GetAppSettingValue returns for
        /// a missing key, so building an instance fails unless ErrorPort holds an integer.
        /// </summary>
        private int errorPort = Convert.ToInt32(ConfigHelper.GetAppSettingValue("ErrorPort"));
        private string DeviceCode = ConfigHelper.GetAppSettingValue("DeviceCode");
        private string CarPortName = ConfigHelper.GetAppSettingValue("CarPortName");
        /// <summary>
        /// Only "2" and "4" select a layout in opt_Car_Actor; any other value makes every move send
        /// nothing.
        /// </summary>
        private string CarPortNum = ConfigHelper.GetAppSettingValue("CarPortNum");
        /// <summary>
        /// Each of these six values is a hex frame string passed unchanged to Send; Car1 drives the
        /// first stage, Car2 the left stage and Car3 the right stage.
        /// </summary>
        private string Car1MoveR = ConfigHelper.GetAppSettingValue("Car1MoveR");
        private string Car1MoveL = ConfigHelper.GetAppSettingValue("Car1MoveL");
        private string Car2MoveR = ConfigHelper.GetAppSettingValue("Car2MoveR");
        private string Car2MoveL = ConfigHelper.GetAppSettingValue("Car2MoveL");
        private string Car3MoveR = ConfigHelper.GetAppSettingValue("Car3MoveR");
        private string Car3MoveL = ConfigHelper.GetAppSettingValue("Car3MoveL");
        private string ApiUrl = ConfigHelper.GetAppSettingValue("ApiUrl");
        /// <summary>
        /// Opened by ComOpen and written by Send; it is never closed in this class.
        /// </summary>
        private SerialPort ComPort = new SerialPort();


        #region CYDAREL
        public int CYDAREL_ComOpen()
        {
            if (string.IsNullOrWhiteSpace(CarPortName))
            {
                return ResultCodeConst.ParamsIsNullOrEmpty;
            }
            // Fixed line settings of 38400 baud, no parity, 8 data bits and one stop bit; only the
            // port name comes from config.
            return ComOpen(CarPortName, 38400, Parity.None, StopBits.One, 8);
        }

        /// <summary>
        /// Returns Success once the parameters are present, even if the service fails, and SystemError
        /// when a frame can't be written to the line.
        /// </summary>
        public int CYDAREL_MoveCar(string expNo, string sectionCode, string expCompanyCode)
        {
            if (string.IsNullOrWhiteSpace(expNo) || string.IsNullOrWhiteSpace(sectionCode) || string.IsNullOrWhiteSpace(expCompanyCode))
            {
                return ResultCodeConst.ParamsIsNullOrEmpty;
            }
            // Comes back as 0 when the service gives no answer, an empty answer or a non-numeric
            // answer.
            int sNo = GetPreSortPortBySectionCode(expNo, sectionCode, expCompanyCode);
            // For example, an empty reply yields 0, which becomes the ErrorPort value, and that
            // value still goes through opt_Car_Actor, so it only moves anything if it is a valid
            // outlet for the layout.
            sNo = sNo == 0 ? errorPort : sNo;
            try
            {
                // Exceptions from serial writes escape Send and are caught here; a bad hex string
                // is swallowed inside Send instead.
                opt_Car_Actor(sNo);
            }
            catch
            {
                return ResultCodeConst.SystemError;
            }
            return ResultCodeConst.Success;
        }
        #endregion

        #region
        private int GetPreSortPortBySectionCode(string expNo, string sectionCode, string expCompanyCode)
        {
            int sNo = 0;
            try
            {
                string url = ApiUrl + "OCR_GetPreSortPortBySectionCode";
                // DeviceCode from config is sent along with the three caller values as a GET query
                // string.
                string postDataStr = "expNo=" + expNo + "&sectionCode=" + sectionCode + "&expCompanyCode=" + expCompanyCode + "&deviceCode=" + DeviceCode;
                string ApiRes = HttpHelper.HttpGet(url, postDataStr);
                // A non-numeric body makes Convert.ToInt32 throw, and the catch below returns 0.
                sNo = string.IsNullOrWhiteSpace(ApiRes) ? 0 : Convert.ToInt32(ApiRes);
                return sNo;
            }
            catch (Exception)
            {
                return sNo;
            }
        }

        private void opt_Car_Actor(int sNo)
        {
            // In the two-outlet layout only outlets 1 and 2 do anything, each using the first
            // stage alone.
            if (CarPortNum == "2")
            {
                switch (sNo)
                {
                    case 1:
                        MainToL();
                        break;
                    case 2:
                        MainToR();
                        break;
                }
            }
            else if (CarPortNum == "4")
            {
                // In the four-outlet layout the first stage runs, then after 10 ms a side stage
                // runs; for example, 3 sends Car1MoveR and the stage-1 frame, then Car3MoveR and
                // the stage-3 frame.
                switch (sNo)
                {
                    case 1:
                        MainToL();
                        System.Threading.Thread.Sleep(10);
                        LeftToUp();
                        break;
                    case 2:
                        MainToL();
                        System.Threading.Thread.Sleep(10);
                        LeftToDown();
                        break;
                    case 3:
                        MainToR();
                        System.Threading.Thread.Sleep(10);
                        RightToDown();
                        break;
                    case 4:
                        MainToR();
                        System.Threading.Thread.Sleep(10);
                        RightToUp();
                        break;

                }

            }
        }

        private int ComOpen(string portName, int baudRate, Parity parity, StopBits stb, int dataBits)
        {
            try
            {
                // Calling this again on an already open port makes these setters throw, and the
                // call returns SystemError.
                ComPort.PortName = portName;
                ComPort.BaudRate = baudRate;
                ComPort.Parity = parity;
                ComPort.DataBits = dataBits;
                ComPort.StopBits = stb;
                ComPort.Encoding = System.Text.Encoding.Unicode;
                // Throws if the port is missing or in use, which is turned into SystemError.
                ComPort.Open();
                return ResultCodeConst.Success;
            }
            catch
            {
                return ResultCodeConst.SystemError;
            }
        }

        private void Send(string data)
        {
            byte[] buffer = null;
            string str = data;
            try
            {
                // Whitespace and line breaks are stripped, so "8A 01" becomes "8A01" before it is
                // split into pairs.
                str = str.Replace(" ", "");
                str = str.Replace("\r", "");
                str = str.Replace("\n", "");
                // A single digit is left-padded, so "A" becomes "0A"; a longer odd string loses
                // its last character, so "8A0" becomes "8A".
                if (str.Length == 1)
                {
                    str = "0" + str;
                }
                else if (str.Length % 2 != 0)
                {
                    str = str.Remove(str.Length - 1, 1);
                }
                var res = new System.Collections.Generic.List<string>();
                for (int i = 0; i < str.Length; i += 2)
                    res.Add(str.Substring(i, 2));  //Split every two characters
                buffer = new byte[res.Count]; //Create Byte Data return to store HEX data
                for (int i = 0; i < res.Count; i++)
                    buffer[i] = (byte)Convert.ToInt32(res[i], 16); //Convert Hex data to byte data and plugin buffer
            }
            catch
            {
                return;
            }
            // Writes in blocks of 1000 bytes plus the remainder; 2500 bytes go out as 1000,
            // 1000 and 500.
            // A line that is closed or gone throws here, and CYDAREL_MoveCar returns SystemError.
            int buffercount = buffer.Length / 1000;
            for (int i = 0; i < buffercount; i++)
            {
                ComPort.Write(buffer, i * 1000, 1000);
            }
            if (buffer.Length % 1000 != 0)
            {
                ComPort.Write(buffer, buffercount * 1000, buffer.Length % 1000);
            }
        }

        private void MainToR()
        {
            Send(Car1MoveR);
            System.Threading.Thread.Sleep(10);
            执行运转操作(1);
        }

        private void MainToL()
        {
            Send(Car1MoveL);
            System.Threading.Thread.Sleep(10);
            执行运转操作(1);
        }

        private void RightToDown()
        {
            Send(Car3MoveR);
            System.Threading.Thread.Sleep(10);
            执行运转操作(3);
        }

        private void RightToUp()
        {
            Send(Car3MoveL);
            System.Threading.Thread.Sleep(10);
            执行运转操作(3);
        }

        private void LeftToUp()
        {
            Send(Car2MoveR);
            System.Threading.Thread.Sleep(10);
            执行运转操作(2);
        }

        private void LeftToDown()
        {
            Send(Car2MoveL);
            System.Threading.Thread.Sleep(10);
            执行运转操作(2);
        }

        /// <summary>
        /// c selects one of three fixed frames for stage 1, 2 or 3; any other value sends nothing.
        /// </summary>
        private void 执行运转操作(int c)
        {
            if (c == 1)
            {
                Send("8A 01 00 00 00 00 00 01");
            }
            else if (c == 2)
            {
                Send("8A 02 00 00 00 00 00 02");
            }
            else if (c == 3)
            {
                Send("8A 06 00 00 00 00 00 06");
            }
        }
        #endregion
    }
}
