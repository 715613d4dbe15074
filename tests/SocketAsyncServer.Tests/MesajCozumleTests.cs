/*
 * These tests run the device-message parser on strings built by Ortam.L for the two known
 * vehicles. They check the decoded time, coordinates, status bits, event alarms, the tagged blocks
 * after the fixed part, CAN/FMS records and the tachograph record, and that bad messages are
 * rejected. The batch entry mesajIsle is driven over a connected socket pair, so the server's
 * replies can be read back with Oku and any unread bytes counted with Bekleyen. Most tests call
 * Ortam.Sifirla first because the lookup tables are static.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SocketAsyncServer.dormelia;
using Xunit;

namespace SocketAsyncServer.Tests
{
    /// <summary>
    /// The device-message parser (mesajCozumle) and the batch entry (mesajIsle), run as the
    /// server runs them, on the two vehicles of Ortam.
    /// </summary>
    public class MesajCozumleTests
    {
        /// <summary>
        /// A fresh MesajYonetimi is built on each call, so only static SABITLER state links one
        /// parse to the next.
        /// </summary>
        static MSJ Coz(string msj) => new MesajYonetimi().mesajCozumle(msj);

        [Fact]
        public void J3_KonumMesaji_BilinenAracIcinCozumlenir()
        {
            Ortam.Sifirla();
            string msj = Ortam.L();
            MSJ m = Coz(msj);

            Assert.Equal("L", m.MESAJ_KODU);
            Assert.Equal(Ortam.Plaka1, m.PLAKA);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 30, 45), m.TARIH_SAAT_CIHAZ); // device time + 3 h
            // Minutes are divided by 60: 41 + 1.2345 / 60 = 41.020575, and 28 + 59.8765 / 60 =
            // 28.99794. Speed: 54 knots × 1.852 = 100.008, which is kept as 100.
            Assert.Equal(41.020575, m.ENLEM.Value, 6);      // 41° 01.2345'
            Assert.Equal(28.9979417, m.BOYLAM.Value, 6);    // 28° 59.8765'
            Assert.Equal(1, m.DURUMLAR.KONTAK);
            Assert.Equal(100, m.UYDUDAN_HIZ);                // 0x36 = 54 knots
            Assert.Equal(116, m.UYDUDAN_TOPLAM_KM);          // 1000 × 0.11575
            Assert.Equal(180, m.YON);
            Assert.Null(m.ALM);
            // The raw message is kept unchanged in ATS_LOG.
            Assert.Equal(msj, m.ATS_LOG);
        }

        // Expected: GIRIS_1..5, KONTAK, CEVIRIM_DISI_VERI, CIKIS_1..3, HIZ_SINIRIN_UZERINDE,
        // AKU_BAGLANTISI_KESIK, MAKSIMUM_DURAKLAMA_DEVAM_EDIYOR.
        [Theory]
        [InlineData("00000000", "1101010000000")] // all bits 0: inputs 1, 2, 4 and ignition active
        [InlineData("000C12AF", "0010101101100")] // bits 12, 13, 19, 22, 24, 26, 28..31 set
        public void DurumBitleri_TersGirislerKontakVeCevrimDisi(string durum, string beklenen)
        {
            Ortam.Sifirla();
            MSJ_DURUMLAR d = Coz(Ortam.L(durum: durum)).DURUMLAR;
            // With every bit cleared, inputs 1, 2 and 4 and the ignition read 1, so these are
            // inverted. GIRIS_3, GIRIS_5 and the other flags read 0 on a cleared bit.
            Assert.Equal(beklenen, string.Concat(d.GIRIS_1, d.GIRIS_2, d.GIRIS_3, d.GIRIS_4, d.GIRIS_5, d.KONTAK,
                d.CEVIRIM_DISI_VERI, d.CIKIS_1, d.CIKIS_2, d.CIKIS_3, d.HIZ_SINIRIN_UZERINDE, d.AKU_BAGLANTISI_KESIK,
                d.MAKSIMUM_DURAKLAMA_DEVAM_EDIYOR));
        }

        /// <summary>
        /// Event 0x00C becomes alarm code "012", its decimal value. The speed alarm puts the
        /// message's satellite speed of 100 into DATA. Every alarm text starts with the plate, and
        /// every alarm is dated.
        /// </summary>
        [Theory]
        [InlineData("003", "003", "HIZ_IHLALI_1", "100")] // speed alarm carries the speed
        [InlineData("00C", "012", "KONTAK_ACILDI", null)] // ignition on
        [InlineData("008", null, null, null)]             // event 8: no alarm
        public void OlayKodu_AlarmAcarYaAcmaz(string olay, string kodu, string grup, string data)
        {
            Ortam.Sifirla();
            MSJ m = Coz(Ortam.L(olay: olay));
            Assert.NotNull(m);
            if (kodu == null) { Assert.Null(m.ALM); return; }
            Assert.Equal(kodu, m.ALM.KODU);
            Assert.Equal(grup, m.ALM.GRUP_KODU);
            Assert.Equal(data, m.ALM.DATA);
            Assert.StartsWith(Ortam.Plaka1 + " - ", m.ALM.ACIKLAMA);
            Assert.NotNull(m.ALM.TARIH);
        }

        /// <summary>
        /// Each row puts a different lead-in before the same three blocks. Reading stays aligned
        /// only if that lead-in is skipped by the right length: 4 characters for event 23, 30 for
        /// event 24 with reason "01", or a whole "09" or analog block. A transparent block on port
        /// 1 lands in TRANSPARAN_DATA2 and leaves TRANSPARAN_DATA null. Altitude 0x01F4 reads as
        /// 500.
        /// </summary>
        [Theory]
        [InlineData("000", "")]                                       // blocks start at 54
        [InlineData("017", "ABCD")]                                   // event 23 skips 4
        [InlineData("000", "09ABCD")]                                 // an "09" block first
        [InlineData("000", "15" + "01" + "00" + "03E8")]              // an analog block of type "01" first
        [InlineData("018", "01" + "0000000000000000000000000000")]   // event 24, reason "01", skips 30
        public void Bloklar_TransparanVeriSonrasiIkiBlokDogruOkunur(string olay, string onEk)
        {
            Ortam.Sifirla();
            // port 1, 6 characters; then satellites 9 and altitude 0x01F4
            MSJ m = Coz(Ortam.L(olay: olay, ekler: onEk + "12" + "01" + "0006" + "A1B2C3" + "0E09" + "0F01F4"));
            Assert.Equal("A1B2C3", m.TRANSPARAN_DATA2);
            Assert.Null(m.TRANSPARAN_DATA);
            Assert.Equal(9, m.UYDU_SAYISI);
            Assert.Equal(500, m.YUKSEKLIK);
        }

        [Fact]
        public void Bloklar_GKuvvetiAnalogPilVeSuruculer()
        {
            Ortam.Sifirla();
            MSJ m = Coz(Ortam.L(ekler: "11" + "05000A"                       // G force x 5, y 0, z 10
                + "15" + "02" + "00" + "03E8" + "00" + "07D0"           // two analog values
                + "19" + "4B"                                           // battery 75 %
                + "41" + "02" + "1122334455667788" + "AABBCCDDEEFF0011")); // two drivers
            // A positive x of 5 fills G_X_SAG and leaves G_X_SOL at 0, and z = 10 fills
            // G_Z_YUKARI.
            Assert.Equal((5, 5, 0, 0, 0, 10, 10), (m.G_X.Value, m.G_X_SAG, m.G_X_SOL, m.G_Y.Value, m.G_Y_ONE, m.G_Z.Value, m.G_Z_YUKARI));
            // Raw analog 0x03E8 = 1000 is scaled by 0.80586 × 11 / 10000, giving about 0.886. The
            // second value, 2000, gives about 1.773.
            Assert.Equal(1000 * 0.80586 * 11 / 10000, m.ANALOG1, 9);
            Assert.Equal(2000 * 0.80586 * 11 / 10000, m.ANALOG2, 9);
            Assert.Equal(75, m.PIL_YUZDESI);
            // The two driver numbers are joined with "-".
            Assert.Equal("1122334455667788-AABBCCDDEEFF0011", m.TAKOGRAF_SURUCU_NUMARASI);
        }

        [Fact]
        public void CanFms_PgnOlcekleri()
        {
            Ortam.Sifirla();
            // The count byte "04" says four records follow, each a 4-character PGN and 16 hex
            // characters. Values are little-endian: the speed bytes 00 50 form 0x5000, and 20480 /
            // 256 = 80.
            MSJ m = Coz(Ortam.L(ekler: "02" + "04"
                + "FEF1" + "0400504C00000000"   // speed 0x5000/256; park brake "01", clutch "01", brake and cruise "00"
                + "FEC1" + "80841E0000000000"   // 0x001E8480 × 5 / 1000 km
                + "F004" + "00007D803E000000"   // torque 0x7D, rpm 0x3E80 × 0.125
                + "FEF5" + "000000E020000000"   // 0x20E0 × 0.03125 = 263 K
                + "0E07"));                     // a block after the CAN records
            Assert.Equal(80, m.CAN_HIZ);
            // Each two-bit switch state is stored plus one, so "01" becomes 2 and "00" becomes 1.
            Assert.Equal((2d, 2d, 1d, 1d), (m.CAN_PARK_FRENI_DURUMU.Value, m.CAN_DEBRIYAJ_DURUMU.Value, m.CAN_FREN_DURUMU.Value, m.CAN_CRUISE_CONTROL_DURUMU.Value));
            // 80 84 1E 00 is 0x001E8480 = 2,000,000, and 2,000,000 × 5 / 1000 = 10000 km. The rpm
            // is 0x3E80 = 16000, and 16000 × 0.125 = 2000.
            Assert.Equal(10000, m.CAN_KM);
            Assert.Equal(2000, m.CAN_MOTOR_DEVRI);
            Assert.Equal(125, m.CAN_MOTOR_TORK);
            // 263 K − 273 = −10 °C. This value is also copied into SENSOR_DEGER, and ISI_TAKIP is
            // set.
            Assert.Equal(-10, m.CAN_ORTAM_SICAKLIGI);
            Assert.Equal(-10, m.SENSOR_DEGER);
            Assert.Equal(1, m.ISI_TAKIP);
            // Reading the satellite block after the four records proves exactly four records were
            // consumed.
            Assert.Equal(7, m.UYDU_SAYISI);
        }

        [Fact]
        public void CanFms_FD7D_GostergeDegerleri()
        {
            Ortam.Sifirla();
            SABITLER._canGostergeKodlari.Add(new CAN_ARAC_EKRAN_GOSTERGE_KODLARI { BLOK_ID = 0, STATUS_ID = 1, ISO_ID = 1, TANIM_TR = "B0" });
            for (int s = 1; s <= 15; s++)
                SABITLER._canGostergeKodlari.Add(new CAN_ARAC_EKRAN_GOSTERGE_KODLARI { BLOK_ID = 1, STATUS_ID = s, ISO_ID = 100 + s, TANIM_TR = "G" + s });

            // byte 1 0x11: telltale 1 "001", block 1; byte 2 0x23: telltale 2 "011", 3 "010";
            // byte 8 0x45: telltale 14 "101", 15 "100"
            MSJ m = Coz(Ortam.L(ekler: "02" + "01" + "FD7D" + "1123000000000045"));

            var g = SABITLER.GetCanGosterge(Ortam.Imei1, true);
            Assert.Equal("001,011,010,000,000,000,000,000,000,000,000,000,000,101,100",
                string.Join(",", g.Where(x => x.BLOK_ID == 1).OrderBy(x => x.STATUS_ID).Select(x => x.DEGER)));
            // The block-0 entry gets no value, because this record carries block 1.
            Assert.Null(g.Single(x => x.BLOK_ID == 0).DEGER);
            Assert.All(SABITLER._canGostergeKodlari, x => Assert.Null(x.DEGER)); // the device has its own copy
            Assert.Contains("101@G1@001", m.CAN_ARAC_GOSTERGE_UYARILARI.Split(';'));
            Assert.Contains("115@G15@100", m.CAN_ARAC_GOSTERGE_UYARILARI.Split(';'));

            // a telltale missing from the table: the blocks after the record are still read
            SABITLER._canGostergeKodlari.RemoveAll(x => x.STATUS_ID == 15);
            // After the status-15 rows are removed, the record is still skipped by its full
            // length, and the following "0E09" block gives 9 satellites.
            Assert.Equal(9, Coz(Ortam.L(imei: Ortam.Imei2, ekler: "02" + "01" + "FD7D" + "1123000000000045" + "0E09")).UYDU_SAYISI);
        }

        // Result: driver 1 / driver 2 driving-time state, driver 1 / 2 work state, cards 1 / 2,
        // speed, direction, performance, alarm, overspeed, motion.
        [Theory]
        [InlineData("5E5E1E510000005A", "HATA_OLUSTU/HATA_OLUSTU/HATA_OLUSTU/SURUS/KART_TAKILI/KART_TAKILI/90/GERI/PERFORMANS_ANALIZ/ALARM_VAR/VAR/VAR")]
        [InlineData("100606000000003C", "SURUS_16_SAAT_DOLDU/SURUS_16_SAAT_DOLDU/RESET/CALISMA/KART_TAKILIDEGIL/KART_TAKILIDEGIL/60/ILERI/NORMAL_PERFORMANS/ALARM_YOK/YOK/YOK")]
        public void CanFms_FE6C_TakografSurucuDurumlari(string kayit, string beklenen)
        {
            Ortam.Sifirla();
            // One FE6C record of 8 bytes. Its last byte is the tachograph speed: 0x5A = 90 in the
            // first row, 0x3C = 60 in the second.
            MSJ m = Coz(Ortam.L(ekler: "02" + "01" + "FE6C" + kayit));
            Assert.Equal(beklenen, string.Join("/", m.TAKOGRAF_SURUCU_1_SURUS_ANALIZI, m.TAKOGRAF_SURUCU_2_SURUS_ANALIZI,
                m.TAKOGRAF_SURUCU_1_CALISMA_DURUMU, m.TAKOGRAF_SURUCU_2_CALISMA_DURUMU, m.TAKOGRAF_SURUCU_1_KART,
                m.TAKOGRAF_SURUCU_2_KART, m.TAKOGRAF_HIZ, m.TAKOGRAF_YON, m.TAKOGRAF_PERFORMANS, m.TAKOGRAF_ALARM,
                m.TAKOGRAF_HIZ_IHLALI, m.TAKOGRAF_ARAC_HAREKETI));
        }

        [Fact]
        public void ModulData_SayiOlmayanOkuma999Verir()
        {
            var y = new MesajYonetimi();
            y._analogSensorTablo.Add(new ANALOG_SENSOR_TABLO { REFERANS = 100, DEGER = 20 });
            // getModulData is not public, so it is reached by reflection through Ortam.Cagir. Both
            // expected values use the same string.Format, so the decimal separator follows the
            // current culture on both sides of the comparison.
            var d = (MODUL_DATA)Ortam.Cagir(y, "getModulData", "MODUL_0", "5;");
            Assert.Equal(new[] { string.Format("{0:0.00}", 999), string.Format("{0:0.00}", 999) }, d.SEN);
        }

        [Theory]
        [InlineData("bilinmeyenImei")]
        [InlineData("harfliImei")]
        [InlineData("kisa")]
        [InlineData("hataliTarih")]
        public void GecersizKonumMesaji_NullVerir(string durum)
        {
            Ortam.Sifirla();
            string msj = durum switch
            {
                "bilinmeyenImei" => Ortam.L(imei: "861234567890999"),
                "harfliImei" => Ortam.L(imei: "86123456789012X"),
                "kisa" => Ortam.L().Substring(0, 40) + "!",
                _ => Ortam.L(tarih: "321324103045"),
            };
            // A valid message must parse first, so the null below comes from the changed field
            // alone and not from empty tables.
            Assert.NotNull(Coz(Ortam.L()));
            Assert.Null(Coz(msj));
        }

        [Fact]
        public void J5_DigerCihazMesajlariVeToplular()
        {
            Ortam.Sifirla();
            using (var c = new Ortam.SoketCifti())
            {
                var y = new MesajYonetimi();
                // ORT, ATS and NAB messages are each answered with the three bytes "ok\n".
                MSJ ort = y.mesajIsle($"C;ORT;{Ortam.Imei1};-12.5;@", c.Sunucu);
                Assert.Equal(("CREA_ORT", -12.5, Ortam.Plaka1), (ort.MESAJ_KODU, ort.SENSOR_DEGER, ort.PLAKA));
                Assert.Equal("ok\n", c.Oku(3));

                // ATS fields are split by "#", and the last one is the DVR time. Here it is read
                // as given, without the +3 h applied to location messages.
                MSJ ats = y.mesajIsle($"C;ATS;{Ortam.Imei1};41.0205#28.9979#1#1#55#9#0#2024-03-15 10:30:45;@", c.Sunucu);
                Assert.Equal(("CREA_ATS", 41.0205, 28.9979, 1, 0, 55, 9), (ats.MESAJ_KODU, ats.ENLEM.Value, ats.BOYLAM.Value,
                    ats.DURUMLAR.KONTAK, ats.DURUMLAR.GIRIS_1, ats.UYDUDAN_HIZ.Value, ats.UYDU_SAYISI.Value));
                Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 45), ats.DVR_ZAMANI);
                Assert.Equal(1, ats.DURUMLAR.SURUCU_EMNIYET_KEMERI);
                Assert.Equal("ok\n", c.Oku(3));

                // The IMEI with "XY" after it still maps to the second vehicle's plate.
                MSJ nab = y.mesajIsle($"&;1;{Ortam.Imei2}XY;0;72", c.Sunucu);
                Assert.Equal(("CREA_NAB", 72, Ortam.Plaka2), (nab.MESAJ_KODU, nab.NABIZ_DEGER, nab.PLAKA));
                Assert.Equal("ok\n", c.Oku(3));

                string ci = $"@C;{Ortam.Imei1};MDL-7;286011234567890;V1.2";
                MSJ cihaz = y.mesajIsle(ci, c.Sunucu);
                Assert.Equal(("C", "MDL-7", "286011234567890", "V1.2", ci), (cihaz.MESAJ_KODU, cihaz.CIHAZ.MODEL_NO, cihaz.CIHAZ.IMSI, cihaz.CIHAZ.VERSIYON, cihaz.ATS_LOG));

                MSJ ping = y.mesajIsle($"@P;{Ortam.Imei2}", c.Sunucu);
                Assert.Equal(("P", Ortam.Plaka2), (ping.MESAJ_KODU, ping.PLAKA));

                foreach (string son in new[] { "!", "C" }) // batches split on "!@" and on "C@"
                {
                    SABITLER._soketKayitLog.Clear();
                    // Each piece of a batch is handled, which is why both IMEIs appear in
                    // _soketKayitLog. Only the last piece is returned.
                    MSJ b = new MesajYonetimi().mesajIsle($"@P;{Ortam.Imei1};1{son}@P;{Ortam.Imei2};2{son}", c.Sunucu);
                    Assert.Equal($"@P;{Ortam.Imei2};2{son}", b.ATS_LOG); // the last piece is returned
                    Assert.Equal(new[] { Ortam.Imei1, Ortam.Imei2 }, SABITLER._soketKayitLog.Keys.OrderBy(k => k)); // each piece handled
                }
                Assert.Equal(0, c.Bekleyen()); // "@C", "@P" and batches of pings get no reply
            }
        }

        [Theory]
        // temperature, volts, full-tank volts and litres, trailer code, input 0, input 1 →
        // stored temperature, tank %, litres, trailer code/plate, first two BIO slots
        [InlineData("-100", "10", 10, 700, "R1", "0", "1", -100, 100, 700, "R1/34R0001", "11")]  // all at the upper/lower edge
        [InlineData("100", "0", 10, 400, "R9", "1", "0", 100, 0, 0, "ESKI/", "00")]             // zero tank, unknown trailer
        [InlineData("100.5", "10.1", 10, 7000, "R1", "1", "1", 7, 33, 44, "R1/34R0001", "01")]  // 100.5°, 101 %, 7070 L: old values kept
        [InlineData("-100.5", "9", 10, 800, "R1", "0", "0", 7, 90, 44, "R1/34R0001", "10")]     // 720 L: old litres kept, 90 % stored
        [InlineData("5", "10.1", 0, 400, "R1", "0", "1", 5, 33, 44, "R1/34R0001", "11")]        // no full voltage: old tank values kept
        public void Ato_SinirlarIcindekiDegerlerSoketeYazilir(string isi, string volt, double fullVolt, double fullLt, string romork,
            string giris0, string giris1, double isiBek, int seviyeBek, int ltBek, string romorkBek, string bioBek)
        {
            Ortam.Sifirla();
            using (var c = new Ortam.SoketCifti())
            {
                SABITLER._cihazlar.Add(new CIHAZLAR { CIHAZ_ID = Ortam.Imei1, PLAKA = Ortam.Plaka1, FULL_DEPO_VOLTAJ = fullVolt, FULL_DEPO_LT = fullLt });
                SABITLER._romorklar.Add(new ROMORK { KODU = "R1", PLAKA = "34R0001" });
                SABITLER._aracBioler.Add(new ARAC_BIO { IMEI = Ortam.Imei1, IO_NO = 1, ADI = "KAPI" });
                var si = new GelenSocketInfo { IMEI = Ortam.Imei1, PLAKA = Ortam.Plaka1, SOCKET = c.Sunucu, MSJ = new MSJ(),
                    ROMORK_SICAKLIK = 7, DEPO_SEVIYE = 33, DEPO_LT = 44, ROMORK_KODU = "ESKI" };
                SABITLER._sockets.Add(si);

                // The fields are the temperature, three unused values, the tank voltage, input 0,
                // input 1, another value, and the trailer code.
                string msj = $"C;ATO;{Ortam.Imei1};{isi};1;2;3;{volt};{giris0};{giris1};0;{romork};@";
                MSJ m = new MesajYonetimi().mesajIsle(msj, c.Sunucu);

                Assert.Equal("ATO", m.MESAJ_KODU);
                Assert.Equal(isiBek, si.ROMORK_SICAKLIK);
                // ROMORK_ISI_KONTROL becomes 1 only when the new temperature is accepted, meaning
                // it lies within ±100. The value 7 marks rows where the old temperature is kept.
                Assert.Equal(isiBek == 7 ? 0 : 1, si.ROMORK_ISI_KONTROL);
                // Tank level is voltage / full voltage: 9 / 10 = 90 % is stored. 10.1 / 10 = 101 %
                // keeps the old 33, as does a full voltage of 0.
                Assert.Equal(seviyeBek, si.DEPO_SEVIYE);
                Assert.Equal(ltBek, si.DEPO_LT);
                Assert.Equal(romorkBek, si.ROMORK_KODU + "/" + si.ROMORK_PLAKA);
                // The first BIO slot is input 0 inverted and the second copies input 1, padded
                // with zeros to 64 characters. For example, inputs "1" and "0" give "00".
                Assert.Equal(bioBek + new string('0', 62), m.BIO);
                Assert.Equal(msj, si.MSJ.TRANSPARAN_DATA);
                Assert.Equal(double.Parse(giris1), m.ORT_DATA.Single(x => x.SENSOR_ADI == "KAPI").SENSOR_DEGER); // I/O 1 is read as is
                // The ATO reply is "ok" without a newline, so exactly two bytes are read.
                Assert.Equal("ok", c.Oku(2));
            }
        }
    }
}
