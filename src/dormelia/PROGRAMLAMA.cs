/*
 * Plain record tracking one PROGRAM_KODU for an IMEI and PLAKA. It holds send and reply attempt
 * counts with nullable times, a DOGRULAMA_KODU and DOGRULAMA_CEVAP pair, IS_EMRI_ID and
 * SOKET_TARIHI. The counters start at 0, and nothing here increments them.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class PROGRAMLAMA
    {
        public int ID { get; set; }
        public string IMEI { get; set; }
        public string PLAKA { get; set; }
        public DateTime? GONDERIM_DENEME_TARIHI { get; set; }
        public int GONDERIM_SAYISI { get; set; }
        public DateTime? GONDERIM_TARIHI { get; set; }
        public DateTime? CEVAP_DENEME_TARIHI { get; set; }
        public int CEVAP_DENEME_SAYISI { get; set; }
        public string PROGRAM_KODU { get; set; }
        public string DOGRULAMA_KODU { get; set; }
        public string DOGRULAMA_CEVAP { get; set; }
        public int GONDERIM_TEKRAR_DENEME { get; set; }
        public int IS_EMRI_ID { get; set; }
        public DateTime? SOKET_TARIHI { get; set; }
    }
}
