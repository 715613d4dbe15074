/*
 * Plain record of one sensor value with names, LS_FIRMA_ID, an int KAYIT_SURESI and two bool
 * switches, KAYIT and SIL, that start false.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class ORTAM_DENETIMI_SENSOR_DATA
    {
        public DateTime TARIH { get; set; }
        public string SENSOR_ID { get; set; }
        public string MODUL_ADI { get; set; }
        public string SENSOR_ADI { get; set; }
        public double SENSOR_DEGER { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public int KAYIT_SURESI { get; set; }
        public bool KAYIT { get; set; }
        public bool SIL { get; set; }
    }
}
