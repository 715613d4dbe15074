/*
 * Plain settings record for one sensor: string ID, IMEI, MODUL and MODUL_PORT, an int IO, TURU,
 * LS_FIRMA_ID and ADI, plus five nullable averages.
 */
namespace SocketAsyncServer.dormelia
{
    public class ORTAM_DENETIMI_SENSOR_SABITLER
    {
        public string ID { get; set; }
        public string IMEI { get; set; }
        public string MODUL { get; set; }
        public string MODUL_PORT { get; set; }
        public int IO { get; set; }
        public string TURU { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public string ADI { get; set; }
        /// <summary>
        /// These averages are held values; nothing in this class fills or updates them.
        /// </summary>
        public double? SAATLIK_ORTALAMA { get; set; }
        public double? GUNLUK_ORTALAMA { get; set; }
        public double? HAFTALIK_ORTALAMA { get; set; }
        public double? AYLIK_ORTALAMA { get; set; }
        public double? YILLIK_ORTALAMA { get; set; }
    }
}
