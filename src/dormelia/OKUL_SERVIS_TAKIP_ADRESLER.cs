/*
 * Plain record joining ids, a name, an address label with nullable coordinates and distance, a
 * notification number, message text and VALIDATION_MESSAGE; no checks run here.
 */
namespace SocketAsyncServer.dormelia
{
    public class OKUL_SERVIS_TAKIP_ADRESLER
    {
        /// <summary>
        /// Empty constructor; nullable members start null, and GSM_ID and MSJ_ID start at 0.
        /// </summary>
        public OKUL_SERVIS_TAKIP_ADRESLER()
        {
        }

        public int? LS_FIRMA_ID { get; set; }
        public long? SERVIS_ID { get; set; }
        public int? SERVIS_ARACI_ID { get; set; }
        public int? GUZERGAH_ID { get; set; }
        public int? EVE_SERVIS { get; set; }
        public int? OKULA_SERVIS { get; set; }
        public int? OGRENCI_ID { get; set; }
        public string OGRENCI_ISIM { get; set; }
        public string ADRES_ADI { get; set; }
        public int? ADRES_MESAFE { get; set; }
        public double? ADRES_ENLEM { get; set; }
        public double? ADRES_BOYLAM { get; set; }
        public int GSM_ID { get; set; }
        public string BILDIRIM_GSM { get; set; }
        /// <summary>
        /// This MSJ is a string, not the MSJ class used elsewhere in this namespace.
        /// </summary>
        public string MSJ { get; set; }
        public int MSJ_ID { get; set; }
        public string VALIDATION_MESSAGE { get; set; }
    }
}
