namespace HIDClass
{
    /// <summary>
    /// 支持的接收器的 VID 与 PID
    /// </summary>
    public class intvp
    {
        public int vid;
        public int pid;
    }
}
