/*
 * Two plain classes. GelenSocketInfo bundles a live Socket, its EndPoint and SocketAsyncEventArgs
 * with per-connection identity, counters and the current and previous MSJ. GUNLUK_ARAC_ALARM pairs
 * an IMEI with a date. Nothing here opens, closes or locks anything, so code sharing an instance
 * across async callbacks must synchronize it itself.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SocketAsyncServer.dormelia
{
    public class GelenSocketInfo
    {
        public Socket SOCKET { get; set; }
        public string SOCKET_IP { get; set; }
        public string IMEI { get; set; }
        public string GID { get; set; }
        public string PLAKA { get; set; }
        public DateTime? IMEI_TARIHI { get; set; }
        public DateTime? OLUSTURULMA_TARIHI { get; set; }
        public DateTime? GUNCELLEME_TARIHI { get; set; }
        /// <summary>
        /// MSJ and MSJ_ONCEKI are separate references, and assigning one to the other shares a
        /// single object; keep a copy (for example from MSJ.ShallowCopy) when the previous message
        /// must stay unchanged.
        /// </summary>
        public MSJ MSJ { get; set; }

        public MSJ MSJ_ONCEKI { get; set; }

        public bool SIL { get; set; }
        public long MSJ_ADET { get; set; }
        public EndPoint ENDPOINT { get; set; }

        public bool PRG { get; set; }

        public double ROMORK_SICAKLIK { get; set; }

        public int DEPO_SEVIYE { get; set; }

        public int DEPO_LT { get; set; }

        public string ROMORK_KODU { get; set; }

        public string ROMORK_PLAKA { get; set; }
        public int ROMORK_ISI_KONTROL { get; set; }
        public string SEN { get; set; }
        public string BIO { get; set; }

        /// <summary>
        /// A public field rather than a property, null until assigned.
        /// </summary>
        public SocketAsyncEventArgs _SocketAsyncEventArgs;
    }

    public class GUNLUK_ARAC_ALARM
    {
        public string IMEI { get; set; }
        /// <summary>
        /// TARIH is not nullable, so an unset instance holds DateTime.MinValue.
        /// </summary>
        public DateTime TARIH { get; set; }
    }
}
