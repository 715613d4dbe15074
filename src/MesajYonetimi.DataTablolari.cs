/*
 * Turns parsed device messages (MSJ), raw log entries and environment sensor readings into
 * DataTables whose columns come from UsingDataTables, and admits single incoming messages into
 * in-memory buffers. setMsjData is the entry point for one message: it checks a per-IMEI timestamp
 * in the shared SABITLER._soketKayitLog dictionary to decide whether the message is buffered and
 * whether its address is looked up again. It adds the message to _msj1 or _msj2 (chosen by
 * _dtMainGelenMessage) and its sensor readings to _ort1 or _ort2 (chosen by _dtort). The
 * setDataTable* builders each take a batch and return a filled table, or null when any exception
 * is raised while building it. setDataTableOrt also throttles through _soketKayitLog, keyed by
 * SENSOR_ID, so IMEIs and sensor IDs share one key space there.
 */
using SocketAsyncServer.dormelia;
using System;
using System.Data;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        #region Grid View Dataları

        /// <summary>
        /// Builds one row per message whose MESAJ_KODU is "L", "CREA_ORT" or "CREA_ATS" and skips
        /// every other code. An empty array gives an empty table. A null array or any failure while
        /// filling a row is logged and yields null instead of a partial table.
        /// </summary>
        private DataTable setDataTableMsj(MSJ[] mesajlar)
        {
            try
            {
                var miMDataTable = UsingDataTables.GetGelenMessageDataTable();

                logYonetimi.logYaz("setDataTableMsj Başladı");

                for (int i = 0; i < mesajlar.Length; i++)
                {
                    MSJ ms = mesajlar[i];

                    // isAdd is set to true just before the check, so the inner block is entered
                    // for every message and selection rests only on the MESAJ_KODU test.
                    bool isAdd = true;

                    if (isAdd)
                    {
                        if (ms.MESAJ_KODU == "L" || ms.MESAJ_KODU == "CREA_ORT" || ms.MESAJ_KODU == "CREA_ATS")
                        {
                            DataRow row = miMDataTable.NewRow();

                            // The device clock is used only when GPS_INDEX is below 4 and a device
                            // time exists. With GPS_INDEX 2 and a device time, that time is
                            // written. With GPS_INDEX 5, or a null GPS_INDEX (the lifted
                            // comparison null < 4 is false), the server's current time is written
                            // instead.
                            row["TARIH"] = (ms.GPS_INDEX < 4 && ms.TARIH_SAAT_CIHAZ.HasValue) ? ms.TARIH_SAAT_CIHAZ.Value : DateTime.Now;

                            row["YON"] = ms.YON ?? 0;
                            row["MESAFE"] = ms.UYDUDAN_TOPLAM_KM ?? 0;
                            // GSM_SINYAL, SEHIR, ULKE, SENSOR_ID, SENSOR_NO and SIPARIS_ID get
                            // fixed values here; nothing from the message reaches them.
                            row["GSM_SINYAL"] = 0;
                            row["IMEI"] = ms.IMEI;

                            row["ENLEM"] = ms.ENLEM ?? 0;
                            row["BOYLAM"] = ms.BOYLAM ?? 0;
                            row["STAT"] = ms.DURUM_BILGISI;
                            row["ADRES"] = ms.ADRES;
                            row["SEHIR"] = "";
                            row["ULKE"] = "";
                            row["SENSOR_DEGER"] = ms.SENSOR_DEGER;
                            row["SENSOR_ID"] = 0;
                            row["SENSOR_NO"] = 0;

                            row["ARACLAR_ID"] = ms.ARAC_ID ?? 0;
                            row["SIPARIS_ID"] = 0;
                            row["LOG_GUID_ID"] = ms.LOG_GUID_ID;
                            row["LS_FIRMA_ID"] = ms.LS_FIRMA_ID ?? 0;
                            row["PLAKA"] = ms.PLAKA;

                            row["IP_ADRES"] = ms.IP_ADRES;

                            row["TUR_ID"] = ms.TUR_ID ?? 0;
                            row["GRUP_ID"] = ms.GRUP_ID ?? 0;
                            row["MARKA_ID"] = ms.MARKA_ID ?? 0;

                            // When DURUMLAR is null, none of the speed, ignition, input, output,
                            // pause or CAN engine columns below are assigned, so they keep the
                            // column's default value in the new row.
                            if (ms.DURUMLAR != null)
                            {
                                // Speed is written only while ignition is on. With KONTAK 0 and
                                // UYDUDAN_HIZ 37 the row gets 0, and with KONTAK 1 it gets 37.
                                row["HIZ"] = ms.DURUMLAR.KONTAK != 0 ? (ms.UYDUDAN_HIZ ?? 0) : 0;
                                row["CEVIRIMDISI_VERI"] = ms.DURUMLAR.CEVIRIM_DISI_VERI;
                                row["KONTAK_ACIKMI"] = ms.DURUMLAR.KONTAK;
                                row["GPS_VARMI"] = ms.DURUMLAR.GPS_DOLASIM_AKTIF;
                                row["GIRIS1"] = ms.DURUMLAR.GIRIS_1;
                                row["GIRIS2"] = ms.DURUMLAR.GIRIS_2;
                                row["GIRIS3"] = ms.DURUMLAR.GIRIS_3;
                                row["GIRIS4"] = ms.DURUMLAR.GIRIS_4;
                                row["GIRIS5"] = ms.DURUMLAR.GIRIS_5;
                                row["CIKIS1"] = ms.DURUMLAR.CIKIS_1;
                                row["CIKIS2"] = ms.DURUMLAR.CIKIS_2;
                                row["CIKIS3"] = ms.DURUMLAR.CIKIS_3;
                                row["DURAKLAMA"] = ms.DURUMLAR.MAKSIMUM_DURAKLAMA_DEVAM_EDIYOR;

                                // Torque, load, RPM and CAN speed follow the same rule as HIZ: any
                                // value reported while ignition is off (KONTAK == 0) is replaced
                                // by 0.
                                row["CAN_MOTOR_TORK"] = ms.DURUMLAR.KONTAK == 0 ? 0 : (ms.CAN_MOTOR_TORK ?? 0);
                                row["CAN_MOTOR_YUKU"] = ms.DURUMLAR.KONTAK == 0 ? 0 : (ms.CAN_MOTOR_YUKU ?? 0);
                                row["CAN_MOTOR_DEVRI"] = ms.DURUMLAR.KONTAK == 0 ? 0 : (ms.CAN_MOTOR_DEVRI ?? 0);
                                row["CAN_HIZ"] = ms.DURUMLAR.KONTAK == 0 ? 0 : (ms.CAN_HIZ ?? 0);
                            }

                            row["G_X"] = ms.G_X ?? 0;
                            row["G_Y"] = ms.G_Y ?? 0;
                            row["G_Z"] = ms.G_Z ?? 0;

                            row["RF_KART_ID"] = ms.RF_KART_ID;

                            row["CAN_GAZ_PEDAL_DURUMU"] = ms.CAN_GAZ_PEDAL_DURUMU ?? 0;
                            row["CAN_YAKIT_DEPO_SEVIYE"] = ms.CAN_YAKIT_DEPO_SEVIYE ?? 0;
                            row["CAN_TOPLAM_YAKIT_TUKETIM_SAYACI"] = ms.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI ?? 0;
                            row["CAN_KM"] = ms.CAN_KM ?? 0;
                            row["CAN_MOTOR_ISISI"] = ms.CAN_MOTOR_ISISI ?? 0;
                            // The clutch, brake, cruise control and parking brake states fall back
                            // to -1, not 0, so a missing reading stays distinguishable from a
                            // reported state of 0.
                            row["CAN_DEBRIYAJ_DURUMU"] = ms.CAN_DEBRIYAJ_DURUMU ?? -1;
                            row["CAN_FREN_DURUMU"] = ms.CAN_FREN_DURUMU ?? -1;
                            row["CAN_CRUISE_CONTROL_DURUMU"] = ms.CAN_CRUISE_CONTROL_DURUMU ?? -1;
                            row["CAN_PARK_FRENI_DURUMU"] = ms.CAN_PARK_FRENI_DURUMU ?? -1;
                            row["CAN_MOTOR_SAATI"] = ms.CAN_MOTOR_SAATI ?? 0;
                            row["CAN_ORTAM_SICAKLIGI"] = ms.CAN_ORTAM_SICAKLIGI ?? 0;
                            row["CAN_ORTALAMA_YAKIT_TUKETIMI"] = ms.CAN_ORTALAMA_YAKIT_TUKETIMI ?? 0;
                            row["CAN_ANLIK_YAKIT_TUKETIMI"] = ms.CAN_ANLIK_YAKIT_TUKETIMI ?? 0;
                            row["CAN_AKTIF_VITES"] = ms.CAN_AKTIF_VITES ?? 0;
                            row["CAN_SECILEN_VITES"] = ms.CAN_SECILEN_VITES ?? 0;
                            row["CAN_AKS_AGIRLIGI"] = ms.CAN_AKS_AGIRLIGI ?? 0;
                            row["CAN_TOPLAM_BRUT_AGIRLIGI"] = ms.CAN_TOPLAM_BRUT_AGIRLIGI ?? 0;
                            row["CAN_SERVISE_KALAN_MESAFE"] = ms.CAN_SERVISE_KALAN_MESAFE ?? 0;
                            // A null or empty warning or door string is stored as "0", so these
                            // columns never receive an empty value.
                            row["CAN_ARAC_GOSTERGE_UYARILARI"] = string.IsNullOrEmpty(ms.CAN_ARAC_GOSTERGE_UYARILARI) ? "0" : ms.CAN_ARAC_GOSTERGE_UYARILARI;
                            row["CAN_ARAC_KAPILARI"] = string.IsNullOrEmpty(ms.CAN_ARAC_KAPILARI) ? "0" : ms.CAN_ARAC_KAPILARI;

                            row["TAKOGRAF_SURUCU_NUMARASI"] = ms.TAKOGRAF_SURUCU_NUMARASI;
                            row["TAKOGRAF_HIZ"] = ms.TAKOGRAF_HIZ ?? 0;
                            row["TAKOGRAF_YON"] = ms.TAKOGRAF_YON.ToString();
                            row["TAKOGRAF_PERFORMANS"] = ms.TAKOGRAF_PERFORMANS.ToString();
                            row["TAKOGRAF_KULLANIM_HATA_BILGI"] = ms.TAKOGRAF_KULLANIM_HATA_BILGI.ToString();
                            row["TAKOGRAF_ALARM"] = ms.TAKOGRAF_ALARM.ToString();
                            row["TAKOGRAF_HIZ_IHLALI"] = ms.TAKOGRAF_HIZ_IHLALI.ToString();
                            row["TAKOGRAF_ARAC_HAREKETI"] = ms.TAKOGRAF_ARAC_HAREKETI.ToString();
                            row["TAKOGRAF_SURUCU_1_KART"] = ms.TAKOGRAF_SURUCU_1_KART.ToString();
                            row["TAKOGRAF_SURUCU_1_SURUS_ANALIZI"] = ms.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.ToString();
                            row["TAKOGRAF_SURUCU_1_CALISMA_DURUMU"] = ms.TAKOGRAF_SURUCU_1_CALISMA_DURUMU.ToString();
                            row["TAKOGRAF_SURUCU_2_KART"] = ms.TAKOGRAF_SURUCU_2_KART.ToString();
                            row["TAKOGRAF_SURUCU_2_SURUS_ANALIZI"] = ms.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.ToString();
                            row["TAKOGRAF_SURUCU_2_CALISMA_DURUMU"] = ms.TAKOGRAF_SURUCU_2_CALISMA_DURUMU.ToString();

                            row["BIO"] = ms.BIO;

                            row["TRANSPARAN_DATA"] = ms.TRANSPARAN_DATA;
                            row["TRANSPARAN_DATA2"] = ms.TRANSPARAN_DATA2;
                            row["TRANSPARAN_DATA3"] = ms.TRANSPARAN_DATA3;

                            row["SEN"] = ms.SEN;
                            // The boolean flag is stored as 1 or 0.
                            row["KAYIT_KONTROL"] = ms.KAYIT_KONTROL ? 1 : 0;

                            row["ROMORK_KODU"] = ms.ROMORK_KODU;
                            row["ROMORK_PLAKA"] = ms.ROMORK_PLAKA;

                            row["YUKSEKLIK"] = ms.YUKSEKLIK ?? 0;
                            // Missing satellite count and, below, missing GPS_INDEX are stored as
                            // -1, unlike most numeric fields, which fall back to 0.
                            row["UYDU_SAYISI"] = ms.UYDU_SAYISI ?? -1;

                            row["ATS_LOG"] = ms.ATS_LOG;
                            row["GPS_INDEX"] = ms.GPS_INDEX ?? -1;

                            row["HIZ_LOG"] = ms.HIZ_LOG;
                            row["ANALOG_1"] = ms.ANALOG1;
                            row["ANALOG_2"] = ms.ANALOG2;

                            // The row joins the table only after every column has been assigned,
                            // so an exception part-way leaves no half-filled row (the whole call
                            // then returns null anyway).
                            miMDataTable.Rows.Add(row);
                        }
                    }
                }

                // The count shown is the length of the whole input batch, including messages
                // skipped by the code filter, not the number of rows added.
                Console.Title = string.Format("Bağlı Soket:{0} | Takip Mesaj Sayısı:{1}", SABITLER._sockets.Count, mesajlar.Length);

                logYonetimi.logYaz("setDataTableMsj Tamamlandı");

                return miMDataTable;
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz("setDataTableMsj Hata oluştu..." + ex.Message);
                return null;
            }
            finally
            {
                // Clearing the parameter affects only this method's local reference; the caller's
                // array and its messages are untouched.
                mesajlar = null;
            }
        }

        /// <summary>
        /// Builds alarm rows only for messages with code "L" that carry an ALM object; everything
        /// else is skipped. Any exception, including reading TARIH_SAAT_SUNUCU.Value on a selected
        /// message whose server time is null, makes the whole batch return null rather than a
        /// partial table.
        /// </summary>
        private DataTable setDataTableAlarm(MSJ[] mesajlar)
        {
            try
            {
                var miAlmDataTable = UsingDataTables.GetGelenMessageAlarmDataTable();

                for (int i = 0; i < mesajlar.Length; i++)
                {
                    MSJ ms = mesajlar[i];

                    if (ms.ALM != null && ms.MESAJ_KODU == "L")
                    {
                        DataRow row = miAlmDataTable.NewRow();

                        row["TESPIT_TURU"] = ms.ALM.ACIKLAMA;
                        row["IMEI"] = ms.IMEI;
                        // The vehicle ID goes into CEKICI_ID, with 0 when it is missing.
                        row["CEKICI_ID"] = ms.ARAC_ID ?? 0;

                        row["ENLEM"] = ms.ENLEM ?? 0;
                        row["BOYLAM"] = ms.BOYLAM ?? 0;
                        row["HIZ"] = ms.UYDUDAN_HIZ ?? 0;
                        row["KM"] = ms.CAN_KM ?? 0;
                        row["YAKIT_SAYACI"] = ms.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI ?? 0;

                        row["LS_FIRMA_ID"] = ms.LS_FIRMA_ID ?? 0;
                        row["KAYIT_KULLANICI_ID"] = 0;
                        // KAYIT_TARIHI is the time of table building, while SON_GUNCELLEME_TARIHI
                        // below is the server time carried in the message.
                        row["KAYIT_TARIHI"] = DateTime.Now;

                        // ALM.KODU fills both PARAM_KODU and, further down, TESPIT_KODU. The
                        // detection value, closed flag and count always start at 0.
                        row["PARAM_KODU"] = ms.ALM.KODU;
                        row["PARAM_DEGERI"] = ms.ALM.DATA;
                        row["TESPIT_DEGERI"] = 0;
                        row["TESPIT_KAPALI"] = 0;
                        row["TESPIT_SAYISI"] = 0;

                        row["SON_GUNCELLEME_TARIHI"] = ms.TARIH_SAAT_SUNUCU.Value;
                        row["PLAKA"] = ms.PLAKA;

                        row["SIPARIS_ID"] = 0;
                        row["LOG_GUID_ID"] = ms.LOG_GUID_ID;

                        row["ADRES"] = "";
                        row["SEHIR"] = "";
                        row["ULKE"] = "";

                        row["TESPIT_KODU"] = ms.ALM.KODU;
                        row["EN_COK_TESPIT_DEGERI"] = "";
                        row["OPERATOR_RF_ID"] = "";

                        miAlmDataTable.Rows.Add(row);
                    }
                }

                return miAlmDataTable;
            }
            catch
            {
                return null;
            }
            finally
            {
                mesajlar = null;
            }
        }

        /// <summary>
        /// Single-message variant of the alarm table: the same "L"-plus-ALM condition yields one
        /// row or an empty table. It also fills the tracking columns from ALM.ALARM_TAKIP but never
        /// assigns EN_COK_TESPIT_DEGERI or OPERATOR_RF_ID, which keep their column defaults.
        /// </summary>
        private DataTable setDataTableAlarm(MSJ msj)
        {
            try
            {
                var miAlmDataTable = UsingDataTables.GetGelenMessageAlarmDataTable();

                if (msj.ALM != null && msj.MESAJ_KODU == "L")
                {
                    DataRow row = miAlmDataTable.NewRow();

                    row["TESPIT_TURU"] = msj.ALM.ACIKLAMA;
                    row["IMEI"] = msj.IMEI;
                    row["CEKICI_ID"] = msj.ARAC_ID ?? 0;

                    row["ENLEM"] = msj.ENLEM ?? 0;
                    row["BOYLAM"] = msj.BOYLAM ?? 0;
                    row["HIZ"] = msj.UYDUDAN_HIZ ?? 0;
                    row["KM"] = msj.CAN_KM ?? 0;
                    row["YAKIT_SAYACI"] = msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI ?? 0;

                    row["LS_FIRMA_ID"] = msj.LS_FIRMA_ID ?? 0;
                    row["KAYIT_KULLANICI_ID"] = 0;
                    row["KAYIT_TARIHI"] = DateTime.Now;

                    row["PARAM_KODU"] = msj.ALM.KODU;
                    row["PARAM_DEGERI"] = msj.ALM.DATA;
                    row["TESPIT_DEGERI"] = 0;
                    row["TESPIT_KAPALI"] = 0;
                    row["TESPIT_SAYISI"] = 0;

                    // Reading .Value on a null server time throws; the catch below turns that into
                    // a null result.
                    row["SON_GUNCELLEME_TARIHI"] = msj.TARIH_SAAT_SUNUCU.Value;
                    row["PLAKA"] = msj.PLAKA;

                    row["SIPARIS_ID"] = 0;
                    row["LOG_GUID_ID"] = msj.LOG_GUID_ID;

                    row["ADRES"] = "";
                    row["SEHIR"] = "";
                    row["ULKE"] = "";

                    row["TESPIT_KODU"] = msj.ALM.KODU;

                    // Tracking columns are filled only when ALARM_TAKIP exists; otherwise TANIM
                    // through GPS keep their defaults. DEGER takes the highest speed recorded by
                    // the tracker.
                    if (msj.ALM.ALARM_TAKIP != null)
                    {
                        row["TANIM"] = msj.ALM.ALARM_TAKIP.ALARM_TIPI;
                        row["BASLANGIC_TARIHI"] = msj.ALM.ALARM_TAKIP.BASLANGIC_TARIHI;
                        row["BITIS_TARIHI"] = msj.ALM.ALARM_TAKIP.BITIS_TARIHI;
                        row["DEGER"] = msj.ALM.ALARM_TAKIP.EN_COK_HIZ;
                        row["LIMITI"] = msj.ALM.ALARM_TAKIP.LIMITI;
                        row["SURE"] = msj.ALM.ALARM_TAKIP.SURE;
                        row["GPS"] = msj.ALM.ALARM_TAKIP.GPS;
                    }

                    miAlmDataTable.Rows.Add(row);
                }

                return miAlmDataTable;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collects device contact records. A "P" message adds a row with "0" for model, IMSI and
        /// version, a "C" message adds a row with those values from CIHAZ, and other codes add
        /// nothing. A "C" message with a null CIHAZ throws, so the call returns null.
        /// </summary>
        private DataTable setDataTablePing(MSJ[] mesajlar)
        {
            try
            {
                var miImeiDataTable = UsingDataTables.GetImeIveTarihTable();
                for (int i = 0; i < mesajlar.Length; i++)
                {
                    MSJ ms = mesajlar[i];

                    if (ms.MESAJ_KODU == "P")
                    {
                        DataRow row = miImeiDataTable.NewRow();

                        // Both row kinds are stamped with the server's current time, not any time
                        // from the message.
                        row["TARIH"] = DateTime.Now;
                        row["IMEI"] = ms.IMEI;

                        row["MODEL_NO"] = "0";
                        row["IMSI"] = "0";
                        row["VERSIYON"] = "0";

                        miImeiDataTable.Rows.Add(row);
                    }
                    else if (ms.MESAJ_KODU == "C")
                    {
                        DataRow row = miImeiDataTable.NewRow();

                        row["TARIH"] = DateTime.Now;
                        row["IMEI"] = ms.IMEI;

                        row["MODEL_NO"] = ms.CIHAZ.MODEL_NO;
                        row["IMSI"] = ms.CIHAZ.IMSI;
                        row["VERSIYON"] = ms.CIHAZ.VERSIYON;

                        miImeiDataTable.Rows.Add(row);
                    }
                }

                return miImeiDataTable;
            }
            catch
            {
                return null;
            }
            finally
            {
                mesajlar = null;
            }
        }

        /// <summary>
        /// Copies every log entry into a row one to one, with no filtering. A null array or a null
        /// element throws, so the call returns null.
        /// </summary>
        private DataTable setDataTableLog(DB_DATA_LOG[] loglar)
        {
            try
            {
                DataTable miDataTable = UsingDataTables.GetHAM_DATA_LOG_TABLE();
                for (int i = 0; i < loglar.Length; i++)
                {
                    DataRow row = miDataTable.NewRow();

                    row["LOG_GUID_ID"] = loglar[i].LOG_GUID_ID;
                    row["MSG_STR"] = loglar[i].MSG_STR;
                    row["MSG_BYTE"] = loglar[i].MSG_BYTE;
                    row["TARIH"] = loglar[i].TARIH;
                    row["IP_ADRES"] = loglar[i].IP_ADRES;
                    row["IMEI"] = loglar[i].IMEI;
                    row["ARAC_ID"] = loglar[i].ARAC_ID;

                    miDataTable.Rows.Add(row);
                }

                return miDataTable;
            }
            catch
            {
                return null;
            }
            finally
            {
                loglar = null;
            }
        }

        /// <summary>
        /// Throttles sensor readings per SENSOR_ID using the shared _soketKayitLog timestamps. The
        /// first reading of a sensor only records the time and is written only if KAYIT is set. A
        /// later reading is written once more than KAYIT_SURESI seconds have passed since the
        /// recorded time, which is then reset. Example: KAYIT_SURESI 60 and last time 10:00:00; a
        /// reading at 10:00:45 is skipped unless KAYIT is set, and one at 10:01:05 (65 &gt; 60) is
        /// written and moves the time to 10:01:05.
        /// </summary>
        private DataTable setDataTableOrt(ORTAM_DENETIMI_SENSOR_DATA[] ort)
        {
            try
            {
                var miOrtDataTable = UsingDataTables.GetOrtDataTable();

                for (int i = 0; i < ort.Length; i++)
                {
                    bool isAdd = false;

                    SOKET_KAYIT_LOG sKayitLog = new SOKET_KAYIT_LOG();

                    // TryGetValue overwrites the instance created above: it holds the stored entry
                    // on a hit and the type's default on a miss.
                    bool bulundu = SABITLER._soketKayitLog.TryGetValue(ort[i].SENSOR_ID, out sKayitLog);

                    if (!bulundu)
                    {
                        isAdd = false;
                        // This entry is stored with only IMEI (holding the sensor ID) and TARIH;
                        // its ADRES is left unset.
                        SABITLER._soketKayitLog.Add(ort[i].SENSOR_ID, new SOKET_KAYIT_LOG
                        {
                            IMEI = ort[i].SENSOR_ID,
                            TARIH = DateTime.Now
                        });
                    }
                    else
                    {
                        if ((DateTime.Now - sKayitLog.TARIH).TotalSeconds > ort[i].KAYIT_SURESI)
                        {
                            isAdd = true;
                            SABITLER._soketKayitLog[ort[i].SENSOR_ID] = new SOKET_KAYIT_LOG
                            {
                                IMEI = ort[i].SENSOR_ID,
                                TARIH = DateTime.Now
                            };
                        }
                    }

                    // KAYIT forces a row (setMsjData sets it for offline data) but does not reset
                    // the sensor's timestamp, so the interval keeps counting from the last
                    // throttled write.
                    if (isAdd || ort[i].KAYIT)
                    {
                        DataRow row = miOrtDataTable.NewRow();

                        row["TARIH"] = ort[i].TARIH;
                        row["SENSOR_ID"] = ort[i].SENSOR_ID;
                        row["MODUL_ADI"] = ort[i].MODUL_ADI;
                        row["SENSOR_ADI"] = ort[i].SENSOR_ADI;
                        row["SENSOR_DEGER"] = ort[i].SENSOR_DEGER;

                        row["LS_FIRMA_ID"] = ort[i].LS_FIRMA_ID;

                        miOrtDataTable.Rows.Add(row);
                    }
                }
                return miOrtDataTable;
            }
            catch
            {
                return null;
            }
            finally
            {
                ort = null;
            }
        }

        #endregion

        /// <summary>
        /// Accepts the message as object and casts it to MSJ, so any other type throws
        /// InvalidCastException here. The address step, buffer admission and sensor routing all run
        /// on that one instance, and the ADRES and HIZ_LOG it sets on the message are seen by
        /// whatever later reads the buffer.
        /// </summary>
        public void setMsjData(object msj)
        {
            MSJ mm = (MSJ)msj;

            // Placeholder address, used on a first sighting and whenever no lookup result replaces
            // it.
            string address = "Adres bulunamadı !";

            // Both branches follow the same algorithm and differ only in the target list, _msj1 or
            // _msj2, and in whether the first-sighting entry stores an address.
            if (_dtMainGelenMessage == 1)
            {
                bool isInsert = false;
                SOKET_KAYIT_LOG sKayitLog = new SOKET_KAYIT_LOG();

                bool bulundu = SABITLER._soketKayitLog.TryGetValue(mm.IMEI, out sKayitLog);

                if (!bulundu)
                {
                    // A device seen for the first time is always admitted, and its entry records
                    // the placeholder address.
                    isInsert = true;
                    SABITLER._soketKayitLog.Add(mm.IMEI, new SOKET_KAYIT_LOG
                    {
                        IMEI = mm.IMEI,
                        TARIH = DateTime.Now,
                        ADRES = address
                    });
                }
                else
                {
                    // Re-admission and a new address lookup happen only after KAYIT_ZAMAN seconds.
                    // With KAYIT_ZAMAN 30 and a last entry at 12:00:00, a message at 12:00:20
                    // reuses the stored address, and one at 12:00:31 triggers the lookup and
                    // resets the time.
                    if ((DateTime.Now - sKayitLog.TARIH).TotalSeconds > mm.KAYIT_ZAMAN)
                    {
                        isInsert = true;

                        if (mm.ENLEM != null && mm.BOYLAM != null)
                        {
                            // Coordinates are formatted with eight decimals and any comma becomes
                            // a dot, so a culture whose decimal separator is a comma still sends
                            // 41.0123 as "41.01230000" rather than "41,01230000".
                            var res = SABITLER.getOsmAdres(string.Format("{0:0.00000000}", mm.ENLEM != null ? mm.ENLEM.Value : 0).Replace(",", "."),
                            string.Format("{0:0.00000000}", mm.BOYLAM != null ? mm.BOYLAM.Value : 0).Replace(",", "."));
                            // A lookup result of "-1" keeps the address stored in the previous
                            // entry; any other result becomes the new address.
                            if (res == "-1")
                            {
                                address = sKayitLog.ADRES;
                            }
                            else
                            {
                                address = res;
                            }
                        }

                        // The entry is replaced even when coordinates are missing, so the timer
                        // restarts and the placeholder text becomes the stored address for the
                        // next interval.
                        SABITLER._soketKayitLog[mm.IMEI] = new SOKET_KAYIT_LOG
                        {
                            IMEI = mm.IMEI,
                            TARIH = DateTime.Now,
                            ADRES = address
                        };
                    }
                }

                // On a first sighting sKayitLog is null, so the placeholder text is used. When the
                // interval has passed, the address just looked up is assigned; otherwise the
                // address of the previous entry.
                mm.ADRES = sKayitLog != null && !isInsert ? sKayitLog.ADRES : address;

                // The message is buffered when it was just inserted, the buffer is empty,
                // KAYIT_KONTROL is set, it carries offline data (CEVIRIM_DISI_VERI == 1), or it
                // has an alarm with a time. Otherwise it is dropped, though its sensor data is
                // still routed below.
                if (isInsert || _msj1.Count == 0 || mm.KAYIT_KONTROL || (mm.DURUMLAR != null && mm.DURUMLAR.CEVIRIM_DISI_VERI == 1) || (mm.ALM != null && mm.ALM.TARIH.HasValue))
                {
                    mm.HIZ_LOG = "";
                    _msj1.Add(mm);
                }
            }
            else
            {
                // Mirror of the branch above, feeding _msj2; the only difference is that the
                // first-sighting entry is stored without an ADRES.
                bool isInsert = false;
                SOKET_KAYIT_LOG sKayitLog = new SOKET_KAYIT_LOG();

                bool bulundu = SABITLER._soketKayitLog.TryGetValue(mm.IMEI, out sKayitLog);

                if (!bulundu)
                {
                    isInsert = true;
                    // Because ADRES stays null here, a "-1" lookup result on this device's next
                    // interval takes null from this entry as its address.
                    SABITLER._soketKayitLog.Add(mm.IMEI, new SOKET_KAYIT_LOG
                    {
                        IMEI = mm.IMEI,
                        TARIH = DateTime.Now,
                    });
                }
                else
                {
                    if ((DateTime.Now - sKayitLog.TARIH).TotalSeconds > mm.KAYIT_ZAMAN)
                    {
                        isInsert = true;

                        if (mm.ENLEM != null && mm.BOYLAM != null)
                        {
                            var res = SABITLER.getOsmAdres(string.Format("{0:0.00000000}", mm.ENLEM != null ? mm.ENLEM.Value : 0).Replace(",", "."),
                            string.Format("{0:0.00000000}", mm.BOYLAM != null ? mm.BOYLAM.Value : 0).Replace(",", "."));
                            if (res == "-1")
                            {
                                address = sKayitLog.ADRES;
                            }
                            else
                            {
                                address = res;
                            }
                        }

                        SABITLER._soketKayitLog[mm.IMEI] = new SOKET_KAYIT_LOG
                        {
                            IMEI = mm.IMEI,
                            TARIH = DateTime.Now,
                            ADRES = address
                        };
                    }
                }

                // Same choice as in the first branch: the stored address while inside the
                // interval, otherwise the looked-up address or the placeholder.
                mm.ADRES = sKayitLog != null && !isInsert ? sKayitLog.ADRES : address;

                // Same admission rule as for _msj1, applied to _msj2.
                if (isInsert || _msj2.Count == 0 || mm.KAYIT_KONTROL || (mm.DURUMLAR != null && mm.DURUMLAR.CEVIRIM_DISI_VERI == 1) || (mm.ALM != null && mm.ALM.TARIH.HasValue))
                {
                    mm.HIZ_LOG = "";
                    _msj2.Add(mm);
                }
            }

            // Sensor readings are routed whether or not the message itself was buffered above.
            if (mm.ORT_DATA != null && mm.ORT_DATA.Length != 0)
            {
                for (int i = 0; i < mm.ORT_DATA.Length; i++)
                {
                    ORTAM_DENETIMI_SENSOR_DATA ortData = mm.ORT_DATA[i];

                    // Readings from offline data are flagged KAYIT, which makes setDataTableOrt
                    // write them regardless of their interval.
                    if (mm.DURUMLAR != null && mm.DURUMLAR.CEVIRIM_DISI_VERI == 1)
                    {
                        ortData.KAYIT = true;
                    }

                    // _dtort alone selects the target list, independently of the choice made for
                    // the message buffers.
                    if (_dtort == 1)
                    {
                        _ort1.Add(ortData);
                    }
                    else
                    {
                        _ort2.Add(ortData);
                    }
                }
            }
        }
    }
}
