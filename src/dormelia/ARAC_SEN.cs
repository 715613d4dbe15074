/*
 * Holds one numbered entry for a device with IMEI, number, name, type, company id and recording
 * period, shaped like ARAC_BIO but using NO.
 */
namespace SocketAsyncServer.dormelia
{
    public class ARAC_SEN
    {
        public int ID { get; set; }
        public string IMEI { get; set; }
        public int NO { get; set; }
        public string ADI { get; set; }
        public int TIPI { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public int KAYIT_SURESI { get; set; }
    }
}
