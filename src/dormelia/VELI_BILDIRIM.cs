/*
 * Carries one record of nullable ids and distances plus text fields and has no logic, since every
 * member is an auto-property that callers read and write directly.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class VELI_BILDIRIM
    {
        /// <summary>
        /// Sets nothing, so each property starts as null, including the Nullable&lt;int&gt; ones.
        /// </summary>
        public VELI_BILDIRIM()
        {
        }

        public Nullable<int> OGRENCI_ID { get; set; }
        public Nullable<int> LS_FIRMA_ID { get; set; }
        public string ISIM { get; set; }
        public Nullable<int> OGRENCI_MESAFE { get; set; }
        public string BILDIRIM_1 { get; set; }
        public string BILDIRIM_2 { get; set; }
        public string BILDIRIM_3 { get; set; }
        public string OGRENCI_KONUM { get; set; }
        public Nullable<int> OKUL_ID { get; set; }
        public string OKUL_ADI { get; set; }
        public string OKUL_KONUM { get; set; }
        public Nullable<int> OKUL_MESAFE { get; set; }
        public string IMEI { get; set; }
        public string VALIDATION_MESSAGE { get; set; }



    }
}
