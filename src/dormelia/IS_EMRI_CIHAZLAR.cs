/*
 * Plain record linking a PLAKA and IMEI to integer ids; every int defaults to 0 when unset.
 */
namespace SocketAsyncServer.dormelia
{
    public class IS_EMRI_CIHAZLAR
    {
        public int ID { get; set; }
        public string PLAKA { get; set; }
        public string IMEI { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public int PROJE_ID { get; set; }
        public int TEKNISYEN_ID { get; set; }
    }
}
