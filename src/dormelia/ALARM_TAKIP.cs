/*
 * Holds one alarm-tracking record for a device. It has the IMEI and plate, optional start and end
 * times, the alarm type with speed, pause and limit values, region flags and a region description,
 * and the GPS text and message linked to the alarm.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class ALARM_TAKIP
    {
        public string IMEI { get; set; }
        public string PLAKA { get; set; }
        /// <summary>
        /// Nullable, so either time can stay unset.
        /// </summary>
        public DateTime? BASLANGIC_TARIHI { get; set; }
        public DateTime? BITIS_TARIHI { get; set; }
        public string ALARM_TIPI { get; set; }
        public int EN_COK_HIZ { get; set; }
        public int EN_COK_DURAKLAMA { get; set; }

        public bool BOLGE_KONTROLU { get; set; }
        public bool GUVENLI_BOLGE { get; set; }
        public string GUVENLI_BOLGE_TANIM { get; set; }
        public int LIMITI { get; set; }
        public int SURE { get; set; } // saniye cinsi 
        //ilgili alarm ile ilgili iot haberleşmesinde bulunacak verileri almak için parametreye ihtiyaç duyuyor 
        public string GPS { get; set; }

        public MSJ MSJ { get; set; }
    }
}
