namespace RENRITIA
{
    //声明窗体回传数据委托
    public delegate void UpdateMainForm(double[] fValueArray);
    //声明窗体串口状态委托
    public delegate void UpdateMainFormStatus(ATSCPI.ComPort.eCOM_STATUS status);

    //声明状态更新委托
    public delegate void UpdateState();
}
