using System;
using System.Collections.Generic;
using System.Reflection;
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
        /// An "@L" location message as a device sends it: 22 characters of prefix and IMEI, the
        /// 54-character header (time, GPS index, position, status, knots, km, heading, event
        /// code), the optional blocks and the closing character.
        /// </summary>
        public static string L(string imei, int knot = 54, string durum = "00000000", string olay = "000", string bloklar = "")
        {
            return "@L000" + imei + "00" + DateTime.UtcNow.ToString("ddMMyyHHmmss") + "4" + "41012345" + "N" + "02858500" + durum + knot.ToString("X4") + "0003E8" + "0B4" + olay + bloklar + "!";
        }

        public static object Cagir(object nesne, string metot, params object[] argumanlar)
        {
            return nesne.GetType().GetMethod(metot, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nesne, argumanlar);
        }

        public static void Ata(object nesne, string alan, object deger)
        {
            nesne.GetType().GetField(alan, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).SetValue(nesne, deger);
        }
    }
}
