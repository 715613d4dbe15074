/*
 * Holds the process-wide shared state as static members: the registry of live device sockets,
 * run-time counters and timestamps, config settings read when the class is first used, and
 * database tables cached in memory. onbellek reads a table through tabloOku on first use or when a
 * reload is asked for. The getters return the cached list object itself, so every caller sees and
 * can change the same rows. GetCanGosterge keeps a separate copy of the telltale table per IMEI.
 * The remaining methods convert device protocol fields and send text to a device's sockets.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SocketAsyncServer.dormelia
{
    /// <summary>
    /// Shared state of the server: live sockets, settings, tables cached from the database and
    /// the conversions of the device protocol.
    /// </summary>
    public static class SABITLER
    {
        public static List<GelenSocketInfo> _sockets = new List<GelenSocketInfo>();
        public static string consolImei;
        public static string consolProgram;
        public static string atsProgramlamaImei;
        public static DateTime? soketKontrol;
        public static DateTime? _ioSoketHataSonZamani;
        public static int _ioSoketHataSayisi;
        public static int hataSayisi;
        public static DateTime? isEmriGecmisGuncelleme;
        public static Dictionary<string, SOKET_KAYIT_LOG> _soketKayitLog;
        public static Dictionary<string, string> _soketHizlog;
        public static List<PROGRAMLAMA> _programtakip = new List<PROGRAMLAMA>();
        public static List<ALARM_TAKIP> _alarmTakip = new List<ALARM_TAKIP>();
        public static List<ORTRAM_DENETIMI_SENSOR_ARSIV_DATA> _ortamDenetimiOlay = new List<ORTRAM_DENETIMI_SENSOR_ARSIV_DATA>();
        public static List<ORTAM_DENETIMI_OLAYLAR> _ortamDenetimiEylemler = new List<ORTAM_DENETIMI_OLAYLAR>();

        #region AYARLAR
        /// <summary>
        /// A missing connection string gives null through ?., and a missing app setting is null as
        /// well.
        /// </summary>
        public static string ConnectionStrTracing = ConfigurationManager.ConnectionStrings["TRACING_DB"]?.ConnectionString;
        public static string ConnectionStrMirolorDevice = ConfigurationManager.ConnectionStrings["MIROLOR_DEVICE"]?.ConnectionString;
        public static string OsmBaglanti = ConfigurationManager.ConnectionStrings["OSM"]?.ConnectionString;
        public static string DinlemeAdresi = ConfigurationManager.AppSettings["DinlemeAdresi"];
        public static string IoSoketAdresi = ConfigurationManager.AppSettings["IoSoketAdresi"];
        public static string SmsAdresi = ConfigurationManager.AppSettings["SmsAdresi"];
        public static string AramaAdresi = ConfigurationManager.AppSettings["AramaAdresi"];
        public static string MailSunucusu = ConfigurationManager.AppSettings["MailSunucusu"];
        #endregion

        #region TABLOLAR
        // Each table is read once on first use; a non-zero argument reads it again.
        public static List<ARAC_DETAY> _aracDetaylar;
        public static List<CIHAZLAR> _cihazlar;
        public static List<ROMORK> _romorklar;
        public static List<ARAC_SEN> _aracSenler;
        public static List<ARAC_BIO> _aracBioler;
        public static List<ARAC_PROJELER> _aracProjeler;
        public static List<ORTAM_DENETIMI_OLAYLAR> _ortamDenetimiOlaylar;
        public static List<ARAC_HIZ_LIMITLERI> _aracHizLimitleri;
        public static List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI> _canGostergeKodlari;
        /// <summary>
        /// Keyed by IMEI; GetCanGosterge locks it while reading and adding.
        /// </summary>
        public static Dictionary<string, List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI>> _cihazCanGostergeleri = new Dictionary<string, List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI>>();

        /// <summary>
        /// Reads every row of the query into objects whose properties carry the column names.
        /// A database error is logged and gives an empty list.
        /// </summary>
        public static List<T> tabloOku<T>(string sorgu, string imei = null) where T : new()
        {
            // Rows are added as they are read, so an error partway through returns the rows read
            // before it, not an empty list.
            List<T> liste = new List<T>();
            try
            {
                // Every read uses the TRACING_DB connection string; tables in other databases are
                // reached by three-part names in the query.
                using (SqlConnection con = new SqlConnection(ConnectionStrTracing))
                {
                    using (SqlCommand cmd = new SqlCommand(sorgu, con))
                    {
                        // @IMEI is the only parameter this method can bind, so a query that uses
                        // it needs the imei argument.
                        if (imei != null)
                            cmd.Parameters.Add(new SqlParameter("@IMEI", imei));
                        con.Open();
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                T satir = new T();
                                for (int i = 0; i < dr.FieldCount; i++)
                                {
                                    // GetProperty matches the column name exactly and
                                    // case-sensitively. A column with no matching property, or a
                                    // NULL value, leaves the property at its default.
                                    var p = typeof(T).GetProperty(dr.GetName(i));
                                    if (p != null && dr[i] != DBNull.Value)
                                        p.SetValue(satir, Convert.ChangeType(dr[i], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
                                }
                                liste.Add(satir);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz(typeof(T).Name + " okunamadı: " + ex.Message);
            }
            return liste;
        }

        /// <summary>
        /// ref assigns the static field itself. A failed read stores an empty list, not null, so it
        /// is not retried until a call passes a non-zero yenile. A reload swaps in a new list, and
        /// lists taken earlier keep the old rows.
        /// </summary>
        private static List<T> onbellek<T>(ref List<T> liste, int yenile, string tablo) where T : new()
        {
            if (liste == null || yenile != 0)
                liste = tabloOku<T>("SELECT * FROM " + tablo);
            return liste;
        }

        public static ARAC_DETAY getAracDetay(string imei, int yenile)
        {
            return onbellek(ref _aracDetaylar, yenile, "TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL").Find(x => x.IMEI == imei);
        }

        /// <summary>
        /// Loads one newly defined device into the vehicle cache, replacing any earlier entry.
        /// </summary>
        public static void getYeniCihaz(string imei)
        {
            List<ARAC_DETAY> yeni = tabloOku<ARAC_DETAY>("SELECT * FROM TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL WHERE IMEI = @IMEI", imei);
            if (_aracDetaylar == null)
                _aracDetaylar = new List<ARAC_DETAY>();
            // If the query finds no row, the device is dropped from the cache; no lock is taken
            // around the change.
            _aracDetaylar.RemoveAll(x => x.IMEI == imei);
            _aracDetaylar.AddRange(yeni);
            logYonetimi.logYaz("Yeni cihaz yüklendi: " + imei + " (" + yeni.Count + ")");
        }

        public static List<CIHAZLAR> getCihazlar(int yenile) { return onbellek(ref _cihazlar, yenile, "MIROLOR_DEVICE.dbo.CIHAZLAR"); }
        public static List<ROMORK> getRomorklar(int yenile) { return onbellek(ref _romorklar, yenile, "TRACING_DB.dbo.ROMORK"); }
        public static List<ARAC_SEN> getAracSen(int yenile) { return onbellek(ref _aracSenler, yenile, "TRACING_DB.dbo.ARAC_SEN"); }
        public static List<ARAC_BIO> getAracBio(int yenile) { return onbellek(ref _aracBioler, yenile, "TRACING_DB.dbo.ARAC_BIO"); }
        public static List<ARAC_PROJELER> getAracProjeler(int yenile) { return onbellek(ref _aracProjeler, yenile, "TRACING_DB.dbo.ARAC_PROJELER"); }
        public static List<ARAC_HIZ_LIMITLERI> getAracHizLimitleri(int yenile) { return onbellek(ref _aracHizLimitleri, yenile, "TRACING_DB.dbo.ARAC_HIZ_LIMITLERI"); }
        /// <summary>
        /// The reload flag is fixed at 0, so this method never reads the table again once it is
        /// cached.
        /// </summary>
        public static List<ORTAM_DENETIMI_OLAYLAR> getOrtamDenetimiOlaylar() { return onbellek(ref _ortamDenetimiOlaylar, 0, "TRACING_DB.dbo.ORTAM_DENETIMI_SENSORLER"); }

        /// <summary>
        /// Each device has its own copy of the telltale code table, so the values the FD7D record
        /// writes stay for its next message. With tumu false only the lit telltales are returned.
        /// </summary>
        public static List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI> GetCanGosterge(string imei, bool tumu)
        {
            lock (_cihazCanGostergeleri)
            {
                List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI> gostergeler;
                if (!_cihazCanGostergeleri.TryGetValue(imei, out gostergeler))
                {
                    // If there is no copy yet, a request for lit telltales gets a new empty list
                    // and creates no copy; the copy is first made by a call with tumu true.
                    if (!tumu)
                        return new List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI>();
                    // Each device gets new objects, so values written for one device touch neither
                    // the shared table nor other devices. DEGER is not copied and starts at its
                    // default.
                    gostergeler = onbellek(ref _canGostergeKodlari, 0, "TRACING_DB.dbo.CAN_ARAC_EKRAN_GOSTERGE_KODLARI").Select(x => new CAN_ARAC_EKRAN_GOSTERGE_KODLARI { BLOK_ID = x.BLOK_ID, STATUS_ID = x.STATUS_ID, ISO_ID = x.ISO_ID, TANIM_TR = x.TANIM_TR, TANIM_ENG = x.TANIM_ENG, IMEI = imei }).ToList();
                    _cihazCanGostergeleri[imei] = gostergeler;
                }
                // With tumu true, the stored list itself is handed out, and callers change it in
                // place after the lock is released. With false, a new list is built holding the
                // rows whose DEGER is neither empty nor "000".
                return tumu ? gostergeler : gostergeler.FindAll(x => !string.IsNullOrEmpty(x.DEGER) && x.DEGER != "000");
            }
        }
        #endregion

        /// <summary>
        /// Address of a point from the OSM database; "-1" when none is found.
        /// </summary>
        public static string getOsmAdres(string enlem, string boylam)
        {
            string adres = new npg().getOsmAdres(enlem, boylam);
            return string.IsNullOrEmpty(adres) ? "-1" : adres;
        }

        /// <summary>
        /// Writes the text to every connected socket of the IMEI; false when none took it.
        /// </summary>
        public static bool SendSocket(string imei, string mesaj, int zamanAsimi)
        {
            bool gonderildi = false;
            try
            {
                // FindAll takes a snapshot without locking _sockets, and every open socket of the
                // IMEI is sent the text.
                foreach (GelenSocketInfo s in _sockets.FindAll(x => x.IMEI == imei && x.SOCKET != null && x.SOCKET.Connected))
                {
                    s.SOCKET.SendTimeout = zamanAsimi;
                    // ASCII encoding turns any non-ASCII character into '?'. An exception on one
                    // socket skips the rest and returns false, even when an earlier send went out.
                    s.SOCKET.Send(Encoding.ASCII.GetBytes(mesaj));
                    gonderildi = true;
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz("SendSocket hata oluştu: " + imei + " " + ex.Message);
                return false;
            }
            return gonderildi;
        }

        #region DONUSUMLER
        public static int? ConvertHexToInt(string hex)
        {
            int sonuc;
            // No 0x prefix is allowed: "FF" gives 255, "FFFFFFFF" gives -1, and nine digits
            // overflow to null.
            if (int.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out sonuc))
                return sonuc;
            return null;
        }

        public static string ConvertHexToBinary(string hex)
        {
            // Four bits per hex digit, so "A3" gives "10100011"; a non-hex character throws.
            return string.Concat(hex.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));
        }

        public static string HexString2Ascii(string hex)
        {
            StringBuilder sb = new StringBuilder();
            // Two digits make one character; an odd last digit is dropped, so "41424" reads the
            // same as "4142".
            for (int i = 0; i + 1 < hex.Length; i += 2)
                sb.Append((char)Convert.ToByte(hex.Substring(i, 2), 16));
            return sb.ToString();
        }

        public static bool IsNumeric(string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(c => c >= '0' && c <= '9');
        }

        public static int? parsInt(string s)
        {
            int sonuc;
            return int.TryParse(s, out sonuc) ? sonuc : (int?)null;
        }

        public static double? parsDouble(string s)
        {
            double sonuc;
            // Parsing uses the current culture, so whether '.' or ',' is the decimal separator
            // depends on the machine.
            return double.TryParse(s, out sonuc) ? sonuc : (double?)null;
        }

        public static DateTime? parsDatetime(string s)
        {
            DateTime sonuc;
            // Only two-digit fields in dotted date, space, colon time layout parse; anything else
            // gives null.
            return DateTime.TryParseExact(s, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out sonuc) ? sonuc : (DateTime?)null;
        }

        /// <summary>
        /// NMEA ddmm.mmmm (latitude, 8 digits) or dddmm.mmmm (longitude, 9 digits) without the
        /// point: the last six digits are minutes with four decimals.
        /// </summary>
        public static double? ConvertEnlemBoylam(string s)
        {
            if (!IsNumeric(s) || s.Length < 7)
                return null;
            // Latitude "41005400": degrees 41, minutes 005400/10000 = 0.54, result 41 + 0.54/60 =
            // 41.009. Longitude "028583400": 28 degrees and 58.34 minutes give about 28.9723.
            // Seven digits is the shortest input accepted.
            int derece = Convert.ToInt32(s.Substring(0, s.Length - 6));
            double dakika = Convert.ToInt32(s.Substring(s.Length - 6)) / 10000.0;
            return derece + dakika / 60;
        }

        /// <summary>
        /// Four hex digits of knots to km/h.
        /// </summary>
        public static int? ConvertHizKmSaat(string hex)
        {
            int? knot = ConvertHexToInt(hex);
            if (knot == null)
                return null;
            // 54 knots × 1.852 = 100.008, rounded to 100; Math.Round sends an exact .5 to the even
            // neighbour.
            return (int)Math.Round(knot.Value * 1.852);
        }

        public static string SetBIO(string bio, int index, string deger)
        {
            // Swaps the single character at index for deger. A longer deger makes the string
            // longer, and index must be below the length.
            return bio.Substring(0, index) + deger + bio.Substring(index + 1);
        }

        public static string onlyGetIPString(string endPoint)
        {
            // Keeps everything before the last colon, dropping the port; an endpoint with no colon
            // throws.
            return endPoint.Substring(0, endPoint.LastIndexOf(':'));
        }
        #endregion
    }

    /// <summary>
    /// Last stored time and address of a device, used to throttle its database writes.
    /// </summary>
    public class SOKET_KAYIT_LOG
    {
        public string IMEI { get; set; }
        public DateTime TARIH { get; set; }
        public string ADRES { get; set; }
    }
}
