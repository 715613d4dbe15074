/*
 * Links a device IMEI to an action code, with a required start time and a nullable detection time
 * that can stay unset.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class ARAC_PROJE_TESPIT
    {
        public string IMEI { get; set; }
        public string EYLEM_KODU { get; set; }
        public DateTime BASLANGIC_TARIHI { get; set; }
        public DateTime? TESPIT_TARIHI { get; set; }
    }
}
