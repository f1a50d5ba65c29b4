/*
 * Holds one logged record: its number, date-time text, per-channel value strings and two OA time
 * values. The Add overloads fill these, and m_fOANow is parsed from the date-time text.
 */
using System;

namespace RENRITIA {
    public class RealData {
        public int m_lNo;
        public string m_dt;
        public string[] m_sValueArray;
        public double m_fOAZero;
        public double m_fOANow;
        public RealData(int nCount) {
            m_sValueArray = new string[nCount];
        }

        public void Add(double fOAZero) {
            m_fOAZero = fOAZero;
        }

        public void Add(int lNo, double fOAZero, string dt) {
            m_lNo = lNo;
            m_fOAZero = fOAZero;
            m_dt = dt;
            m_fOANow = DateTime.Parse(dt).ToOADate();
        }

        /// <summary>
        /// An array of a different length is ignored rather than stored.
        /// </summary>
        public void Add(string[] sValueArray) {
            if (m_sValueArray.Length == sValueArray.Length)
                m_sValueArray = sValueArray;
        }

        /// <summary>
        /// An index at or past the end of the array is ignored.
        /// </summary>
        public void Add(int n, string sValue) {
            if (n < m_sValueArray.Length)
                m_sValueArray[n] = sValue;
        }
    }
}
