/*
 * Holds one logged message as both text and raw bytes, with a nullable time and ARAC_ID and a
 * KAYIT bool that starts false; plain data, no behavior.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class DB_DATA_LOG
    {
        public string LOG_GUID_ID { get; set; }
        public string MSG_STR { get; set; }
        public byte[] MSG_BYTE { get; set; }
        public DateTime? TARIH { get; set; }
        public string IP_ADRES { get; set; }
        public string IMEI { get; set; }
        public int? ARAC_ID { get; set; }
        public bool KAYIT { get; set; }
    }
}
