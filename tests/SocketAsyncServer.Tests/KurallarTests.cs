/*
 * These tests cover the rules applied while device messages are handled: the CAN speed and
 * distance fix, the one-save-per-interval throttle, G-force alarms, loading the cached vehicle
 * table, the telltale copies kept per device, and the delayed environment rules. Every test starts
 * from static SABITLER tables that the constructor resets. Database effects are checked by
 * counting the SQL rows recorded by h.Sql, after a short sleep or a Bekle wait.
 */
using System;
using SocketAsyncServer.dormelia;
using Xunit;

namespace SocketAsyncServer.Tests
{
    /// <summary>
    /// The rules the jobs rest on: plausibility fixes, the storage throttle, the G-force alarms,
    /// the cached tables, the telltales kept per device and the delayed environment rules.
    /// </summary>
    [Collection("Hostlar")]
    public class KurallarTests
    {
        private readonly Hostlar h;

        public KurallarTests(Hostlar h)
        {
            this.h = h;
            // xUnit builds a new instance for every test, so this reset runs before each one, and
            // entries a test adds to the shared static lists do not leak into the next.
            Ortam.Sifirla();
        }

        /// <summary>
        /// Each row seeds a stored speed on the first vehicle and a previous message for Imei1,
        /// then checks the CAN_HIZ that msjCozumle keeps. For example, in the first row 40 to 190
        /// is a jump of 150, which is over 100, so the stored 50 replaces the reading. When the
        /// stored speed is also 255, the satellite speed of 30 is used.
        /// </summary>
        [Theory]
        [InlineData(40, 190, 50, 1, 50)]   // jump of more than 100: the stored speed
        [InlineData(40, 255, 50, 1, 50)]   // 255 marks a bad reading
        [InlineData(40, 190, 255, 1, 30)]  // stored speed is 255 too: the satellite speed
        [InlineData(40, 60, 50, 1, 60)]    // a plausible reading stays
        [InlineData(40, 60, 50, 0, 0)]     // ignition off: stopped whatever the sensors say
        public void CanHiziOncekiMesajaGoreDuzeltilir(double onceki, double yeni, double kayitli, int kontak, double beklenen)
        {
            SABITLER._aracDetaylar[0].CAN_HIZ = kayitli;
            SABITLER._sockets.Add(new GelenSocketInfo { IMEI = Ortam.Imei1, MSJ_ONCEKI = new MSJ { CAN_HIZ = onceki, CAN_KM = 1000 } });
            // The new CAN_KM of 1020 is a 20 km step, yet every row expects the previous 1000 to
            // come back. UYDUDAN_HIZ 30 is the value the third row falls back to.
            MSJ msj = new MSJ { IMEI = Ortam.Imei1, MESAJ_KODU = "L", CAN_HIZ = yeni, CAN_KM = 1020, UYDUDAN_HIZ = 30, DURUMLAR = new MSJ_DURUMLAR { KONTAK = kontak, CEVIRIM_DISI_VERI = 1 } };
            new MesajYonetimi().msjCozumle(msj, "127.0.0.1", null);
            Assert.Equal(beklenen, msj.CAN_HIZ);
            Assert.Equal(1000, msj.CAN_KM);
        }

        [Fact]
        public void AyniCihazinMesajiKayitSuresindeBirKezSaklanir()
        {
            // A second message from Imei1 inside the save interval is not added to _msj1, but a
            // message from another device is. A message with KAYIT_KONTROL set, or with the
            // offline-data status bit set, is added anyway, which brings the count to 4.
            var m = new MesajYonetimi();
            m.setMsjData(m.mesajCozumle("@P;" + Ortam.Imei1 + ";1!"));
            m.setMsjData(m.mesajCozumle("@P;" + Ortam.Imei1 + ";2!"));
            Assert.Single(m._msj1);
            m.setMsjData(m.mesajCozumle("@P;" + Ortam.Imei2 + ";1!"));
            Assert.Equal(2, m._msj1.Count);

            MSJ zorunlu = m.mesajCozumle("@P;" + Ortam.Imei1 + ";3!");
            zorunlu.KAYIT_KONTROL = true;
            m.setMsjData(zorunlu);
            MSJ cevrimdisi = m.mesajCozumle("@P;" + Ortam.Imei1 + ";4!");
            cevrimdisi.DURUMLAR = new MSJ_DURUMLAR { CEVIRIM_DISI_VERI = 1 };
            m.setMsjData(cevrimdisi);
            Assert.Equal(4, m._msj1.Count);
        }

