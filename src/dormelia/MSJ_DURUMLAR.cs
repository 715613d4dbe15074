/*
 * Holds 24 int members describing one message's state, each starting at 0. Nothing here limits a
 * member to 0 or 1, derives one member from another or checks combinations, so any value the
 * filler writes is kept as is.
 */
namespace SocketAsyncServer.dormelia
{
    public class MSJ_DURUMLAR
    {
        public int GIRIS_1 { get; set; }
        public int GIRIS_2 { get; set; }
        public int GIRIS_3 { get; set; }
        public int KONTAK { get; set; }
        public int AKU { get; set; }
        public int CIKIS_1 { get; set; }
        public int CIKIS_2 { get; set; }
        public int CIKIS_3 { get; set; }
        public int SICAKLIK_SINIRIN_UZERINDE { get; set; }
        public int HIZ_SINIRIN_UZERINDE { get; set; }
        public int GPS_DOLASIM_AKTIF { get; set; }
        public int DELTA_MESAFESI { get; set; }
        public int CEVIRIM_DISI_VERI { get; set; }
        public int RTC_DEGERI_YANLIS { get; set; }
        public int ANINDA_MOTOR_DURDURMA { get; set; }
        public int MAKSIMUM_DURAKLAMA_DEVAM_EDIYOR { get; set; }
        public int ROLENTI_MOTOR_DURUMU { get; set; }
        public int G_SENSOR_ALARMI_DEVAM_EDIYOR { get; set; }
        /// <summary>
        /// GIRIS_4 and GIRIS_5 are declared apart from GIRIS_1 to GIRIS_3, so look members up by
        /// name, not by declaration position.
        /// </summary>
        public int GIRIS_4 { get; set; }
        public int GIRIS_5 { get; set; }
        public int HARICI_GUC_BAGLANTISI_TAKILIMI { get; set; }
        public int SURUCU_EMNIYET_KEMERI { get; set; }
        public int YOLCU_EMNIYET_KEMERI { get; set; }
        public int AKU_BAGLANTISI_KESIK { get; set; }

    }
}
