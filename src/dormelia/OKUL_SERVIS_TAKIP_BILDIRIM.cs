/*
 * Plain record of a long? SERVISLER_ID, an int TUR, an IMEI and two nullable int ids.
 */
namespace SocketAsyncServer.dormelia
{
    public class OKUL_SERVIS_TAKIP_BILDIRIM
    {

        public long? SERVISLER_ID { get; set; }
        public int TUR { get; set; }
        public string IMEI { get; set; }
        public int? OGRENCI_ID { get; set; }
        public int? OGRENCI_BILDIRIM_ID { get; set; }
    }
}
