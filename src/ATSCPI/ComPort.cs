using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using DevComponents.DotNetBar;

namespace ATSCPI
{
    /// <summary>
    /// The scanner's SCPI commands over a serial port (ASCII lines ending in '\n'). One lock
    /// serialises the commands, since the fetch timer's thread and the UI both use the port. A
    /// setting is confirmed by asking it back; a timeout or I/O error answers false.
    /// </summary>
    public class ComPort
    {
        public enum eCOM_STATUS { STATUS_CONNECT_ERROR }

        private readonly ComboBoxItem m_cbiPorts;
        private readonly object m_Lock = new object();
        private SerialPort m_Port;
        /// <summary>The port and baud rate that last did not answer; not opened again until the port list changes.</summary>
        private string m_sSilent;

        public string s45_IDN = "";
        public string s45_Model = "";
        public int s45_Channels;
        public string s45_Type = "";
        public string s45_Unit = "";
        /// <summary>Per-channel types; empty where the instrument has one type for all.</summary>
        public List<string> s45_ChTypeList = new List<string>();
        public bool s45_bVoltage;

        public ComPort(ComboBoxItem cbiPorts)
        {
            m_cbiPorts = cbiPorts;
        }

        public bool IsOpen
        {
            get { return m_Port != null && m_Port.IsOpen; }
        }

        /// <summary>
        /// Lists the serial ports. The list changes only when the set of ports did; the selection
        /// stays where its port is still there, else it goes to a port that was not listed before.
        /// An open port that is gone is closed. A port that did not answer is tried again once the list
        /// changed (Scan clears the list).
        /// </summary>
        public void EnumPorts()
        {
            string[] sPorts = SerialPort.GetPortNames().OrderBy(s => s, StringComparer.Ordinal).ToArray();
            string[] sListed = m_cbiPorts.Items.Cast<object>().Select(o => o.ToString()).ToArray();
            if (m_Port != null && !sPorts.Contains(m_Port.PortName))
                Close();
            if (sPorts.SequenceEqual(sListed))
                return;
            m_sSilent = null;
            string sSelected = m_cbiPorts.Text;
            m_cbiPorts.Items.Clear();
            m_cbiPorts.Items.AddRange(sPorts);
            m_cbiPorts.SelectedItem = sPorts.Contains(sSelected) ? sSelected : sPorts.Except(sListed).LastOrDefault();
        }

        /// <summary>
        /// Opens the port and reads the instrument's identity, channels, type, unit and per-channel types.
        /// False at once for the port and baud rate that did not answer last time.
        /// </summary>
        public bool Open(string sPort, int nBaud)
        {
            lock (m_Lock)
            {
                if (sPort + "," + nBaud == m_sSilent)
                    return false;
                Close();
                try
                {
                    m_Port = new SerialPort(sPort, nBaud) { NewLine = "\n", ReadTimeout = 1000, WriteTimeout = 1000 };
                    m_Port.Open();
                    s45_IDN = Query("*IDN?");
                    string[] sa = s45_IDN.Split(',');
                    s45_Model = sa.Length > 1 ? sa[1] : s45_IDN;
                    s45_Channels = int.Parse(Query("CHANnel:COUNt?"));
                    s45_Type = Query("TCOUple:TYPE?");
                    s45_Unit = Query("UNIT:TEMPerature?");
                    string sTypes = Query("CHANnel:TYPE?");
                    s45_ChTypeList = sTypes == "" ? new List<string>() : sTypes.Split(',').ToList();
                    s45_bVoltage = s45_ChTypeList.Count > 0;
                    m_sSilent = null;
                    return true;
                }
                catch (Exception)
                {
                    Close();
                    m_sSilent = sPort + "," + nBaud;
                    return false;
                }
            }
        }

        public void Close()
        {
            lock (m_Lock)
            {
                try
                {
                    if (m_Port != null)
                        m_Port.Close();
                }
                catch (Exception)
                {
                }
                m_Port = null;
            }
        }

        /// <summary>One reading per channel, comma-separated, in the unit set.</summary>
        public bool Fetch(ref string sValues)
        {
            lock (m_Lock)
            {
                try
                {
                    sValues = Query("FETCh?");
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool AT45_SetType(string sType)
        {
            if (SetAndAsk("TCOUple:TYPE " + sType, "TCOUple:TYPE?") != sType)
                return false;
            s45_Type = sType;
            return true;
        }

        public bool AT45_SetUnit(string sUnit)
        {
            if (SetAndAsk("UNIT:TEMPerature " + sUnit, "UNIT:TEMPerature?") != sUnit)
                return false;
            s45_Unit = sUnit;
            return true;
        }

        /// <summary>Sets the type of channel ch (0-based; the instrument counts from 1).</summary>
        public bool AT45_SetChType(int ch, string sType)
        {
            string sTypes = SetAndAsk("CHANnel:TYPE " + (ch + 1) + "," + sType, "CHANnel:TYPE?");
            List<string> list = (sTypes == null) ? new List<string>() : sTypes.Split(',').ToList();
            if (list.ElementAtOrDefault(ch) != sType)
                return false;
            s45_ChTypeList = list;
            return true;
        }

        /// <summary>Sends a setting and answers what the instrument then reports, or null on an error.</summary>
        private string SetAndAsk(string sCommand, string sQuery)
        {
            lock (m_Lock)
            {
                try
                {
                    m_Port.WriteLine(sCommand);
                    return Query(sQuery);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private string Query(string sCommand)
        {
            m_Port.DiscardInBuffer();
            m_Port.WriteLine(sCommand);
            return m_Port.ReadLine().Trim();
        }
    }
}
