/*
 * Holds one sensor reading with its ID and TARIH as strings and nullable double values, including
 * five averages that are stored here, not computed.
 */
namespace SocketAsyncServer.dormelia
{
    public class ORTAM_DENETIMI_SENSORLER
    {
        public string ID { get; set; }
        public string TARIH { get; set; }
        public double? DEGER { get; set; }
        public double? SAATLIK_ORTALAMA { get; set; }
        public double? GUNLUK_ORTALAMA { get; set; }
        public double? HAFTALIK_ORTALAMA { get; set; }
        public double? AYLIK_ORTALAMA { get; set; }
        public double? YILLIK_ORTALAMA { get; set; }
    }
}
