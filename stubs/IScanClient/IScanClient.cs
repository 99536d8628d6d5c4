/*
 * Stand-in for the card scanner service's client library (IScanClient, NamedPipeWrapper): a device
 * that no registry serves. It reports one connected, calibrated scanner with paper on. A scan writes
 * a blank white card image to the temp folder (two, "<stem>_0" and "<stem>_1", for a duplex or feeder
 * scan) and posts the registered "SCANMANGERX" message with the scan result "success" to the caller's
 * window, as the service does; a calibration posts its "success" result the same way. Where no
 * user32 exists (Mono on Linux) the message is not posted.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using NamedPipeWrapper;

namespace NamedPipeWrapper
{
    public enum CONNECT_RESULT
    {
        CONNECT_SUCCESS = 0,
        CONNECT_INTERNAL_FAIL = 1,
        CONNECT_PRODUCT_NOT_SUPPORT = 2,
    }
}

namespace IScanClient
{
    public class IScanClientLibrary
    {
        // Message kinds (wParam) and results (lParam) of the service's registered window message.
        private const int MSG_TYPE_SCAN_RTN_VALUE = 3;
        private const int MSG_TYPE_CALIBRATE_RTN = 4;
        private const int RTN_SUCCESS = 0;

        private IntPtr m_hCaller = IntPtr.Zero;
        private IntPtr m_hSecondaryCaller = IntPtr.Zero;
        private bool m_bConnected;
        private string m_strLastCard = string.Empty;

        public IScanClientLibrary(string productName)
        {
        }

        public bool Init(string pipeName, string productName, int timeOutMs)
        {
            return true;
        }

        public CONNECT_RESULT Connect(IntPtr hWnd, bool flag, int timeOutMs)
        {
            m_hCaller = hWnd;
            m_bConnected = true;
            return CONNECT_RESULT.CONNECT_SUCCESS;
        }

        public void DisConnect()
        {
            m_bConnected = false;
        }

        public void UnInit()
        {
        }

        public bool IsMachineConnectedbyProduct()
        {
            return m_bConnected;
        }

        /// <summary>1 = scanner name, 3 = scanner type.</summary>
        public string GetScannerProp(int nProp)
        {
            switch (nProp)
            {
                case 1: return "Card Scanner";
                case 3: return "A8";
                default: return string.Empty;
            }
        }

        public bool IsPaperOn()
        {
            return m_bConnected;
        }

        public bool IsCalibrationNeed()
        {
            return false;
        }

        public void SetCaller(IntPtr hWnd)
        {
            m_hCaller = hWnd;
        }

        public void SetSecondaryCaller(IntPtr hWnd)
        {
            m_hSecondaryCaller = hWnd;
        }

        public void SetCapture()
        {
        }

        public void SetScanDrawObject(IntPtr hWnd, System.Windows.Rect rect)
        {
        }

        public void ShowLogo(int side)
        {
        }

        public void HideLogo()
        {
        }

        public void Calibration()
        {
            Post(MSG_TYPE_CALIBRATE_RTN, RTN_SUCCESS);
        }

        public void ScanCard(bool duplex, bool feeder)
        {
            string strStem = Path.Combine(Path.GetTempPath(), "ScanCard" + DateTime.Now.Ticks);
            if (duplex || feeder)
            {
                m_strLastCard = strStem + "_0.jpg";
                WriteBlankCard(m_strLastCard);
                if (duplex)
                    WriteBlankCard(strStem + "_1.jpg");
            }
            else
            {
                m_strLastCard = strStem + ".jpg";
                WriteBlankCard(m_strLastCard);
            }
            Post(MSG_TYPE_SCAN_RTN_VALUE, RTN_SUCCESS);
        }

        public string GetScanedCardFile()
        {
            return m_strLastCard;
        }

        private static void WriteBlankCard(string strFile)
        {
            using (Bitmap bmp = new Bitmap(1024, 600))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);
                bmp.Save(strFile, ImageFormat.Jpeg);
            }
        }

        private void Post(int wParam, int lParam)
        {
            IntPtr hWnd = m_hSecondaryCaller != IntPtr.Zero ? m_hSecondaryCaller : m_hCaller;
            try
            {
                PostMessage(hWnd, RegisterWindowMessage("SCANMANGERX"), new IntPtr(wParam), new IntPtr(lParam));
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
