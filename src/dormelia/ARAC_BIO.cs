/*
 * Holds one numbered input entry for a device: IMEI, IO number, name, type, company id and
 * recording period.
 */
namespace SocketAsyncServer.dormelia
{
    public class ARAC_BIO
    {
        public int ID { get; set; }
        public string IMEI { get; set; }
        public int IO_NO { get; set; }
        public string ADI { get; set; }
        public int TIPI { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public int KAYIT_SURESI { get; set; }
    }
}
