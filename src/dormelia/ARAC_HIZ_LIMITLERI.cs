/*
 * Holds one speed-limit rule: alarm type, device IMEI, vehicle class, the limit, a duration, a
 * G-force value and a company id.
 */
namespace SocketAsyncServer.dormelia
{
    public class ARAC_HIZ_LIMITLERI
    {
        public int ID { get; set; }
        public string ALARM_TIPI { get; set; }
        public string IMEI { get; set; }
        public int ARAC_SINIFI { get; set; }
        public int HIZ_LIMITI { get; set; }
        public int SURE { get; set; }
        public int G_FORCE { get; set; }
        public int LS_FIRMA_ID { get; set; }
    }
}
