/*
 * Post-processes each decoded vehicle message before it is stored and pushed to web clients.
 * msjCozumle adds gauge warnings and replaces implausible CAN jumps, judged against the previous
 * message on the same connection, with the vehicle's stored detail values. It then zeroes speeds
 * when the ignition is off, and for live messages sets display fields, acknowledges CREA messages
 * on the device socket, calls setMsjData and publishes JSON through sendIoSoket on a channel
 * picked by message code. getMsjAracDetay copies stored vehicle registration data onto a message,
 * and sendMail sends a plain-text SMTP mail with optional file attachments.
 */
namespace SocketAsyncServer
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.Mail;
    using SocketAsyncServer.dormelia;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Web.Script.Serialization;
    

    using Npgsql;


    public partial class MesajYonetimi
    {
         

        /// <summary>
        /// Messages that are null or have no IMEI are skipped entirely. The steps run in a fixed
        /// order: gauge text, jump checks against the previous message, ignition zeroing, display
        /// fields and fallbacks, then setMsjData and publishing. Reordering them changes results;
        /// for example, zeroing after the jump checks lets ignition-off override any replacement
        /// speed. The socket s is only used to send acknowledgements and may be null.
        /// </summary>
        public void msjCozumle(MSJ _msj, string ip,Socket s)
        {
            
            try {
                if (_msj != null && !string.IsNullOrEmpty(_msj.IMEI))
                {
                    // The cached gauge list is only used when the message carries no warning text
                    // of its own; otherwise the device text is kept unchanged.
                    List<CAN_ARAC_EKRAN_GOSTERGE_KODLARI> yananGostergeler = SABITLER.GetCanGosterge(_msj.IMEI, false);
                    if (yananGostergeler != null && yananGostergeler.Count > 0)
                    {
                        if (string.IsNullOrEmpty(_msj.CAN_ARAC_GOSTERGE_UYARILARI))
                        {
                            for (int i = 0; i < yananGostergeler.Count; i++)
                            {
                                // Builds "ISO_ID@@DEGER" entries joined by ";". For example,
                                // gauges (27, 1) and (82, 0) give "27@@1;82@@0". At i == 0 the
                                // field is still null or empty, and string concatenation treats
                                // null as empty, so there is no leading separator.
                                _msj.CAN_ARAC_GOSTERGE_UYARILARI = _msj.CAN_ARAC_GOSTERGE_UYARILARI + (i == 0 ? "" : ";") + yananGostergeler[i].ISO_ID + "@@" + yananGostergeler[i].DEGER;
                            }

                        }
                    }





                    // The connection record holds the previous message for this IMEI (MSJ_ONCEKI),
                    // and getAracDetay supplies the last stored values. Both must exist before any
                    // jump check runs, so the first message on a connection is never corrected.
                    GelenSocketInfo soket = SABITLER._sockets.Find(x => x.IMEI == _msj.IMEI);
                    ARAC_DETAY detay = SABITLER.getAracDetay(_msj.IMEI, 0);


                    if (soket != null && detay != null && soket.MSJ_ONCEKI != null)
                    {

                        if(soket.MSJ_ONCEKI.CAN_HIZ != null && _msj.CAN_HIZ != null)
                        {
                            // A CAN speed change of more than 100 between consecutive messages, or
                            // the value 255, is treated as invalid. For example, previous 60 and
                            // new 180 differ by 120, so the value is replaced. The replacement is
                            // the stored CAN speed, or the satellite speed when the stored value
                            // is also 255. Park brake, clutch and brake states are taken from the
                            // stored detail too.
                            if(Math.Abs(_msj.CAN_HIZ.Value - soket.MSJ_ONCEKI.CAN_HIZ.Value) > 100 || _msj.CAN_HIZ.Value == 255)
                            {
                                _msj.CAN_HIZ = detay.CAN_HIZ == 255 ? _msj.UYDUDAN_HIZ : detay.CAN_HIZ;
                                _msj.CAN_PARK_FRENI_DURUMU = detay.CAN_PARK_FRENI_DURUMU;
                                _msj.CAN_DEBRIYAJ_DURUMU = detay.CAN_DEBRIYAJ_DURUMU;
                                _msj.CAN_FREN_DURUMU = detay.CAN_FREN_DURUMU;
                            }
                        }

                        if (soket.MSJ_ONCEKI.CAN_KM != null && _msj.CAN_KM != null)
                        {
                            // An odometer change of more than 10 between consecutive messages is
                            // discarded in favour of the stored value. For example, 15000 followed
                            // by 15012 is replaced, while 15000 followed by 15008 is kept.
                            if (Math.Abs(_msj.CAN_KM.Value - soket.MSJ_ONCEKI.CAN_KM.Value) > 10)
                            {
                                _msj.CAN_KM = detay.CAN_KM;
                            }
                        }
                        if (soket.MSJ_ONCEKI.CAN_YAKIT_DEPO_SEVIYE != null && _msj.CAN_YAKIT_DEPO_SEVIYE != null)
                        {
                            // A fuel level change of more than 25 between consecutive messages is
                            // replaced by the stored level.
                            if (Math.Abs(_msj.CAN_YAKIT_DEPO_SEVIYE.Value - soket.MSJ_ONCEKI.CAN_YAKIT_DEPO_SEVIYE.Value) > 25)
                            {
                                _msj.CAN_YAKIT_DEPO_SEVIYE = detay.CAN_YAKIT_DEPO_SEVIYE;
                            }
                        }
                        if (soket.MSJ_ONCEKI.TAKOGRAF_HIZ != null && _msj.TAKOGRAF_HIZ != null)
                        {
                            // Tachograph speed uses the same threshold of 100 as CAN speed, but
                            // without the 255 check and without touching the pedal states.
                            if (Math.Abs(_msj.TAKOGRAF_HIZ.Value - soket.MSJ_ONCEKI.TAKOGRAF_HIZ.Value) > 100)
                            {
                                _msj.TAKOGRAF_HIZ = detay.TAKOGRAF_HIZ;
                            }
                        }                        
                    }

                    // With the ignition off, all three speeds become 0. This runs after the jump
                    // checks, so it overrides any value they put in, and CAN_HIZ is no longer null
                    // for the fallback step further down.
                    if (_msj.DURUMLAR != null && _msj.DURUMLAR.KONTAK == 0)
                    {
                        _msj.TAKOGRAF_HIZ = 0;
                        _msj.CAN_HIZ = 0;
                        _msj.UYDUDAN_HIZ = 0;
                    }

                    // Only live messages (CEVIRIM_DISI_VERI == 0) get display fields,
                    // acknowledgements and publishing. Offline messages pass straight on to
                    // setMsjData with only the corrections above applied.
                    if (_msj.DURUMLAR != null && _msj.DURUMLAR.CEVIRIM_DISI_VERI == 0)
                    {
                        // Blue and moving arrow above 5 on satellite speed with ignition on, green
                        // at 5 or less with ignition on, red otherwise.
                        if (_msj.DURUMLAR.KONTAK == 1 && _msj.UYDUDAN_HIZ.Value > 5)
                        {
                            _msj.RENK = "#3275a8";
                            // YON_OK_HAREKET 1 tells the client to draw the direction arrow as
                            // moving; both other branches set it to 0.
                            _msj.YON_OK_HAREKET = 1;
                        }
                        else if (_msj.DURUMLAR.KONTAK == 1 && _msj.UYDUDAN_HIZ.Value <= 5)
                        {
                            _msj.RENK = "#55a365";
                            _msj.YON_OK_HAREKET = 0;
                        }
                        else
                        {
                            _msj.RENK = "#ff8c8c";
                            _msj.YON_OK_HAREKET = 0;
                        }


                        // Message code "L" gets the full web field set, CAN fallbacks and the
                        // optional remote-programming snapshot.
                        if (_msj.MESAJ_KODU == "L")
                        {
                            // The WEB_ fields are string copies of the tachograph values for the
                            // client. The timestamp shown is the server receive time, not the
                            // device time.
                            _msj.WEB_SOKET_TARIH = _msj.TARIH_SAAT_SUNUCU.Value.ToString("dd.MM.yyyy HH:mm:ss");
                            _msj.WEB_TAKOGRAF_SURUCU_NUMARASI = _msj.TAKOGRAF_SURUCU_NUMARASI.ToString();
                            _msj.WEB_TAKOGRAF_HIZ = _msj.TAKOGRAF_HIZ;
                            _msj.WEB_TAKOGRAF_YON = _msj.TAKOGRAF_YON.ToString();
                            _msj.WEB_TAKOGRAF_PERFORMANS = _msj.TAKOGRAF_PERFORMANS.ToString();
                            _msj.WEB_TAKOGRAF_KULLANIM_HATA_BILGI = _msj.TAKOGRAF_KULLANIM_HATA_BILGI.ToString();
                            _msj.WEB_TAKOGRAF_ALARM = _msj.TAKOGRAF_ALARM.ToString();
                            _msj.WEB_TAKOGRAF_HIZ_IHLALI = _msj.TAKOGRAF_HIZ_IHLALI.ToString();
                            _msj.WEB_TAKOGRAF_ARAC_HAREKETI = _msj.TAKOGRAF_ARAC_HAREKETI.ToString();
                            _msj.WEB_TAKOGRAF_SURUCU_1_KART = _msj.TAKOGRAF_SURUCU_1_KART.ToString();
                            _msj.WEB_TAKOGRAF_SURUCU_1_SURUS_ANALIZI = _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.ToString();
                            _msj.WEB_TAKOGRAF_SURUCU_1_CALISMA_DURUMU = _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU.ToString();
                            _msj.WEB_TAKOGRAF_SURUCU_2_KART = _msj.TAKOGRAF_SURUCU_2_KART.ToString();
                            _msj.WEB_TAKOGRAF_SURUCU_2_SURUS_ANALIZI = _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.ToString();
                            _msj.WEB_TAKOGRAF_SURUCU_2_CALISMA_DURUMU = _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU.ToString();
                            // DEPO_SEVIYE keeps its existing value when CAN fuel level is missing.
                            // Otherwise Convert.ToInt32 rounds to the nearest integer, with halves
                            // going to the even neighbour, so 42.5 gives 42 and 43.5 gives 44.
                            _msj.DEPO_SEVIYE = _msj.CAN_YAKIT_DEPO_SEVIYE == null ? _msj.DEPO_SEVIYE :  Convert.ToInt32(_msj.CAN_YAKIT_DEPO_SEVIYE.Value);
                            // A GPS_INDEX of 4 or more counts as a usable fix, so 4 gives 1 and 3
                            // gives 0.
                            _msj.GPS_VARMI = _msj.GPS_INDEX >= 4 ? 1 : 0;

                            if(_msj.ALM != null)
                            {
                                // The alarm time is shown as HH:mm:ss. When the alarm has no date
                                // of its own, the current local server time is used instead.
                                _msj.ALM._TARIH = _msj.ALM.TARIH != null ? _msj.ALM.TARIH.Value.ToString("HH:mm:ss") : DateTime.Now.ToString("HH:mm:ss");
                            }


                            // Each missing CAN field takes the last stored value for the vehicle,
                            // when it still has a stored detail, so the web client sees a full
                            // set. The stored detail is looked up again for each field rather
                            // than reusing detay.
                            if (_msj.CAN_AKS_AGIRLIGI == null)
                            {
                                _msj.CAN_AKS_AGIRLIGI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_AKS_AGIRLIGI;
                            }
                            if (_msj.CAN_AKTIF_VITES == null)
                            {
                                _msj.CAN_AKTIF_VITES = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_AKTIF_VITES;
                            }
                            if (_msj.CAN_ANLIK_YAKIT_TUKETIMI == null)
                            {
                                _msj.CAN_ANLIK_YAKIT_TUKETIMI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_ANLIK_YAKIT_TUKETIMI;
                            }
                            if (_msj.CAN_CRUISE_CONTROL_DURUMU == null)
                            {
                                _msj.CAN_CRUISE_CONTROL_DURUMU = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_CRUISE_CONTROL_DURUMU;
                            }
                            if (_msj.CAN_DEBRIYAJ_DURUMU == null)
                            {
                                _msj.CAN_DEBRIYAJ_DURUMU = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_DEBRIYAJ_DURUMU;
                            }
                            if (_msj.CAN_FREN_DURUMU == null)
                            {
                                _msj.CAN_FREN_DURUMU = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_FREN_DURUMU;
                            }
                            if (_msj.CAN_GAZ_PEDAL_DURUMU == null)
                            {
                                _msj.CAN_GAZ_PEDAL_DURUMU = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_GAZ_PEDAL_DURUMU;
                            }
                            if (_msj.CAN_HIZ == null)
                            {
                                // When the ignition is off this field was already set to 0 above,
                                // so the stored speed is only used for messages with the ignition
                                // on.
                                _msj.CAN_HIZ = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_HIZ;
                            }
                            if (_msj.CAN_KM == null)
                            {
                                _msj.CAN_KM = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_KM;
                            }
                            if (_msj.CAN_MOTOR_DEVRI == null)
                            {
                                _msj.CAN_MOTOR_DEVRI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_MOTOR_DEVRI;
                            }
                            if (_msj.CAN_MOTOR_ISISI == null)
                            {
                                _msj.CAN_MOTOR_ISISI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_MOTOR_ISISI;
                            }
                            if (_msj.CAN_MOTOR_SAATI == null)
                            {
                                _msj.CAN_MOTOR_SAATI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_MOTOR_SAATI;
                            }
                            if (_msj.CAN_MOTOR_TORK == null)
                            {
                                _msj.CAN_MOTOR_TORK = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_MOTOR_TORK;
                            }
                            if (_msj.CAN_MOTOR_YUKU == null)
                            {
                                _msj.CAN_MOTOR_YUKU = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_MOTOR_YUKU;
                            }
                            if (_msj.CAN_ORTALAMA_YAKIT_TUKETIMI == null)
                            {
                                _msj.CAN_ORTALAMA_YAKIT_TUKETIMI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_ORTALAMA_YAKIT_TUKETIMI;
                            }
                            if (_msj.CAN_ORTAM_SICAKLIGI == null)
                            {
                                _msj.CAN_ORTAM_SICAKLIGI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_ORTAM_SICAKLIGI;
                            }
                            if (_msj.CAN_PARK_FRENI_DURUMU == null)
                            {
                                _msj.CAN_PARK_FRENI_DURUMU = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_PARK_FRENI_DURUMU;
                            }
                            if (_msj.CAN_SECILEN_VITES == null)
                            {
                                _msj.CAN_SECILEN_VITES = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_SECILEN_VITES;
                            }
                            if (_msj.CAN_SERVISE_KALAN_MESAFE == null)
                            {
                                _msj.CAN_SERVISE_KALAN_MESAFE = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_SERVISE_KALAN_MESAFE;
                            }
                            if (_msj.CAN_TOPLAM_BRUT_AGIRLIGI == null)
                            {
                                _msj.CAN_TOPLAM_BRUT_AGIRLIGI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_TOPLAM_BRUT_AGIRLIGI;
                            }
                            if (_msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI == null)
                            {
                                _msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI;
                            }
                            if (_msj.CAN_YAKIT_DEPO_SEVIYE == null)
                            {
                                _msj.CAN_YAKIT_DEPO_SEVIYE = SABITLER.getAracDetay(_msj.IMEI, 0)?.CAN_YAKIT_DEPO_SEVIYE;
                            }

                            // When neither the device nor the gauge cache supplied warnings, a
                            // default list is sent with every gauge at "000". Its entries use the
                            // form ID@name@value with single separators, unlike the "@@" form
                            // built at the top of the method.
                            if (string.IsNullOrEmpty(_msj.CAN_ARAC_GOSTERGE_UYARILARI))
                            {
                                _msj.CAN_ARAC_GOSTERGE_UYARILARI = "27@Sogutma klimasi@000;82@Uzun far@000;83@Kisa far@000;84@Dönüs sinyalleri@000;85@Dönüs sinyalleri@000;100@Engelliler@000;238@El freni@000;239@Fren arizasi / fren sistemi arizasi@000;242@Kapak Açik@000;245@Yakit seviyesi@000;246@Motor sogutma suyu sicakligi@000;247@Akü sarj durumu@000;248@Motor yagi@000;456@Pozisyon lambalari, yan lambalar@000;633@Ön sis lambasi@000;634@Arka sis lambasi@000;637@Park Isitma@000;640@Motor / Mil göstergesi@000;717@Servis, bakim için arayin@000;1168@Sanziman sivisi sicakligi@000;1396@Iletim hatasi / arizasi@000;1407@Kilitlenmeyi önleyici fren sistemi arizasi@000;1408@Asinmis fren balatalari@000;1422@Ön cam yikama sivisi@000;1434@Lastik arizasi / arizasi@000;1603@Ariza / genel ariza@000;2426@Motor yagi sicakligi@000;2427@Motor yagi seviyesi@000;2429@Motor sogutma suyu seviyesi@000;2440@Direksiyon sivisi seviyesi@000;2441@Direksiyon arizasi@000;2574@Retarder@000;2596@Motor Emisyon sistemi arizasi (Mil göstergesi)@000;2630@ESC göstergesi@000;9999@Fren lambalari@000;9998@Artikülasyon@000;9997@Istegi Durdur@000;9996@Pram istegi@000;9995@Otobüs duragi freni@000;2946@AdBlue seviyesi@000;9994@Yükselen@000;9993@Indirme@000;9992@Diz çökmüs@000;9991@Motor bölmesi sicakligi@000;9990@Yardimci hava basinci@000;2432@Hava filtresi tikali@000;2452@Yakit filtresi diferansiyel basinci@000;249@Emniyet kemeri@000;9989@EBS@000;2682@Seritten ayrilma göstergesi@000;9988@Gelismis acil durum fren sistemi@000;2681@ACC@000;9987@Trailer baglandi@000;2444@ABS Trailer 1,2@000;2108@Hava yastigi@000;9987@EBS Trailer 1,2@000;9986@Takograf göstergesi@000;2649@ESC kapatildi@000;9985@Seritten ayrilma uyarisi kapali@000";
                            }
                            // The pedal states reach 0 only when both the message and the stored
                            // detail lack them, because the fallback step above has already run.
                            if (_msj.CAN_DEBRIYAJ_DURUMU == null)
                            {
                                _msj.CAN_DEBRIYAJ_DURUMU = 0;
                            }
                            if (_msj.CAN_FREN_DURUMU == null)
                            {
                                _msj.CAN_FREN_DURUMU = 0;
                            }
                            if (_msj.CAN_GAZ_PEDAL_DURUMU == null)
                            {
                                _msj.CAN_GAZ_PEDAL_DURUMU = 0;
                            }

                            // Only the single vehicle whose IMEI matches atsProgramlamaImei gets a
                            // snapshot on the "uzakprogram" channel. An empty setting disables
                            // this.
                            if (!string.IsNullOrEmpty(SABITLER.atsProgramlamaImei) && SABITLER.atsProgramlamaImei == _msj.IMEI)
                            {
                                ATS_PROGRAMLAMA_DB atsDb = new ATS_PROGRAMLAMA_DB();
                                atsDb.CAN_DEPO_SEVIYE = _msj.CAN_YAKIT_DEPO_SEVIYE;
                                atsDb.CAN_KM = _msj.CAN_KM;
                                atsDb.IMEI = _msj.IMEI;
                                atsDb.PLAKA = _msj.PLAKA;
                                // This relies on WEB_TAKOGRAF_SURUCU_1_KART having been filled
                                // earlier in this branch, so it must stay after that assignment.
                                atsDb.SURUCU_KARTI_TAKILIMI = _msj.WEB_TAKOGRAF_SURUCU_1_KART;
                                if (_msj.DURUMLAR != null)
                                {
                                    atsDb.GIRIS1 = _msj.DURUMLAR.GIRIS_1;
                                    atsDb.GIRIS2 = _msj.DURUMLAR.GIRIS_2;
                                    atsDb.GIRIS3 = _msj.DURUMLAR.GIRIS_3;
                                    atsDb.GIRIS4 = _msj.DURUMLAR.GIRIS_4;
                                    atsDb.GIRIS5 = _msj.DURUMLAR.GIRIS_5;
                                    atsDb.KONTAK_ACIKMI = _msj.DURUMLAR.KONTAK;
                                }
                                atsDb.TRANSPARAN_DATA = _msj.TRANSPARAN_DATA;
                                atsDb.SENSOR_DEGER = _msj.SENSOR_DEGER;
                                // A driver number longer than 10 characters has its dashes removed
                                // and is converted from hex to ASCII. Only characters that
                                // ConvertHexToInt accepts are kept, and the result is prefixed
                                // with "TR". Shorter numbers leave SURUCU_KART_NO unset.
                                if (_msj.TAKOGRAF_SURUCU_NUMARASI.Length > 10)
                                {
                                    string surucuNo = SABITLER.HexString2Ascii(_msj.TAKOGRAF_SURUCU_NUMARASI.Replace("-", ""));
                                    string kartNo = "";
                                    for (int i = 0; i < surucuNo.Length; i++)
                                    {
                                        string karakter = surucuNo[i].ToString();
                                        int? sayi = SABITLER.ConvertHexToInt(karakter);
                                        if (sayi != null)
                                        {
                                            kartNo = kartNo + surucuNo[i].ToString();
                                        }
                                    }
                                    kartNo = "TR" + kartNo;
                                    atsDb.SURUCU_KART_NO = kartNo;
                                }
                                // The snapshot carries the device time, unlike WEB_SOKET_TARIH,
                                // which uses the server time.
                                atsDb.TARIH = _msj.TARIH_SAAT_CIHAZ.Value.ToString("dd.MM.yyyy HH:mm:ss");
                                atsDb.TUR = "GPS";
                                atsDb.ENLEM = _msj.ENLEM;
                                atsDb.BOYLAM = _msj.BOYLAM;
                                atsDb.GSM = _msj.GSM;
                                atsDb.IMSI = _msj.IMSI;
                                string jsonData = new JavaScriptSerializer().Serialize(atsDb);
                                sendIoSoket(jsonData, "uzakprogram");
                            }


                        }
                        else if (_msj.MESAJ_KODU == "CREA_NAB")
                        {
                            // For CREA_NAB the fuel level is forced to 0 before storing and
                            // publishing, whatever the device or fallback supplied.
                            _msj.WEB_SOKET_TARIH = _msj.TARIH_SAAT_SUNUCU.Value.ToString("dd.MM.yyyy HH:mm:ss");
                            _msj.CAN_YAKIT_DEPO_SEVIYE = 0;

                            if (s != null && s.Connected)
                            {
                                // The acknowledgement is the ASCII text "ok" plus a newline. It is
                                // only sent while the socket reports itself connected, and Send
                                // blocks until the bytes are handed to the socket.
                                byte[] gonderilen = Encoding.ASCII.GetBytes("ok\n");
                                s.Send(gonderilen);
                            }
                        }
                        else if (_msj.MESAJ_KODU == "CREA_ORT")
                        {
                            _msj.WEB_SOKET_TARIH = _msj.TARIH_SAAT_SUNUCU.Value.ToString("dd.MM.yyyy HH:mm:ss");
                            _msj.CAN_YAKIT_DEPO_SEVIYE = 0;
                            if (s != null && s.Connected)
                            {
                                byte[] gonderilen = Encoding.ASCII.GetBytes("ok\n");
                                s.Send(gonderilen);
                            }
                        }
                        else if (_msj.MESAJ_KODU == "CREA_ATS")
                        {
                            // CREA_ATS also sets both seat-belt flags to 1, in addition to zeroing
                            // the fuel level.
                            _msj.WEB_SOKET_TARIH = _msj.TARIH_SAAT_SUNUCU.Value.ToString("dd.MM.yyyy HH:mm:ss");
                            _msj.CAN_YAKIT_DEPO_SEVIYE = 0;
                            _msj.DURUMLAR.SURUCU_EMNIYET_KEMERI = 1;
                            _msj.DURUMLAR.YOLCU_EMNIYET_KEMERI = 1;
                            if (s != null && s.Connected)
                            {
                                byte[] gonderilen = Encoding.ASCII.GetBytes("ok\n");
                                s.Send(gonderilen);
                            }
                        }



                    }

                    // Every message with an IMEI reaches setMsjData, live or offline, after all
                    // the corrections above. Only the exception path skips it.
                    this.setMsjData(_msj);
                    if (_msj.DURUMLAR != null && _msj.DURUMLAR.CEVIRIM_DISI_VERI == 0)
                    {
                        if (_msj.MESAJ_KODU == "L")
                        {
                            // ORT_DATA and ATS_LOG are cleared only after setMsjData and only on
                            // this message object, just before it is serialized for the "mesaj"
                            // channel.
                            _msj.ORT_DATA = null;
                            _msj.ATS_LOG = "";
                            string jsonData = new JavaScriptSerializer().Serialize(_msj);
                            // The channels are "mesaj" for L and CREA_ATS, "nbz" for CREA_NAB and
                            // "ort" for CREA_ORT. Any other message code is stored but not
                            // published.
                            sendIoSoket(jsonData, "mesaj");
                        }
                        else if(_msj.MESAJ_KODU == "CREA_NAB")
                        {
                            string jsonData = new JavaScriptSerializer().Serialize(_msj);
                            sendIoSoket(jsonData, "nbz");
                        }
                        else if (_msj.MESAJ_KODU == "CREA_ORT")
                        {
                            string jsonData = new JavaScriptSerializer().Serialize(_msj);
                            sendIoSoket(jsonData, "ort");
                        }
                        else if (_msj.MESAJ_KODU == "CREA_ATS")
                        {
                            _msj.ORT_DATA = null;
                            _msj.ATS_LOG = "";
                            string jsonData = new JavaScriptSerializer().Serialize(_msj);
                            sendIoSoket(jsonData, "mesaj");
                        }
                    }
                  
                }

            }
            catch(Exception exc) {
                // Any failure logs the IMEI with the error text and increments the shared error
                // counter. A failure before setMsjData means the message is neither stored nor
                // published.
                logYonetimi.logYaz("msjCozumle Hata: " + _msj.IMEI + " " + exc.Message);
                SABITLER.hataSayisi++;
            }

        }





        /// <summary>
        /// Returns the same MSJ instance with the vehicle's stored registration data copied onto
        /// it. It returns null when the IMEI has no stored detail or when any exception occurs, so
        /// callers must check for null.
        /// </summary>
        public MSJ getMsjAracDetay(MSJ msj)
        {
            try
            {
                ARAC_DETAY detay = SABITLER.getAracDetay(msj.IMEI, 0);
                if (detay == null)
                {
                    return null;
                }
                else
                {
                    msj.GUN_ID = detay.GUN_ID;
                    msj.ARAC_ID = detay.ARAC_ID;
                    // ARACLAR_ID and ARAC_ID both receive detay.ARAC_ID.
                    msj.ARACLAR_ID = detay.ARAC_ID;
                    msj.LS_FIRMA_ID = detay.LS_FIRMA_ID;
                    msj.PLAKA = detay.PLAKA;
                    msj.GRUP_ID = detay.GRUP_ID;
                    msj.MARKA_ID = detay.MARKA_ID;
                    msj.MODEL_ID = detay.MODEL_ID;
                    msj.TUR_ID = detay.TUR_ID;
                    msj.OKUL_SERVIS_TAKIP = detay.OKUL_SERVIS_TAKIP;
                    msj.DEPO_MAX_VOLTAJ = detay.DEPO_MAX_VOLTAJ;
                    msj.DEPO_MAX_LT = detay.DEPO_MAX_LT;
                    // The message IMEI is overwritten with the IMEI from the stored detail that
                    // was found for it.
                    msj.IMEI = detay.IMEI;
                    msj.KAYIT_ZAMAN = detay.KAYIT_ZAMAN;
                    msj.SENSOR_ID = detay.SENSOR_ID;
                    msj.GSM = detay.GSM;
                    msj.IMSI = detay.IMSI;
                    msj.IP_ADRES = "http://" + detay.IP_ADRES;
                    msj.SIPARIS_ID= detay.SIPARIS_ID;
                    msj.ARAC_SINIFI = detay.ARAC_SINIFI;
                    if (msj.ALM != null)
                    {
                        // The plate is prepended to the alarm text, so plate "34 ABC 12" and text
                        // "Hiz" give "34 ABC 12 - Hiz". Calling this method again on the same
                        // message adds the prefix a second time.
                        msj.ALM.ACIKLAMA = msj.PLAKA + " - " + msj.ALM.ACIKLAMA;
                    }

                    return msj;
                }
            }
            catch
            {
                return null;

            }
        }

        /// <summary>
        /// Sends one plain-text mail to a single recipient. at holds semicolon-separated attachment
        /// file paths and may be null or empty. Failures, including a bad address or a missing
        /// file, are logged rather than thrown.
        /// </summary>
        private static void sendMail(string konu,string msj,string to,string at)
        {
            MailMessage oMail =new MailMessage();
            SmtpClient oSmtp = new SmtpClient(SABITLER.MailSunucusu);
            oMail.From = new MailAddress("no-reply@mailer.example");
            try
            {
                oMail.To.Add(to);
                if (!string.IsNullOrEmpty(at))
                {
                    // For example, "a.pdf;b.pdf" yields two attachments, each opened from its
                    // path.
                    string[] attachments = at.Split(';');
                    for (int i = 0; i < attachments.Length; i++)
                    {
                        oMail.Attachments.Add(new Attachment(attachments[i]));
                    }
                }
                oMail.Subject = konu;
                oMail.Body = msj;
                oMail.IsBodyHtml = false;
                // Port 587 with EnableSsl makes SmtpClient upgrade the connection with STARTTLS
                // before authenticating.
                oSmtp.Port = 587;
                oSmtp.Credentials = new NetworkCredential("no-reply@mailer.example", "<SMTP_PASSWORD>");
                
                oSmtp.EnableSsl = true;
                oSmtp.Send(oMail);
                logYonetimi.logYaz(to + " mail gönderildi");
                
            }
            catch (Exception e)
            {
                logYonetimi.logYaz(to + " hata oluştu: " + e.Message);
            }

            finally
            {
                // Both objects are disposed in finally, even after a failed send. Disposing the
                // MailMessage also disposes its attachments, which releases the attached files.
                oMail.Dispose();
                oSmtp.Dispose();
            }
        }

    


        

        

    }


}
