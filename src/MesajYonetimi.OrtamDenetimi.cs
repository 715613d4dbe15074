/*
 * Evaluates environment-monitoring rules against each incoming device message and, once a rule's
 * condition has held for its delay, records the event in the database and notifies the scenario's
 * contacts. getOrtamDenetimiOlaylar picks the rules whose MODUL_ID equals the message IMEI, reads
 * the input, output or sensor value each rule names and compares it with the rule's threshold.
 * Conditions waiting out a delay are kept in SABITLER._ortamDenetimiOlay, keyed by IMEI and
 * scenario id, and last firings are kept in SABITLER._ortamDenetimiEylemler, keyed by scenario id
 * only; both lists carry state from one message to the next. setOrtamDenetimiEylemKayit applies
 * the repeat interval before setOrtamDenetimiEylemKaydet stores the event time, loads the
 * scenario's actions and sends SMS, mail or calls. getDuraklamaBolgeKontrol separately lists the
 * map regions near a point.
 */
using SocketAsyncServer.dormelia;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        /// <summary>
        /// Returns true after every matching rule has been handled, including when none match.
        /// Returns false only when an exception escapes, which also skips the rules after the
        /// failing one.
        /// </summary>
        private bool getOrtamDenetimiOlaylar(MSJ msj)
        {
            try
            {
                // FindAll returns an empty list when no rule matches the IMEI, so the loop does
                // nothing and the method returns true.
                List<ORTAM_DENETIMI_OLAYLAR> olaylar = SABITLER.getOrtamDenetimiOlaylar().FindAll(x => x.MODUL_ID == msj.IMEI);
                if (olaylar != null && olaylar.Count > 0)
                {
                    for (int i = 0; i < olaylar.Count; i++)
                    {
                        ORTAM_DENETIMI_OLAYLAR item = olaylar[i];
                        // The value stays 0 when a GIRIS rule names a SENSOR_ID outside 1 to 5 or
                        // a CIKIS rule one outside 1 to 3, so such a rule compares its threshold
                        // against 0. Any other TUR, such as ISI, uses the message's SENSOR_DEGER.
                        double sensorDeger = 0;

                        if (item.TUR == "GIRIS")
                        {
                            if (item.SENSOR_ID == 1)
                                sensorDeger = msj.DURUMLAR.GIRIS_1;
                            else if (item.SENSOR_ID == 2)
                                sensorDeger = msj.DURUMLAR.GIRIS_2;
                            else if (item.SENSOR_ID == 3)
                                sensorDeger = msj.DURUMLAR.GIRIS_3;
                            else if (item.SENSOR_ID == 4)
                                sensorDeger = msj.DURUMLAR.GIRIS_4;
                            else if (item.SENSOR_ID == 5)
                                sensorDeger = msj.DURUMLAR.GIRIS_5;
                        }
                        else if (item.TUR == "CIKIS")
                        {
                            if (item.SENSOR_ID == 1)
                                sensorDeger = msj.DURUMLAR.CIKIS_1;
                            else if (item.SENSOR_ID == 2)
                                sensorDeger = msj.DURUMLAR.CIKIS_2;
                            else if (item.SENSOR_ID == 3)
                                sensorDeger = msj.DURUMLAR.CIKIS_3;
                        }
                        else
                            sensorDeger = msj.SENSOR_DEGER;

                        // ANI_DUSUS, ANI_YUKSELIS and unknown KONTROL values do nothing, so any
                        // pending entry for the scenario is neither created nor removed.
                        switch (item.KONTROL)
                        {
                            case "ANI_DUSUS":
                                break;
                            case "ANI_YUKSELIS":
                                break;
                            case "BUYUK":
                                // The comparison is strict: with DEGER 30, a reading of 30.1 meets
                                // it and a reading of exactly 30 does not, so the pending entry is
                                // removed.
                                if (sensorDeger > item.DEGER)
                                {
                                    // With no delay the action fires on every matching message,
                                    // with no pending entry kept and its result ignored. Only the
                                    // repeat interval in setOrtamDenetimiEylemKayit limits how
                                    // often it records.
                                    if (item.GECIKME == 0)
                                        setOrtamDenetimiEylemKayit(item, null, msj);
                                    else
                                    {
                                        // TARIH is set only when the entry is created, so it marks
                                        // when the condition was first seen. Later matching
                                        // messages reuse the entry and leave its TARIH and stored
                                        // readings unchanged.
                                        ORTRAM_DENETIMI_SENSOR_ARSIV_DATA data = SABITLER._ortamDenetimiOlay.Find(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        if (data == null)
                                        {
                                            data = new ORTRAM_DENETIMI_SENSOR_ARSIV_DATA()
                                            {
                                                IMEI = msj.IMEI,
                                                KONTROL = item.KONTROL,
                                                SENSOR_DEGER = sensorDeger,
                                                TARIH = DateTime.Now,
                                                SENERYO_ID = item.SENERYO_ID,
                                                ISI_DEGER = msj.SENSOR_DEGER
                                            };
                                            SABITLER._ortamDenetimiOlay.Add(data);
                                        }

                                        // With GECIKME 60 and TARIH 10:00:00, a message at
                                        // 10:00:30 gives 09:59:30, which is before TARIH, so the
                                        // rule waits. A message at 10:01:00 gives 10:00:00, so it
                                        // fires. An entry created by this same message cannot fire
                                        // yet when the delay is positive.
                                        if (DateTime.Now.AddSeconds(-item.GECIKME) >= data.TARIH)
                                        {
                                            if (sensorDeger > item.DEGER)
                                            {
                                                // The entry is removed only when recording returns
                                                // true. On false it stays with its old TARIH, so the
                                                // next matching message tries to record again at
                                                // once.
                                                bool kaydedildi = setOrtamDenetimiEylemKayit(item, data, msj);
                                                if (kaydedildi)
                                                    SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                            }
                                            else
                                                SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        }
                                        else
                                        {
                                            if (sensorDeger < item.DEGER)
                                                SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        }
                                    }
                                }
                                else
                                    SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                // Leaving the case here means one message handles each rule
                                // exactly once, whatever the outcome of the timing check.
                                break;
                            case "KUCUK":
                                // Mirror of BUYUK with a strict less-than: with DEGER 5, a reading
                                // of 4.9 meets it and 5 does not.
                                if (item.DEGER > sensorDeger)
                                {
                                    if (item.GECIKME == 0)
                                        setOrtamDenetimiEylemKayit(item, null, msj);
                                    else
                                    {
                                        ORTRAM_DENETIMI_SENSOR_ARSIV_DATA data = SABITLER._ortamDenetimiOlay.Find(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        if (data == null)
                                        {
                                            data = new ORTRAM_DENETIMI_SENSOR_ARSIV_DATA()
                                            {
                                                IMEI = msj.IMEI,
                                                KONTROL = item.KONTROL,
                                                SENSOR_DEGER = sensorDeger,
                                                TARIH = DateTime.Now,
                                                SENERYO_ID = item.SENERYO_ID,
                                                ISI_DEGER = msj.SENSOR_DEGER
                                            };
                                            SABITLER._ortamDenetimiOlay.Add(data);
                                        }

                                        if (DateTime.Now.AddSeconds(-item.GECIKME) >= data.TARIH)
                                        {
                                            if (item.DEGER > sensorDeger)
                                            {
                                                // As in BUYUK, a failed recording keeps the pending
                                                // entry, so the retry happens on the next message
                                                // below the threshold.
                                                bool kaydedildi = setOrtamDenetimiEylemKayit(item, data, msj);
                                                if (kaydedildi)
                                                    SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                            }
                                            else
                                                SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        }
                                        else
                                        {
                                            if (item.DEGER < sensorDeger)
                                                SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        }
                                    }
                                }
                                else
                                    SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                break;
                            case "ESIT":
                                // Exact double equality is used, so it suits whole-number input
                                // and output states; an analog reading of 24.999 does not match
                                // DEGER 25 and clears the pending entry.
                                if (item.DEGER == sensorDeger)
                                {
                                    if (item.GECIKME == 0)
                                        setOrtamDenetimiEylemKayit(item, null, msj);
                                    else
                                    {
                                        ORTRAM_DENETIMI_SENSOR_ARSIV_DATA data = SABITLER._ortamDenetimiOlay.Find(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        if (data == null)
                                        {
                                            data = new ORTRAM_DENETIMI_SENSOR_ARSIV_DATA()
                                            {
                                                IMEI = msj.IMEI,
                                                KONTROL = item.KONTROL,
                                                SENSOR_DEGER = sensorDeger,
                                                TARIH = DateTime.Now,
                                                SENERYO_ID = item.SENERYO_ID,
                                                ISI_DEGER = msj.SENSOR_DEGER
                                            };
                                            SABITLER._ortamDenetimiOlay.Add(data);
                                        }

                                        if (DateTime.Now.AddSeconds(-item.GECIKME) >= data.TARIH)
                                        {
                                            if (item.DEGER == sensorDeger)
                                            {
                                                bool kaydedildi = setOrtamDenetimiEylemKayit(item, data, msj);
                                                if (kaydedildi)
                                                    SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                            }
                                            else
                                                SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        }
                                        else
                                        {
                                            if (item.DEGER != sensorDeger)
                                                SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                        }
                                    }
                                }
                                else
                                    SABITLER._ortamDenetimiOlay.RemoveAll(x => x.IMEI == msj.IMEI && x.SENERYO_ID == item.SENERYO_ID);
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Reaching here does not mean any action fired, only that no exception occurred.
                return true;
            }
            catch
            {
                // Only fixed text is logged, not the exception. Pending entries added before the
                // failure stay in the shared list.
                logYonetimi.logYaz("getOrtamDenetimiOlaylar hata oluştu...");
                return false;
            }
        }

        private bool setOrtamDenetimiSensorArsiv(MSJ msj)
        {
            return true;
        }

        /// <summary>
        /// Enforces the repeat interval per scenario id, not per device, so rules that share a
        /// SENERYO_ID share one last-firing time. The cached entry is the rule stored by
        /// setOrtamDenetimiEylemKaydet, and its SON_OLAY_TARIHI is always set there before it is
        /// stored.
        /// </summary>
        private bool setOrtamDenetimiEylemKayit(ORTAM_DENETIMI_OLAYLAR kural, ORTRAM_DENETIMI_SENSOR_ARSIV_DATA arsiv, MSJ msj)
        {
            try
            {
                ORTAM_DENETIMI_OLAYLAR olay = SABITLER._ortamDenetimiEylemler.Find(x => x.SENERYO_ID == kural.SENERYO_ID);
                if (olay == null)
                    return setOrtamDenetimiEylemKaydet(kural, arsiv, msj);
                else
                {
                    // The interval comes from the current rule, in minutes, and the test is
                    // strict. With OLAY_TEKRAR_ZAMANI 15 and a last firing at 10:00, a message at
                    // 10:10 is only logged, and a message at 10:16 records again.
                    if (DateTime.Now > olay.SON_OLAY_TARIHI.Value.AddMinutes(kural.OLAY_TEKRAR_ZAMANI))
                        return setOrtamDenetimiEylemKaydet(kural, arsiv, msj);
                    else
                        logYonetimi.logYaz(string.Format("Eylem tekrar zamanı bekleniyor, IMEI: {0} SENSOR: {1}", kural.MODUL_ID, kural.TUR + "-" + kural.SENSOR_ID));
                }

                // Returns true when the action was skipped for the repeat interval, and the
                // result of the recording otherwise. On true the caller removes the pending entry.
                return true;
            }
            catch
            {
                // On false the caller keeps any pending entry, so the check repeats on the next
                // matching message.
                logYonetimi.logYaz("setOrtamDenetimiEylemKayit hata oluştu...");
                return false;
            }
        }

        /// <summary>
        /// Stores the firing time in the database and in the cache first, then reads the scenario's
        /// actions and notifies each contact. If a later step throws, the firing time is already
        /// stored. The next attempt is then held back by the repeat interval, and that skip returns
        /// true, so the caller drops the pending entry.
        /// </summary>
        private bool setOrtamDenetimiEylemKaydet(ORTAM_DENETIMI_OLAYLAR kural, ORTRAM_DENETIMI_SENSOR_ARSIV_DATA arsiv, MSJ msj)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(SABITLER.ConnectionStrTracing))
                {
                    // The database gets the server's GETDATE() for the rule's row ID, while the
                    // cache below uses this process's DateTime.Now. The repeat check reads only
                    // the cache.
                    using (SqlCommand comm = new SqlCommand("update ORTAM_DENETIMI_SENSORLER set SON_OLAY_TARIHI = GETDATE() where ID = @ID", conn))
                    {
                        comm.Parameters.Add(new SqlParameter("@ID", kural.ID));
                        conn.Open();
                        comm.ExecuteNonQuery();
                    }
                    conn.Close();
                }

                // Removing before adding keeps at most one cached entry per scenario id. The entry
                // is the rule object itself, with SON_OLAY_TARIHI set just before.
                SABITLER._ortamDenetimiEylemler.RemoveAll(x => x.SENERYO_ID == kural.SENERYO_ID);
                kural.SON_OLAY_TARIHI = DateTime.Now;
                SABITLER._ortamDenetimiEylemler.Add(kural);

                // Each action row becomes a KULLANICILAR with one notification flag set from
                // EYLEM_TURU. Rows with a null type are skipped. Rows with another type are added
                // with no flag and sent nothing by the loop below.
                List<KULLANICILAR> eylemler = new List<KULLANICILAR>();
                using (SqlConnection conn = new SqlConnection(SABITLER.ConnectionStrTracing))
                {
                    using (SqlCommand comm = new SqlCommand(@"

select
e.ID,
e.EYLEM_TURU,
e.GSM,
e.MAIL,
e.GECIKME
from TRACING_DB.dbo.ORTAM_DENETIMI_EYLEMLER e
where e.SENARYO_ID = @SENARYO_ID

                                                ", conn))
                    {
                        conn.Open();
                        comm.Parameters.Add(new SqlParameter("@SENARYO_ID", kural.SENERYO_ID));
                        SqlDataReader data = comm.ExecuteReader();
                        while (data.Read())
                        {
                            object eylemTuru = data["EYLEM_TURU"];
                            KULLANICILAR kisi = new KULLANICILAR();

                            if (eylemTuru != DBNull.Value)
                            {
                                // The casts expect ID to be an int column and MAIL and GSM to be
                                // strings. Null ID becomes null, and null MAIL or GSM becomes an
                                // empty string.
                                kisi.ID = data["ID"] == DBNull.Value ? (int?)null : (int?)data["ID"];
                                kisi.EMAIL = data["MAIL"] == DBNull.Value ? "" : (string)data["MAIL"];
                                kisi.GSM = data["GSM"] == DBNull.Value ? "" : (string)data["GSM"];

                                if ((string)eylemTuru == "ARAMA")
                                    kisi.BILDIRIM_SESLI_ARAMA = 1;
                                else if ((string)eylemTuru == "MAIL")
                                    kisi.BILDIRIM_EMAIL = 1;
                                else if ((string)eylemTuru == "SMS")
                                    kisi.BILDIRIM_SMS = 1;

                                eylemler.Add(kisi);
                            }
                        }
                        data.Close();
                        data.Dispose();
                    }
                    conn.Close();
                }

                // The label used in SMS and call text is "isi" for ISI rules, "kapi" for GIRIS
                // rules and empty for any other type, such as CIKIS.
                string _islem = string.Empty;
                if (kural.TUR == "ISI")
                    _islem = "isi";
                else if (kural.TUR == "GIRIS")
                    _islem = "kapi";

                // The flags are checked in SMS, mail, call order, but each row sets only one, so
                // each contact gets exactly one channel.
                for (int i = 0; i < eylemler.Count; i++)
                {
                    if (eylemler[i].BILDIRIM_SMS == 1)
                    {
                        string isi_degeri = string.Empty;
                        // With a stored reading of 4.0 and a current reading of 6.5 the text is
                        // "02.50 C". The 00.00 format pads to two integer digits, so a drop of 1.5
                        // shows as "-01.50 C".
                        if (kural.ISI_DEGER == 1)
                        {
                            // The value is the difference between the current reading and the
                            // reading stored when the pending condition was first seen. Without a
                            // delay there is no stored reading and the difference is zero.
                            isi_degeri = string.Format("{0:00.00}", (msj.SENSOR_DEGER - (arsiv != null ? arsiv.ISI_DEGER : msj.SENSOR_DEGER))) + " C";

                            logYonetimi.logYaz(string.Format("Ortamdenetimi eylem oluştu, IMEI: {0} SENSOR: {1} ISI_KAYBI: {2}", kural.MODUL_ID, kural.TUR + "-" + kural.SENSOR_ID, isi_degeri));
                        }

                        // In the non-difference mode the raw reading is appended with default
                        // double formatting, not the 00.00 format used for the difference and for
                        // mail.
                        string _sms = msj.PLAKA + " Plakali aracinizda " + _islem + " alarmi olusmustur ";
                        if (kural.ISI_DEGER == 1)
                            _sms += "Alarm sonlandiginda olusan isi farki " + isi_degeri;
                        else
                            _sms += "Aracin isisi " + msj.SENSOR_DEGER;

                        // The send result is not checked. An exception here ends the loop, so
                        // later contacts get nothing, and the method returns false.
                        sendSms(eylemler[i].GSM, _sms);

                        // In difference mode the log line was already written above with the
                        // difference, so this one is written only in the other mode.
                        if (kural.ISI_DEGER != 1)
                            logYonetimi.logYaz(string.Format("Ortamdenetimi eylem oluştu, IMEI: {0} SENSOR: {1}C", kural.MODUL_ID, kural.TUR + "-" + kural.SENSOR_ID));
                    }
                    else if (eylemler[i].BILDIRIM_EMAIL == 1)
                    {
                        // Mail ignores ISI_DEGER: the subject names the rule's TUR directly and
                        // the body always shows the current reading formatted as 00.00.
                        sendMail(msj.PLAKA + " Plakalı araçınızda, " + kural.TUR + " alarmı oluşmuştur.", "Aracın Isısı: " + string.Format("{0:00.00}", msj.SENSOR_DEGER) + " C", eylemler[i].EMAIL, string.Empty);
                    }
                    else if (eylemler[i].BILDIRIM_SESLI_ARAMA == 1)
                    {
                        string isi_degeri = string.Empty;
                        if (kural.ISI_DEGER == 1)
                        {
                            isi_degeri = string.Format("{0:00.00}", (msj.SENSOR_DEGER - (arsiv != null ? arsiv.ISI_DEGER : msj.SENSOR_DEGER))) + " C";
                            logYonetimi.logYaz(string.Format("Ortamdenetimi eylem oluştu, IMEI: {0} SENSOR: {1} ISI_KAYBI: {2}", kural.MODUL_ID, kural.TUR + "-" + kural.SENSOR_ID, isi_degeri));
                        }

                        // The call uses the same text as the SMS.
                        string _sms = msj.PLAKA + " Plakali aracinizda " + _islem + " alarmi olusmustur ";
                        if (kural.ISI_DEGER == 1)
                            _sms += "Alarm sonlandiginda olusan isi farki " + isi_degeri;
                        else
                            _sms += "Aracin isisi " + msj.SENSOR_DEGER;

                        // The call gets the same text as an SMS, built the same way from the label
                        // and the reading.
                        sendArama(eylemler[i].GSM, _sms);

                        if (kural.ISI_DEGER != 1)
                            logYonetimi.logYaz(string.Format("Ortamdenetimi eylem oluştu, IMEI: {0} SENSOR: {1}C", kural.MODUL_ID, kural.TUR + "-" + kural.SENSOR_ID));
                    }
                }

                // True means every contact was processed without an exception, not that any
                // message was delivered.
                return true;
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the caller then keeps any pending entry
                // for a retry.
                logYonetimi.logYaz(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the names of the firm's regions that have no IPTAL_TARIHI and whose distance
        /// from the point is within the region's MESAFE, joined with ", ". An empty string means
        /// either no region matched or the query failed.
        /// </summary>
        private string getDuraklamaBolgeKontrol(double enlem, double boylam, int lsFirmaId)
        {
            try
            {
                string bolgeler = string.Empty;
                using (SqlConnection conn = new SqlConnection(SABITLER.ConnectionStrTracing))
                {
                    using (SqlCommand comm = new SqlCommand(@"
                        select
                        m.ADI
                        from FENBERIO_SOFT_DB.dbo.MAP_BOLGE m
                        where 
                        TRACING_DB.dbo.fn_bolgeyeUzaklik(m.ID, @DATA) <= m.MESAFE
                        and m.LS_FIRMA_ID = @LS_FIRMA_ID
                        and m.IPTAL_TARIHI is null
                        ", conn))
                    {
                        comm.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", lsFirmaId));
                        // The point is written longitude first, as in WKT. Latitude 41.0 and
                        // longitude 29.0 give "POINT(29.00000000 41.00000000)". Replacing commas
                        // keeps a period as the decimal mark in cultures that format 41.0 as
                        // "41,00000000".
                        comm.Parameters.Add(new SqlParameter("@DATA", string.Format("POINT({1} {0})", string.Format("{0:0.00000000}", enlem).Replace(',', '.'), string.Format("{0:0.00000000}", boylam).Replace(',', '.'))));
                        conn.Open();
                        SqlDataReader data = comm.ExecuteReader();
                        while (data.Read())
                        {
                            // A null name adds an empty string. Rows "A", null, "B" give "A, , B",
                            // but rows null, "B" give "B", because the separator is added only
                            // once the string is non-empty.
                            bolgeler += (string.IsNullOrEmpty(bolgeler) ? "" : ", ") + (data["ADI"] == DBNull.Value ? "" : (string)data["ADI"]);
                        }
                        data.Close();
                        data.Dispose();
                    }
                    conn.Close();
                }

                return bolgeler;
            }
            catch
            {
                // Errors are not logged, and an empty result is indistinguishable from having no
                // nearby region.
                return string.Empty;
            }
        }
    }
}
