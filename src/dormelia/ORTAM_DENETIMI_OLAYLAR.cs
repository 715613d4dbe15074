/*
 * Plain record for one OLAY row: ids, string TUR and KONTROL, a double DEGER, integer GECIKME and
 * OLAY_TEKRAR_ZAMANI, and a nullable SON_OLAY_TARIHI that stays null until set.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class ORTAM_DENETIMI_OLAYLAR
    {
        public int ID { get; set; }
        public int SENERYO_ID { get; set; }
        public int OLAY_ID { get; set; }
        public string TUR { get; set; }
        public string MODUL_ID { get; set; }
        public int GECIKME { get; set; }
        public double DEGER { get; set; }
        public string KONTROL { get; set; }
        public int SENSOR_ID { get; set; }
        public int OLAY_TEKRAR_ZAMANI { get; set; }
        public DateTime? SON_OLAY_TARIHI { get; set; }
        public int ISI_DEGER { get; set; }
    }
}
