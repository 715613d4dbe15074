using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SocketAsyncServer.dormelia;
using Xunit;

namespace SocketAsyncServer.Tests
{
    /// <summary>
    /// One test a job of the server, each through the program's own start or parts as the
    /// program joins them, with the stand-ins where the job ends at a host.
    /// </summary>
    [Collection("Hostlar")]
    public class IslerTests
    {
        private readonly Hostlar h;

        public IslerTests(Hostlar h)
        {
            this.h = h;
            Ortam.Sifirla();
        }

        private static Surec Sunucu(int port)
        {
            string klasor = AppDomain.CurrentDomain.BaseDirectory;
            Surec s = new Surec("mono", "SocketAsyncServer.exe " + port, klasor);
            // Returns only after the program prints its listening line, or fails after 30 s.
            s.Bekle(30, "Socket dinlemeye basladi...");
            return s;
        }

        private static string Oku(TcpClient c, int saniye = 10)
        {
            c.ReceiveTimeout = saniye * 1000;
            byte[] b = new byte[4096];
            // A single Read returns whatever has arrived, up to 4096 bytes, and throws when
            // nothing comes within the timeout.
            int n = c.GetStream().Read(b, 0, b.Length);
            return Encoding.ASCII.GetString(b, 0, n);
        }

        private static void Gonder(TcpClient c, string msj)
        {
            byte[] b = Encoding.ASCII.GetBytes(msj);
            c.GetStream().Write(b, 0, b.Length);
        }

        private static void Kadar(Func<bool> kosul, int saniye = 10)
        {
            DateTime son = DateTime.Now.AddSeconds(saniye);
            // Polls every 50 ms and fails the test once the deadline passes.
            while (!kosul())
            {
                Assert.True(DateTime.Now < son, "Beklenen durum olusmadi");
                Thread.Sleep(50);
            }
        }

        /// <summary>A device connection to a socket the test holds, registered as the program does.</summary>
        private static Ortam.SoketCifti BagliCihaz(string imei, string plaka)
        {
            var c = new Ortam.SoketCifti();
            // Registered straight into SABITLER._sockets, without going through SocketListener,
            // with IMEI and plate already set and an empty MSJ.
            SABITLER._sockets.Add(new GelenSocketInfo { GID = Guid.NewGuid().ToString(), SOCKET = c.Sunucu, IMEI = imei, PLAKA = plaka, OLUSTURULMA_TARIHI = DateTime.Now, MSJ = new MSJ() });
            return c;
        }

        private MesajYonetimi WebeBagli()
        {
            var m = new MesajYonetimi();
            // Counting the connect lines first means only a connection made after this point ends
            // the wait below.
            int once = h.Web.Satirlar("\"connect\"").Count;
            m._ioSoket = new IoSoketYonetimi(SABITLER.IoSoketAdresi);
            Kadar(() => h.Web.Satirlar("\"connect\"").Count > once);
            Thread.Sleep(500);
            return m;
        }

        [Fact]
        public void J1_SunucuBaslarBaglantiKabulEderUzaktanKapanir()
        {
            int port = Surec.BosPort();
            int once = h.Web.Satirlar("\"connect\"").Count;
            using (Surec s = Sunucu(port))
            using (var c = new TcpClient("127.0.0.1", port))
            {
                // A closed stdin ends the console commands, not the server.
                int satir = s.Satirlar("").Count;
                s.GirdiKapat();
                Thread.Sleep(500);
                // Fewer than 20 new lines in half a second shows the console loop does not keep
                // printing after end of input.
                Assert.True(s.Satirlar("").Count - satir < 20);
                Assert.True(c.Connected);
                Kadar(() => h.Web.Satirlar("\"connect\"").Count > once);
                Thread.Sleep(500);
                h.Web.Yaz("uzakprogram $$");
                s.Bekle(10, "SOKET 5sn içinde resetlenecek...");
                Assert.True(s.Bitti(15));
            }
        }

