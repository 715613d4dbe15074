/*
 * Plain record for one analysis row with IMEI, three DateTime values and double measures. Nothing
 * here computes YOLCULUK_SURESI from BASLAMA_ZAMANI and BITIS_ZAMANI, so the code filling it must
 * keep them consistent.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class MSJ_KONTAK_ANALIZI
    {
        public string IMEI { get; set; }
        /// <summary>
        /// Non-nullable DateTimes hold DateTime.MinValue when left unset.
        /// </summary>
        public DateTime TARIH { get; set; }
        public DateTime BASLAMA_ZAMANI { get; set; }
        public DateTime BITIS_ZAMANI { get; set; }
        public double YOLCULUK_SURESI { get; set; }
        public double YOLCULUK_UZUNLUGU { get; set; }
        public double HIZ_LIMIT_UZERINDE_SEYIR_SURESI { get; set; }
        public double EN_YUKSEK_HIZ { get; set; }
        public double ILK_HAREKETE_KADAR_R { get; set; }
        public double ILK_HAREKETTEN_DURANAKAR_R { get; set; }
        public double DURDUKTAN_KONTAK_KAPATILANA_KADAR_R { get; set; }
        public string LOG_GUID_ID { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public string RF_KART_ID { get; set; }
    }
}
