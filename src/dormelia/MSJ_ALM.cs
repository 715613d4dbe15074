/*
 * Plain record with codes and text, an int KAPALI, a nullable TARIH plus a separate string _TARIH,
 * and an ALARM_TAKIP reference that starts null.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class MSJ_ALM
    {
        public string KODU { get; set; }
        public string ACIKLAMA { get; set; }
        public string DATA { get; set; }
        public int KAPALI { get; set; }
        public string GRUP_KODU { get; set; }
        public string GRUP_TANIMI { get; set; }
        public DateTime? TARIH { get; set; }
        public string _TARIH { get; set; }
        public ALARM_TAKIP ALARM_TAKIP { get; set; }
    }
}
