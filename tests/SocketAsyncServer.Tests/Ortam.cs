/*
 * Gives the tests a shared fixture. Sifirla resets the static SABITLER tables to two known
 * vehicles and empty lists, and L builds an "@L" device message from fixed-width fields.
 * SoketCifti opens a real loopback connection, so server code can write to Sunucu while the test
 * reads what arrives at Cihaz. Cagir and Ata reach instance methods and fields by reflection. All
 * tests share the static state, so parallel test runs are disabled for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using SocketAsyncServer.dormelia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SocketAsyncServer.Tests
{
    /// <summary>
    /// Puts the program's shared state back to a known start: two vehicles and empty rule tables,
    /// so no test reads another's leftovers or reaches a database it did not start.
    /// </summary>
    public static class Ortam
    {
        public const string Imei1 = "861234567890123";
        public const string Plaka1 = "34ABC123";
        public const string Imei2 = "861234567890125";
        public const string Plaka2 = "06DEF456";

        public static void Sifirla()
        {
            // Some tables are cleared in place and others are replaced with new instances.
            // Clearing in place keeps any reference already held to the same object valid.
            SABITLER._sockets.Clear();
            SABITLER._alarmTakip.Clear();
            SABITLER._programtakip.Clear();
            SABITLER._ortamDenetimiOlay.Clear();
            SABITLER._ortamDenetimiEylemler.Clear();
            SABITLER._soketKayitLog = new Dictionary<string, SOKET_KAYIT_LOG>();
            SABITLER._soketHizlog = new Dictionary<string, string>();
            SABITLER.consolImei = null;
            SABITLER.consolProgram = null;
            SABITLER.atsProgramlamaImei = null;
            SABITLER.isEmriGecmisGuncelleme = null;
            // Only the first vehicle carries CAN and tachograph values, so tests can compare a
            // vehicle with these fields set against one left at defaults.
            SABITLER._aracDetaylar = new List<ARAC_DETAY>
            {
                new ARAC_DETAY { IMEI = Imei1, PLAKA = Plaka1, ARAC_ID = 1, LS_FIRMA_ID = 95, KAYIT_ZAMAN = 30, ARAC_SINIFI = 1, CAN_HIZ = 50, CAN_KM = 1000, TAKOGRAF_HIZ = 50, CAN_YAKIT_DEPO_SEVIYE = 60 },
                new ARAC_DETAY { IMEI = Imei2, PLAKA = Plaka2, ARAC_ID = 2, LS_FIRMA_ID = 95, KAYIT_ZAMAN = 30, ARAC_SINIFI = 2 },
            };
            SABITLER._cihazlar = new List<CIHAZLAR>();
            SABITLER._romorklar = new List<ROMORK>();
            SABITLER._aracSenler = new List<ARAC_SEN>();
            SABITLER._aracBioler = new List<ARAC_BIO>();
            SABITLER._aracProjeler = new List<ARAC_PROJELER>();
            SABITLER._ortamDenetimiOlaylar = new List<ORTAM_DENETIMI_OLAYLAR>();
            SABITLER._aracHizLimitleri = new List<ARAC_HIZ_LIMITLERI>();
            SABITLER._canGostergeKodlari = new List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI>();
            SABITLER._cihazCanGostergeleri.Clear();
        }

        /// <summary>
        /// An "@L" message: "@L;01" + IMEI (raw 5..19) + ";0" + payload (raw 22..) + "!". Payload:
        /// date 0..11, GPS index 12, latitude 13..20, longitude 21..29, status 30..37 (durum, 8 hex
        /// digits), speed 38..41, km 42..47, heading 48..50, event 51..53, optional blocks from 54.
        /// </summary>
        public static string L(string imei = Imei1, string tarih = "150324103045", string durum = "00000000", string olay = "000", string ekler = "", int knot = 54)
        {
            // Every field has a set width, so the offsets in the summary hold only while tarih,
            // durum and olay keep 12, 8 and 3 characters. knot is written as four uppercase hex
            // digits, so the default 54 becomes "0036".
            string yuk = tarih + "4" + "41012345" + "028598765" + durum + knot.ToString("X4") + "0003E8" + "0B4" + olay + ekler;
            return "@L;01" + imei + ";0" + yuk + "!";
        }

        /// <summary>A loopback TCP pair: Sunucu is the server-side socket, Cihaz the device.</summary>
        public sealed class SoketCifti : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            /// </summary>
            readonly TcpListener dinleyici = new TcpListener(IPAddress.Loopback, 0);
            public readonly TcpClient Cihaz = new TcpClient();
            public readonly Socket Sunucu;

            public SoketCifti()
            {
                dinleyici.Start();
                // Connecting before AcceptSocket works on one thread, because the connection waits
                // in the listener's backlog until it is accepted.
                Cihaz.Connect(IPAddress.Loopback, ((IPEndPoint)dinleyici.LocalEndpoint).Port);
                Sunucu = dinleyici.AcceptSocket();
                // With a 5000 ms timeout, a read that gets no data throws instead of hanging the
                // test.
                Cihaz.ReceiveTimeout = 5000;
            }

            public string Oku(int n)
            {
                var b = new byte[n];
                int o = 0, r;
                while (o < n && (r = Cihaz.GetStream().Read(b, o, n - o)) > 0) o += r;
                return Encoding.ASCII.GetString(b, 0, o);
            }

            /// <summary>
            /// The 200 ms pause gives data sent by the server time to arrive before Available
            /// counts the unread bytes.
            /// </summary>
            public int Bekleyen() { System.Threading.Thread.Sleep(200); return Cihaz.Available; }

            public void Dispose() { Cihaz.Close(); Sunucu.Close(); dinleyici.Stop(); }
        }

        public static object Cagir(object nesne, string metot, params object[] argumanlar)
        {
            // If no non-public instance method has that name, GetMethod yields null and the call
            // fails. An exception thrown by the method itself comes back wrapped by Invoke.
            return nesne.GetType().GetMethod(metot, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nesne, argumanlar);
        }

        public static void Ata(object nesne, string alan, object deger)
        {
            // Finds instance fields only, public or not. A value of the wrong type makes SetValue
            // throw.
            nesne.GetType().GetField(alan, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).SetValue(nesne, deger);
        }
    }
}
