/*
 * Holds one reading: the current OA antenna value plus per-channel values.
 */
namespace RENRITIA
{
    public struct DataBuffer
    {
        public double m_fOANow;//当前OA天线值
        public double[] m_fValue;//通道值
    }
}
