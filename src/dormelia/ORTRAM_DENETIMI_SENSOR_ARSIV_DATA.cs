/*
 * Plain archive row with IMEI, a non-nullable TARIH, SENSOR_DEGER, KONTROL, SENERYO_ID and a
 * double ISI_DEGER.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class ORTRAM_DENETIMI_SENSOR_ARSIV_DATA
    {
        public string IMEI { get; set; }
        public DateTime TARIH { get; set; }
        public double SENSOR_DEGER { get; set; }
        public string KONTROL { get; set; }
        public int SENERYO_ID { get; set; }
        public double ISI_DEGER { get; set; }
    }
}