        [Theory]
        [InlineData("ANI_FREN", 60, 27, false, true)]
        [InlineData("ANI_FREN", 60, 50, false, false)]     // the drop is within the rule
        [InlineData("ANI_FREN", 60, 5, false, true)]       // braking to below the rule's speed
        [InlineData("ANI_FREN", 60, 27, true, true)]       // previous message without status
        [InlineData("ANI_HIZLANMA", 27, 60, false, true)]
        [InlineData("ANI_HIZLANMA", 27, 60, true, true)]
        [InlineData("ANI_HIZLANMA", 60, 27, false, false)] // a drop is no acceleration
        public void GKuvvetliHizDegisimiAlarmVerir(string tip, int oncekiKnot, int knot, bool oncekiDurumsuz, bool alarm)
        {
            // The rule registered for each row has vehicle class 1, speed limit 20, time 5 and
            // G-force 5. For ANI_FREN, 60 to 27 raises an alarm and 60 to 50 does not. An alarm
            // both sets KAYIT_KONTROL and writes a row tagged with the alarm type.
            SABITLER._aracHizLimitleri.Add(new ARAC_HIZ_LIMITLERI { ALARM_TIPI = tip, ARAC_SINIFI = 1, HIZ_LIMITI = 20, SURE = 5, G_FORCE = 5 });
            var m = new MesajYonetimi();
            MSJ onceki = m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: oncekiKnot, ekler: "11030400"));
            // A previous message with null DURUMLAR must still be compared rather than skipped, so
            // rows with this flag expect the same alarm as rows without it.
            if (oncekiDurumsuz) onceki.DURUMLAR = null;
            SABITLER._sockets.Add(new GelenSocketInfo { IMEI = Ortam.Imei1, MSJ_ONCEKI = onceki });
            int once = h.Sql.Satirlar(tip).Count;
            MSJ msj = m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: knot, ekler: "110F0F00"));
            Assert.Equal(alarm, msj.KAYIT_KONTROL);
            // The alarm row is written after mesajCozumle returns, so the count is taken only
            // after this pause.
            System.Threading.Thread.Sleep(300);
            Assert.Equal(alarm, h.Sql.Satirlar(tip).Count > once);
        }

        [Fact]
        public void TablolarBirKezOkunurSifirdisiYenidenOkur()
        {
            // Nulling the table makes the next lookup load the whole table. An IMEI that is not in
            // the table returns null without starting a second load, so the count rises by one.
            // The later call with 1 as the second argument causes one more full-table query.
            SABITLER._aracDetaylar = null;
            const string tumTablo = "\"table\":\"ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL\",\"params\":{}";
            int once = h.Sql.Satirlar(tumTablo).Count;
            Assert.Equal("34ABC123", SABITLER.getAracDetay(Ortam.Imei1, 0).PLAKA);
            Assert.Null(SABITLER.getAracDetay("000000000000000", 0));
            h.Sql.Bekle(10, tumTablo);
            Assert.Equal(once + 1, h.Sql.Satirlar(tumTablo).Count);
            SABITLER.getAracDetay(Ortam.Imei1, 1);
            System.Threading.Thread.Sleep(300);
            Assert.Equal(once + 2, h.Sql.Satirlar(tumTablo).Count);
        }

        [Fact]
        public void YananGostergelerSonrakiMesajdaGonderilir()
        {
            // All fifteen telltales of block 1 are registered so that the device copy holds one
            // entry per status.
            for (int i = 1; i <= 15; i++)
                SABITLER._canGostergeKodlari.Add(new CAN_ARAC_EKRAN_GOSTERGE_KODLARI { BLOK_ID = 1, STATUS_ID = i, ISO_ID = 100 + i, TANIM_TR = "G" + i });
            var m = new MesajYonetimi();
            // FMS record FD7D: block 1, telltale 1 lit ("001" in bits 1-3 of byte 1), the rest off.
            m.mesajCozumle(Ortam.L(Ortam.Imei1, ekler: "0201FD7D1100000000000000"));
            // Passing true returns every telltale in the device copy. Passing false returns only
            // the lit ones, which here is the single ISO 101.
            Assert.Equal(15, SABITLER.GetCanGosterge(Ortam.Imei1, true).Count);
            Assert.Equal(101, Assert.Single(SABITLER.GetCanGosterge(Ortam.Imei1, false)).ISO_ID);

            MSJ sonraki = new MSJ { IMEI = Ortam.Imei1, DURUMLAR = new MSJ_DURUMLAR { CEVIRIM_DISI_VERI = 1 } };
            m.msjCozumle(sonraki, "127.0.0.1", null);
            // The next message from the same device carries the lit telltale as ISO, an empty
            // field, then the value "001". Imei2 never sent a record, so it has no lit telltales.
            Assert.Equal("101@@001", sonraki.CAN_ARAC_GOSTERGE_UYARILARI);
            Assert.Empty(SABITLER.GetCanGosterge(Ortam.Imei2, false));
        }

        [Fact]
        public void GecikmeliOrtamKuraliSureDolunca_TekrarZamanindaBirKezCalisir()
        {
            // Rule 6 fires for Imei2 when the ISI reading is below 2, after a delay of 1 and with
            // a repeat time of 15. The 1100 ms sleeps show the delay is counted in seconds.
            SABITLER._ortamDenetimiOlaylar.Add(new ORTAM_DENETIMI_OLAYLAR { ID = 6, SENERYO_ID = 8, TUR = "ISI", MODUL_ID = Ortam.Imei2, KONTROL = "KUCUK", DEGER = 2, GECIKME = 1, OLAY_TEKRAR_ZAMANI = 15 });
            var m = new MesajYonetimi();
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";1;@");
            // The first reading below the limit only queues a waiting entry, and no action is
            // taken yet.
            Assert.Single(SABITLER._ortamDenetimiOlay);
            Assert.Empty(SABITLER._ortamDenetimiEylemler);
            // A reading back past the limit drops the waiting entry, the next one starts it again.
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";3;@");
            Assert.Empty(SABITLER._ortamDenetimiOlay);
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";1;@");
            System.Threading.Thread.Sleep(1100);
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";1;@");
            // Once the delay has passed, the next low reading moves the rule into
            // _ortamDenetimiEylemler and clears the waiting entry. The test then waits for the
            // sensor table write that carries @ID 6.
            Assert.Empty(SABITLER._ortamDenetimiOlay);
            DateTime? ilk = Assert.Single(SABITLER._ortamDenetimiEylemler).SON_OLAY_TARIHI;
            h.Sql.Bekle(10, "ORTAM_DENETIMI_SENSORLER", "\"@ID\":6");

            // Within the repeat time a new event is only logged.
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";1;@");
            System.Threading.Thread.Sleep(1100);
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";1;@");
            // Because SON_OLAY_TARIHI is unchanged, the second firing inside the 15 s repeat time
            // did not renew the action.
            Assert.Equal(ilk, Assert.Single(SABITLER._ortamDenetimiEylemler).SON_OLAY_TARIHI);
        }
    }
}