        [Fact]
        public void J2_BilinenCihazKaydaGirerBilinmeyeninBaglantisiKapanir()
        {
            int port = Surec.BosPort();
            // Runs in this process so the test can read the registry in SABITLER.
            new SocketListener(10, 1024, new MesajYonetimi()).Start("127.0.0.1", port);
            using (var c = new TcpClient("127.0.0.1", port))
            using (var yabanci = new TcpClient("127.0.0.1", port))
            {
                Gonder(c, "@P;" + Ortam.Imei1 + ";1!");
                Kadar(() => SABITLER._sockets.Exists(x => x.IMEI == Ortam.Imei1 && x.MSJ != null));
                Thread.Sleep(300);
                Gonder(c, "@P;" + Ortam.Imei1 + ";2!");
                Kadar(() => SABITLER._sockets.Exists(x => x.MSJ_ONCEKI != null));
                GelenSocketInfo kayit = SABITLER._sockets.Find(x => x.IMEI == Ortam.Imei1);
                Assert.Equal(Ortam.Plaka1, kayit.PLAKA);
                Assert.Equal("@P;" + Ortam.Imei1 + ";2!", kayit.MSJ.ATS_LOG);
                Assert.Equal("@P;" + Ortam.Imei1 + ";1!", kayit.MSJ_ONCEKI.ATS_LOG);

                // The known device and the stranger, which has not sent anything yet.
                Assert.Equal(2, SABITLER._sockets.Count);
                Gonder(yabanci, "@P;999999999999999;1!");
                // A Read returning 0 means the server closed the stranger's connection.
                Assert.Equal(0, yabanci.GetStream().Read(new byte[10], 0, 10));
                Kadar(() => SABITLER._sockets.Count == 1);
                Assert.Equal(Ortam.Imei1, SABITLER._sockets[0].IMEI);
            }
        }

        [Fact]
        public void J4_KonumMesajiZenginlestirilipWebeGider()
        {
            MesajYonetimi m = WebeBagli();
            try
            {
                // 54 knots rounds to 100 km/h, the UYDUDAN_HIZ value checked below; the second
                // message uses 81 knots, which gives 150.
                m.msjCozumle(m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: 54)), "127.0.0.1", null);
                string satir = h.Web.Bekle(10, "\"event\":\"mesaj\"", Ortam.Plaka1);
                Assert.Contains("#3275a8", satir);
                Assert.Contains("UYDUDAN_HIZ\\\":100,", satir);

