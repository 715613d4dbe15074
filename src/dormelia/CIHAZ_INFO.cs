/*
 * Holds a device's model number, IMSI and version, all as strings.
 */
namespace SocketAsyncServer.dormelia
{
    public class CIHAZ_INFO
    {
        public string MODEL_NO { get; set; }
        public string IMSI { get; set; }
        public string VERSIYON { get; set; }
    }
}
