/*
 * Maps a block, status and ISO id to Turkish and English descriptions, together with the value
 * reported for one device IMEI.
 */
namespace SocketAsyncServer.dormelia
{
    public class CAN_ARAC_EKRAN_GOSTERGE_KODLARI
    {
        public int BLOK_ID { get; set; }
        public int STATUS_ID { get; set; }
        public int ISO_ID { get; set; }
        public string TANIM_TR { get; set; }
        public string TANIM_ENG { get; set; }
        public string DEGER { get; set; }
        public string IMEI { get; set; }
    }
}