                MSJ sonraki = m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: 81));
                SABITLER._aracDetaylar.Clear(); // the stored detail is gone meanwhile: the message still goes out
                m.msjCozumle(sonraki, "127.0.0.1", null);
                h.Web.Bekle(10, "\"event\":\"mesaj\"", Ortam.Plaka1, "UYDUDAN_HIZ\\\":150,");
            }
            finally { m._ioSoket.SoketKapat(); }
        }

        [Fact]
        public void J6_ProgramCevabiKaydedilirBuzzerBildirilirUzakProgramaGider()
        {
            // The project entry, a pending program record and atsProgramlamaImei set to this
            // device together make the reply go to the database, the buzzer notice and the
            // remote-program channel.
            SABITLER._aracProjeler.Add(new ARAC_PROJELER { IMEI = Ortam.Imei1, PROJE = "LORBEVO_BUZZER" });
            SABITLER._programtakip.Add(new PROGRAMLAMA { IMEI = Ortam.Imei1 });
            SABITLER.atsProgramlamaImei = Ortam.Imei1;
            int port = Surec.BosPort();
            MesajYonetimi m = WebeBagli();
            new SocketListener(10, 1024, m).Start("127.0.0.1", port);
            try
            {
                using (var c = new TcpClient("127.0.0.1", port))
                {
                    Gonder(c, "@P;" + Ortam.Imei1 + ";1!");
                    Kadar(() => SABITLER._sockets.Exists(x => x.PLAKA == Ortam.Plaka1));
                    Thread.Sleep(300);
                    // A programming reply; each of the three waits below looks for a different
                    // output of it, and afterwards the pending record must be gone.
                    Gonder(c, "@ID;" + Ortam.Imei1 + ";10;1");
                    h.Sql.Bekle(10, "ATS_PROGRAM_SONUC", "10;1", Ortam.Imei1);
                    h.Web.Bekle(10, "NOTI_CLI", Ortam.Plaka1 + " - Buzzer Kapatıldı.");
                    h.Web.Bekle(10, "uzakprogram", "@ID;" + Ortam.Imei1 + ";10;1");
                    Kadar(() => SABITLER._programtakip.Count == 0);
                    // A programming reply keeps the connection and the record as they were.
                    Thread.Sleep(300);
                    Gonder(c, "@P;" + Ortam.Imei1 + ";2!");
                    Kadar(() => SABITLER._sockets.Exists(x => x.MSJ != null && x.MSJ.ATS_LOG == "@P;" + Ortam.Imei1 + ";2!"));
                }
            }
            finally { m._ioSoket.SoketKapat(); }
        }

        [Fact]
        public void J7_KonsolCihaziIzlerVeProgramGonderir()
        {
            int port = Surec.BosPort();
            using (Surec s = Sunucu(port))
            using (var c = new TcpClient("127.0.0.1", port))
            {
                // Console command that starts following a device; the program then echoes that
                // device's messages.
                s.Yaz("@@" + Ortam.Imei1);
                s.Bekle(10, "Takip edilen cihaz, IMEI: " + Ortam.Imei1);
                Gonder(c, "@P;" + Ortam.Imei1 + ";1!");
                s.Bekle(10, " - @P;" + Ortam.Imei1 + ";1!");
                // Console command that sends text to the device's socket: the IMEI, then the text
                // after the bar.
                s.Yaz("##" + Ortam.Imei1 + "|#KONSOL;1234!");
                DateTime son = DateTime.Now.AddSeconds(15);
                string gelen = "";
                // One Read may return only part of the text, so reading continues until it is all
                // in or 15 s pass.
                while (!gelen.Contains("#KONSOL;1234!") && DateTime.Now < son)
                    gelen += Oku(c, 15);
                Assert.Contains("#KONSOL;1234!", gelen);
                s.Bekle(10, Ortam.Imei1 + " - #KONSOL;1234! Program gönderildi.");
                h.Web.Bekle(10, "uzakprogram", "Program Gönderildi");
            }
        }

        [Fact]
        public void J8_WebSunucusununKomutlariIslenir()
        {
            MesajYonetimi m = WebeBagli();
            try
            {
                using (Ortam.SoketCifti cihaz = BagliCihaz(Ortam.Imei1, Ortam.Plaka1))
                {
                    h.Web.Yaz("uzakprogram @@" + Ortam.Imei1);
                    Kadar(() => SABITLER.atsProgramlamaImei == Ortam.Imei1);
                    h.Web.Bekle(10, "\"event\":\"uzakprogram\"", "Dinleme Başladı: " + Ortam.Imei1);

                    // Defines a new device; the program inserts it, then reads it back by IMEI
                    // with the query getYeniCihaz uses.
                    h.Web.Yaz("uzakprogram **861234567890124;34XYZ99;95;1");
                    h.Sql.Bekle(10, "LS_BILDIRIM_GRUPLARI_ARACLAR", "861234567890124", "34XYZ99");
                    h.Web.Bekle(10, "ATS TANITILDI...");
                    h.Sql.Bekle(10, "\"t\":\"select\"", "ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL", "861234567890124");

                    h.Web.Yaz("BUZZER_WIN " + Ortam.Imei1 + ";1");
                    // 17 is the length of the expected command text.
                    Assert.Equal("#ID;1234;10;1234!", cihaz.Oku(17));

                    SABITLER.soketKontrol = null;
                    // A control message sets soketKontrol, which the reconnect timer in J9
                    // compares with the clock.
                    h.Web.Yaz("kontrol 1");
                    Kadar(() => SABITLER.soketKontrol != null);
                }
            }
            finally { m._ioSoket.SoketKapat(); }
        }

        [Fact]
        public void J9_KontrolGelmezseBaglantiYenidenKurulur()
        {
            MesajYonetimi m = WebeBagli();
            IoSoketYonetimi eski = m._ioSoket;
            // The timer given here has an int.MaxValue interval and is not started, so only the
            // direct calls below run the handler.
            Ortam.Ata(m, "timerSoketKontrol", new System.Timers.Timer(int.MaxValue));
            SABITLER.hataSayisi = 0;
            SABITLER._ioSoketHataSayisi = 0;
            SABITLER._ioSoketHataSonZamani = null;
            // 20 s without a control message is still below the reconnect threshold, so the same
            // IoSoketYonetimi stays.
            SABITLER.soketKontrol = DateTime.Now.AddSeconds(-20);
            try
            {
                Ortam.Cagir(m, "timerSoketKontrol_Elapsed", null, null);
                Assert.Same(eski, m._ioSoket);

                // At 31 s the handler opens a new connection, clears soketKontrol and counts one
                // error with its time; the threshold lies between these two values.
                SABITLER.soketKontrol = DateTime.Now.AddSeconds(-31);
                int once = h.Web.Satirlar("\"connect\"").Count;
                Ortam.Cagir(m, "timerSoketKontrol_Elapsed", null, null);
                Kadar(() => h.Web.Satirlar("\"connect\"").Count > once);
                Thread.Sleep(500);
                Assert.NotSame(eski, m._ioSoket);
                Assert.Null(SABITLER.soketKontrol);
                Assert.Equal(1, SABITLER._ioSoketHataSayisi);
                Assert.NotNull(SABITLER._ioSoketHataSonZamani);
            }
            finally
            {
                eski.SoketKapat();
                m._ioSoket.SoketKapat();
            }
        }

        [Fact]
        public void J10_MesajlarTabloDegerliParametreyleSaklanir()
        {
            var m = new MesajYonetimi();
            Ortam.Ata(m, "timerMain", new System.Timers.Timer(int.MaxValue));
            MSJ msj = m.mesajCozumle(Ortam.L(Ortam.Imei1));
            // One sensor reading attached to the first message goes through the ORTAM_DENETIMI
            // insert.
            msj.ORT_DATA = new[] { new ORTAM_DENETIMI_SENSOR_DATA { SENSOR_ID = "SEN000000000077", MODUL_ADI = Ortam.Plaka1, SENSOR_ADI = "Isi", SENSOR_DEGER = 4.5, TARIH = DateTime.Now, KAYIT = true } };
            m.setMsjData(msj);
            // A bare @P message from another device ends in the date-update procedure instead of
            // the insert.
            m.setMsjData(m.mesajCozumle("@P;" + Ortam.Imei2 + ";1!"));
            Ortam.Cagir(m, "kayitGelenMesaj");
            h.Sql.Bekle(10, "PROC_ARAC_TAKIP_GELEN_INSERT", Ortam.Imei1, Ortam.Plaka1);
            h.Sql.Bekle(10, "PROC_MESAJ_TARIH_GUNCELLE", Ortam.Imei2);
            h.Sql.Bekle(10, "PROC_ORTAM_DENETIMI_DATA_INSERT", "SEN000000000077");
            Assert.Empty(m._msj1);
        }

        [Fact]
        public void J11_AdresOsmVeritabanindanGelir()
        {
            Assert.Equal("Sultanahmet, Fatih, İstanbul", SABITLER.getOsmAdres("41.00540000", "28.97680000"));

            // The address of a device is looked up when its storage interval has passed.
            SABITLER._aracDetaylar[1].KAYIT_ZAMAN = 0;
            var m = new MesajYonetimi();
            MSJ msj = m.mesajCozumle(Ortam.L(Ortam.Imei2));
            m.setMsjData(msj);
            // The second call comes after the zero-second interval has passed, so the address is
            // looked up and stored in both the log and the message.
            Thread.Sleep(20);
            m.setMsjData(msj);
            Assert.Equal("Taksim Meydanı, Beyoğlu, İstanbul", SABITLER._soketKayitLog[Ortam.Imei2].ADRES);
            Assert.Equal("Taksim Meydanı, Beyoğlu, İstanbul", msj.ADRES);
        }

        [Fact]
        public void J12_BekleyenProgramCihazaGonderilir()
        {
            var m = new MesajYonetimi();
            Ortam.Ata(m, "timerProgramlamaYeni", new System.Timers.Timer(int.MaxValue));
            using (Ortam.SoketCifti cihaz = BagliCihaz(Ortam.Imei1, Ortam.Plaka1))
            {
                // Reads the pending program, sends PROGRAM_KODU to the device's socket and stamps
                // GONDERIM_TARIHI on the record with that ID.
                Ortam.Cagir(m, "programlamaYeni");
                PROGRAMLAMA takip = SABITLER._programtakip.Find(x => x.IMEI == Ortam.Imei1);
                Assert.NotNull(takip);
                Assert.Equal(takip.PROGRAM_KODU, cihaz.Oku(takip.PROGRAM_KODU.Length));
                h.Sql.Bekle(10, "GONDERIM_TARIHI = GETDATE()", "\"@ID\":" + takip.ID);
            }
        }

        [Fact]
        public void J13_HizIhlaliBolumuKapanirVeKaydedilir()
        {
            // A limit of 90 km/h for this device, with SURE 1.
            SABITLER._aracHizLimitleri.Add(new ARAC_HIZ_LIMITLERI { ALARM_TIPI = "HIZ_IHLALI", IMEI = Ortam.Imei1, HIZ_LIMITI = 90, SURE = 1 });
            var m = new MesajYonetimi();
            // 60 knots is 111 km/h (111.12 rounded), above the limit. Every message must still be
            // marked for storage, and the open episode keeps 111 as its highest speed.
            for (int i = 0; i < 32; i++)
                Assert.True(m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: 60)).KAYIT_KONTROL);
            ALARM_TAKIP at = SABITLER._alarmTakip.Find(x => x.IMEI == Ortam.Imei1);
            Assert.Null(at.BITIS_TARIHI);
            Assert.Equal(111, at.EN_COK_HIZ);
            // Speeding that goes on past two minutes, with a point every 4 s or less, stays one episode.
            at.BASLANGIC_TARIHI = DateTime.Now.AddMinutes(-2);
            m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: 60));
            // 30 knots is 56 km/h, below the limit; this closes the episode and writes it to
            // ALARM_TESPITLERI.
            m.mesajCozumle(Ortam.L(Ortam.Imei1, knot: 30));
            Assert.NotNull(at.BITIS_TARIHI);
            h.Sql.Bekle(10, "ALARM_TESPITLERI", Ortam.Imei1);
        }

        [Fact]
        public void J14_OrtamKuraliSmsMailVeAramaYapar()
        {
            // Rule 5 of scenario 7: fire when this module's ISI value is above 8, with no delay
            // and 15 as the repeat time.
            SABITLER._ortamDenetimiOlaylar.Add(new ORTAM_DENETIMI_OLAYLAR { ID = 5, SENERYO_ID = 7, TUR = "ISI", MODUL_ID = Ortam.Imei2, KONTROL = "BUYUK", DEGER = 8, GECIKME = 0, OLAY_TEKRAR_ZAMANI = 15 });
            var m = new MesajYonetimi();
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";9;@");
            h.Sql.Bekle(10, "ORTAM_DENETIMI_SENSORLER", "\"@ID\":5");
            string metin = Ortam.Plaka2 + " Plakali aracinizda isi alarmi olusmustur Aracin isisi 9";
            h.Gateway.Bekle(15, "\"kind\":\"sms\"", "\"mesaj\":\"" + metin + "\"");
            h.Gateway.Bekle(15, "\"kind\":\"call\"", "\"uygulama_parametre\":\"'" + metin + "'\"");
            h.Mail.Bekle(30, "\"t\":\"mail\"", Ortam.Plaka2 + " Plakalı araçınızda, ISI alarmı oluşmuştur.", "Aracın Isısı: 09,00 C");
            Assert.NotNull(SABITLER._ortamDenetimiEylemler.Find(x => x.SENERYO_ID == 7).SON_OLAY_TARIHI);

            // Without a delay there is no first reading, so a rule reporting the difference sends zero.
            SABITLER._ortamDenetimiEylemler.Clear();
            // Clearing the fired actions lets the rule fire again, and ISI_DEGER set to 1 asks for
            // the difference text.
            SABITLER._ortamDenetimiOlaylar[0].ISI_DEGER = 1;
            m.mesajCozumle("C;ORT;" + Ortam.Imei2 + ";10;@");
            h.Gateway.Bekle(15, "\"kind\":\"sms\"", "Alarm sonlandiginda olusan isi farki 00,00 C");
        }

        [Fact]
        public void J15_IsEmriGecmisiDakikadaBirYazilir()
        {
            var m = new MesajYonetimi();
            int once = h.Sql.Satirlar("IS_EMRI_GECMISI").Count;
            m.mesajCozumle(Ortam.L(Ortam.Imei1));
            h.Sql.Bekle(10, "IS_EMRI_GECMISI", "KONTAK=ACIK | GPS=VAR | SENSOR=YOK", Ortam.Imei1);
            // A second message within the same minute adds no row, so the count rises by one.
            m.mesajCozumle(Ortam.L(Ortam.Imei1));
            Thread.Sleep(500);
            Assert.Equal(once + 1, h.Sql.Satirlar("IS_EMRI_GECMISI").Count);
        }
    }
}
