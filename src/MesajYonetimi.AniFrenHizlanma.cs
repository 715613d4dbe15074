/*
 * Detects harsh braking and harsh acceleration by comparing an incoming tracker message with the
 * previous message held on each SABITLER._sockets entry that has the same IMEI. Both checks first
 * require that every field they read is present. They then compute the change in speed, the
 * absolute change in the X+Y accelerometer sum and the gap between server receive times. When the
 * speed change exceeds hizP, the acceleration change exceeds gForce and the gap is under 5
 * seconds, the message is flagged through KAYIT_KONTROL and one row each is written to the
 * ALARM_TESPITLERI and ALARM_KAYIT tables in SQL Server. Two timer handlers switch their timer off
 * and run a worker method on a new thread.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;
using System.Data.SqlClient;
using Npgsql;
using SocketAsyncServer.dormelia;
using NpgsqlTypes;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        /// <summary>
        /// Returns true whatever happens, so a caller learns of a detection only through
        /// msj.KAYIT_KONTROL. gForce is the limit on the change in X+Y acceleration. sureP takes no
        /// part in the test and is only stored in the SURE column. The method does not catch
        /// exceptions from the database calls, so one thrown by the second insert leaves the row
        /// already written by the first.
        /// </summary>
        private bool getAlarmAniFrenKontrol(int hizP, int sureP, int gForce, MSJ msj)
        {
            // Every connection entry whose IMEI equals the message's is examined. If more than one
            // entry carries the same IMEI, each one with a qualifying previous message writes its
            // own pair of alarm rows for the same event.
            var sckts = SABITLER._sockets.FindAll(x => x.IMEI == msj.IMEI);
            // With no matching entry the loop is skipped and nothing is written.
            if (sckts != null && sckts.Count > 0)
            {
                // Each entry's own MSJ_ONCEKI is compared against the same incoming msj, so the
                // entries are judged independently of one another.
                for (int i = 0; i < sckts.Count; i++)
                {
                    // Every field used further down must be present on both messages. The guard
                    // also requires previous speed >= hizP, so braking from hizP or more is
                    // flagged whatever speed it ends at. A missing previous DURUMLAR leaves the
                    // ignition empty in the GPS string.
                    if (sckts[i].MSJ_ONCEKI != null && sckts[i].MSJ_ONCEKI.G_X.HasValue && sckts[i].MSJ_ONCEKI.G_Y.HasValue && sckts[i].MSJ_ONCEKI.G_Z.HasValue &&
                        msj.G_X.HasValue && msj.G_Y.HasValue && msj.G_Z.HasValue && msj.UYDUDAN_HIZ.HasValue && msj.TARIH_SAAT_SUNUCU.HasValue && sckts[i].MSJ_ONCEKI.TARIH_SAAT_SUNUCU.HasValue &&
                        msj.ENLEM.HasValue && msj.BOYLAM.HasValue && msj.LS_FIRMA_ID.HasValue && sckts[i].MSJ_ONCEKI.ENLEM.HasValue && sckts[i].MSJ_ONCEKI.BOYLAM.HasValue && sckts[i].MSJ_ONCEKI.UYDUDAN_HIZ >= hizP && msj.DURUMLAR != null && msj.YON.HasValue)
                    {
                        // Only the X and Y axes enter the acceleration comparison. Z is checked
                        // for presence and written into the GPS string but never compared.
                        var onceki_gforce_toplam = sckts[i].MSJ_ONCEKI.G_X.Value + sckts[i].MSJ_ONCEKI.G_Y.Value;
                        // Absolute difference between the X+Y sums of the two messages, so a
                        // change in either direction counts. Example: previous X=100, Y=20 sums to
                        // 120 and current X=-40, Y=10 sums to -30, giving |120 - (-30)| = 150,
                        // which passes a gForce of 100.
                        var gforce_esitsizlik = Math.Abs(onceki_gforce_toplam - (msj.G_X.Value + msj.G_Y.Value));
                        // Previous speed minus current, so this is positive only when the vehicle
                        // slowed down. Example: 90 then 60 gives 30, and with hizP=25 the speed
                        // test passes. The guard's "previous speed >= hizP" fails for a null
                        // previous speed, so .Value is safe here.
                        var hizca_esitsizlik = sckts[i].MSJ_ONCEKI.UYDUDAN_HIZ.Value - msj.UYDUDAN_HIZ.Value;
                        // The gap comes from server-side receive times, not device times. Example:
                        // 10:00:02 minus 10:00:00 is 2 seconds and passes the under-5 test. A
                        // negative gap, where the current time precedes the previous one, also
                        // passes.
                        var gecen_sure = msj.TARIH_SAAT_SUNUCU.Value - sckts[i].MSJ_ONCEKI.TARIH_SAAT_SUNUCU.Value;
                        // All three tests must hold: speed drop above hizP, X+Y change above
                        // gForce, and fewer than 5 seconds between messages. hizP is also the
                        // minimum previous speed required by the guard above.
                        if ((hizca_esitsizlik > hizP) && (gforce_esitsizlik > gForce) && (5 > gecen_sure.TotalSeconds))
                        {
                            // Set before either insert, so the flag stays true on the message even
                            // if a database write below throws.
                            msj.KAYIT_KONTROL = true;
                            // Each insert opens its own connection and no transaction joins them.
                            // A failure in the second write therefore leaves the ALARM_TESPITLERI
                            // row in place without its ALARM_KAYIT row.
                            using (SqlConnection c = new SqlConnection(SABITLER.ConnectionStrTracing))
                            {
                                // Only the parameter values come from the message; every other
                                // column is fixed in the statement. KAYIT_TARIHI and
                                // SON_GUNCELLEME_TARIHI take GETDATE() on the database server
                                // rather than the application clock, and TESPIT_KAPALI and
                                // TESPIT_SAYISI are both stored as 1.
                                string qry = @"
                                                    INSERT INTO [TRACING_DB].[dbo].[ALARM_TESPITLERI]
                                                               ([TESPIT_TURU]
                                                               ,[TESPIT_REF_TABLE_ID]
                                                               ,[IMEI]
                                                               ,[CEKICI_ID]
                                                               ,[ENLEM]
                                                               ,[BOYLAM]
                                                               ,[HIZ]
                                                               ,[KM]
                                                               ,[YAKIT_SAYACI]
                                                               ,[LS_FIRMA_ID]
                                                               ,[KAYIT_KULLANICI_ID]
                                                               ,[KAYIT_TARIHI]
                                                               ,[PARAM_KODU]
                                                               ,[PARAM_DEGERI]
                                                               ,[TESPIT_DEGERI]
                                                               ,[TESPIT_KAPALI]
                                                               ,[TESPIT_SAYISI]
                                                               ,[SON_GUNCELLEME_TARIHI]
                                                               ,[PLAKA]
                                                               ,[SIPARIS_ID]
                                                               ,[LOG_GUID_ID]
                                                               ,[ADRES]
                                                               ,[SEHIR]
                                                               ,[ULKE]
                                                               ,[TESPIT_KODU]
                                                               ,[NOTIFICATION_KAPALI]
                                                               ,[IPTAL_TARIHI]
                                                               ,[OPERATOR_RF_ID]
                                                               ,[EN_COK_TESPIT_DEGERI]
                                                               ,[BILDIRIM]
                                                               ,[KONU]
                                                               ,[MESAJ]
                                                               ,[VIDEO])
                                                         VALUES
                                                               (@TESPIT_TURU
                                                               ,0
                                                               ,@IMEI
                                                               ,0
                                                               ,@ENLEM
                                                               ,@BOYLAM
                                                               ,@HIZ
                                                               ,@KM
                                                               ,@YAKIT_SAYACI
                                                               ,@LS_FIRMA_ID
                                                               ,0
                                                               ,GETDATE()
                                                               ,'504'
                                                               ,null
                                                               ,@TESPIT_DEGERI
                                                               ,1
                                                               ,1
                                                               ,GETDATE()
                                                               ,@PLAKA
                                                               ,0
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,'504'
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,0
                                                               ,@KONU
                                                               ,@MESAJ
                                                               ,0)
                                                    ";
                                using (SqlCommand cmd = new SqlCommand(qry, c))
                                {
                                    // Label made of the plate, fixed text, then the limit and the
                                    // measured drop. Example: hizP 25 and a drop of 30 give "PLATE
                                    // - Ani Fren Alarmı Oldu, 25/30".
                                    cmd.Parameters.Add(new SqlParameter("@TESPIT_TURU", msj.PLAKA + " - Ani Fren Alarmı Oldu, " + hizP.ToString() + "/" + hizca_esitsizlik.ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                    // The zero fallbacks for position and speed are never reached,
                                    // because the guard already requires ENLEM, BOYLAM and
                                    // UYDUDAN_HIZ.
                                    cmd.Parameters.Add(new SqlParameter("@ENLEM", msj.ENLEM.HasValue ? msj.ENLEM.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@BOYLAM", msj.BOYLAM.HasValue ? msj.BOYLAM.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@HIZ", msj.UYDUDAN_HIZ.HasValue ? msj.UYDUDAN_HIZ.Value : 0));
                                    // The odometer and fuel counter are not part of the guard, so
                                    // a message without them records 0 in these columns.
                                    cmd.Parameters.Add(new SqlParameter("@KM", msj.CAN_KM.HasValue ? msj.CAN_KM.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@YAKIT_SAYACI", msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI.HasValue ? msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI.Value : 0));
                                    // Calling .Value here does not throw, because the guard
                                    // requires LS_FIRMA_ID.
                                    cmd.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", msj.LS_FIRMA_ID.Value));
                                    // TESPIT_DEGERI holds the speed drop as text, in whatever form
                                    // ToString gives for its numeric type.
                                    cmd.Parameters.Add(new SqlParameter("@TESPIT_DEGERI", hizca_esitsizlik.ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@PLAKA", msj.PLAKA));
                                    // KONU and MESAJ are written as empty strings, not NULL.
                                    cmd.Parameters.Add(new SqlParameter("@KONU", ""));
                                    cmd.Parameters.Add(new SqlParameter("@MESAJ", ""));
                                    // The connection is opened only after all parameters are
                                    // built, so it is held just for the single ExecuteNonQuery.
                                    c.Open();
                                    cmd.ExecuteNonQuery();
                                }
                                c.Close();
                            }
                            using (SqlConnection c = new SqlConnection(SABITLER.ConnectionStrTracing))
                            {
                                // ALARM_KAYIT gets one row per event, with the detection stored as
                                // an instant: start and end both take the application's local
                                // clock.
                                var qryg = @"
                                insert into [TRACING_DB].[dbo].[ALARM_KAYIT]
                                ([IMEI]
                                ,[PLAKA]
                                ,[TANIM]
                                ,[BASLANGIC_TARIHI]
                                ,[BITIS_TARIHI]
                                ,[DEGER]
                                ,[LIMITI]
                                ,[SURE]
                                ,[LS_FIRMA_ID]
                                ,[GPS])
                                values
                                (@IMEI
                                ,@PLAKA
                                ,@TANIM
                                ,@BASLANGIC_TARIHI
                                ,@BITIS_TARIHI
                                ,@DEGER
                                ,@LIMITI
                                ,@SURE
                                ,@LS_FIRMA_ID
                                ,@GPS)
                                ";
                                using (SqlCommand cmd = new SqlCommand(qryg, c))
                                {
                                    // TANIM is the value that tells braking rows from acceleration
                                    // rows in this table.
                                    cmd.Parameters.Add(new SqlParameter("@TANIM", "ANI_FREN"));
                                    cmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                    cmd.Parameters.Add(new SqlParameter("@PLAKA", msj.PLAKA));
                                    // DateTime.Now is read separately for start and end, so the
                                    // two can differ by a few ticks. Both come from the
                                    // application machine's local time, unlike the GETDATE()
                                    // values in the first insert.
                                    cmd.Parameters.Add(new SqlParameter("@BASLANGIC_TARIHI", DateTime.Now));
                                    cmd.Parameters.Add(new SqlParameter("@BITIS_TARIHI", DateTime.Now));
                                    cmd.Parameters.Add(new SqlParameter("@DEGER", hizca_esitsizlik.ToString()));
                                    // LIMITI records hizP, the threshold that the drop stored in
                                    // DEGER had to exceed.
                                    cmd.Parameters.Add(new SqlParameter("@LIMITI", hizP));
                                    cmd.Parameters.Add(new SqlParameter("@SURE", sureP));
                                    cmd.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", msj.LS_FIRMA_ID.Value));
                                    // Two snapshots are joined by "@", previous message first and
                                    // current second. Each has eight "#"-separated fields:
                                    // latitude and longitude with eight decimals, speed, heading,
                                    // address, ignition, server time as yyyy-MM-dd HH:mm:ss, and
                                    // X;Y;Z. Null values, such as a missing address or a missing
                                    // previous ignition, become empty fields.
                                    cmd.Parameters.Add(new SqlParameter("@GPS", string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", string.Format("{0:0.00000000}", sckts[i].MSJ_ONCEKI.ENLEM.Value), string.Format("{0:0.00000000}", sckts[i].MSJ_ONCEKI.BOYLAM.Value),
                                        sckts[i].MSJ_ONCEKI.UYDUDAN_HIZ, sckts[i].MSJ_ONCEKI.YON, sckts[i].MSJ_ONCEKI.ADRES, sckts[i].MSJ_ONCEKI.DURUMLAR?.KONTAK, sckts[i].MSJ_ONCEKI.TARIH_SAAT_SUNUCU.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                        sckts[i].MSJ_ONCEKI.G_X.ToString() + ";" + sckts[i].MSJ_ONCEKI.G_Y.ToString() + ";" + sckts[i].MSJ_ONCEKI.G_Z.ToString()) + "@" + string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", string.Format("{0:0.00000000}", msj.ENLEM.Value), string.Format("{0:0.00000000}", msj.BOYLAM.Value),
                                        msj.UYDUDAN_HIZ, msj.YON, msj.ADRES, msj.DURUMLAR.KONTAK, msj.TARIH_SAAT_SUNUCU.Value.ToString("yyyy-MM-dd HH:mm:ss"), msj.G_X.HasValue && msj.G_Y.HasValue && msj.G_Z.HasValue ? msj.G_X.ToString() + ";" + msj.G_Y.ToString() + ";" + msj.G_Z.ToString() : "0;0;0")));
                                    c.Open();
                                    cmd.ExecuteNonQuery();
                                }
                                c.Close();
                            }
                        }
                    }
                }
            }
            // Reached on every path that does not throw, including when no entry matched or no
            // alarm fired.
            return true;
        }
        /// <summary>
        /// Mirror of the braking check, with the speed difference reversed and the speed guard
        /// applied to the current message. hizP, sureP and gForce play the same roles, and the same
        /// two rows are written, labelled as acceleration. Returns true in every case that does not
        /// throw.
        /// </summary>
        private bool getAlarmAniHizlanmaKontrol(int hizP, int sureP, int gForce, MSJ msj)
        {
            // Same lookup by IMEI as braking; several entries with one IMEI each produce their own
            // rows.
            var sckts = SABITLER._sockets.FindAll(x => x.IMEI == msj.IMEI);
            if (sckts != null && sckts.Count > 0)
            {
                for (int i = 0; i < sckts.Count; i++)
                {
                    // Same presence checks as the braking check, but current speed >= hizP is
                    // required here, so an acceleration that ends below hizP is never flagged.
                    if (sckts[i].MSJ_ONCEKI != null && sckts[i].MSJ_ONCEKI.UYDUDAN_HIZ.HasValue && sckts[i].MSJ_ONCEKI.G_X.HasValue && sckts[i].MSJ_ONCEKI.G_Y.HasValue && sckts[i].MSJ_ONCEKI.G_Z.HasValue &&
                        msj.G_X.HasValue && msj.G_Y.HasValue && msj.G_Z.HasValue && msj.UYDUDAN_HIZ.HasValue && msj.TARIH_SAAT_SUNUCU.HasValue && sckts[i].MSJ_ONCEKI.TARIH_SAAT_SUNUCU.HasValue &&
                        msj.ENLEM.HasValue && msj.BOYLAM.HasValue && msj.LS_FIRMA_ID.HasValue && sckts[i].MSJ_ONCEKI.ENLEM.HasValue && sckts[i].MSJ_ONCEKI.BOYLAM.HasValue && msj.UYDUDAN_HIZ >= hizP && msj.DURUMLAR != null && msj.YON.HasValue)
                    {
                        // As with braking, only the size of the X+Y change is tested. Its sign
                        // does not have to match the direction of the speed change.
                        var onceki_gforce_toplam = sckts[i].MSJ_ONCEKI.G_X.Value + sckts[i].MSJ_ONCEKI.G_Y.Value;
                        var gforce_esitsizlik = Math.Abs(onceki_gforce_toplam - (msj.G_X.Value + msj.G_Y.Value));
                        // Current speed minus previous, positive only on a speed increase.
                        // Example: 40 then 75 gives 35.
                        var hizca_esitsizlik = msj.UYDUDAN_HIZ.Value - sckts[i].MSJ_ONCEKI.UYDUDAN_HIZ.Value;
                        // The gap is measured between server receive times. The under-5-second
                        // limit is fixed in the condition below and is not taken from sureP.
                        var gecen_sure = msj.TARIH_SAAT_SUNUCU.Value - sckts[i].MSJ_ONCEKI.TARIH_SAAT_SUNUCU.Value;
                        // Example: previous 40 and current 75 with hizP 25. The guard passes since
                        // 75 >= 25 and the rise of 35 exceeds 25, so with an X+Y change above
                        // gForce and a gap under 5 seconds the alarm is written.
                        if ((hizca_esitsizlik > hizP) && (gforce_esitsizlik > gForce) && (5 > gecen_sure.TotalSeconds))
                        {
                            // Set before any database work, as in the braking check.
                            msj.KAYIT_KONTROL = true;
                            using (SqlConnection c = new SqlConnection(SABITLER.ConnectionStrTracing))
                            {
                                string qry = @"
                                                    INSERT INTO [TRACING_DB].[dbo].[ALARM_TESPITLERI]
                                                               ([TESPIT_TURU]
                                                               ,[TESPIT_REF_TABLE_ID]
                                                               ,[IMEI]
                                                               ,[CEKICI_ID]
                                                               ,[ENLEM]
                                                               ,[BOYLAM]
                                                               ,[HIZ]
                                                               ,[KM]
                                                               ,[YAKIT_SAYACI]
                                                               ,[LS_FIRMA_ID]
                                                               ,[KAYIT_KULLANICI_ID]
                                                               ,[KAYIT_TARIHI]
                                                               ,[PARAM_KODU]
                                                               ,[PARAM_DEGERI]
                                                               ,[TESPIT_DEGERI]
                                                               ,[TESPIT_KAPALI]
                                                               ,[TESPIT_SAYISI]
                                                               ,[SON_GUNCELLEME_TARIHI]
                                                               ,[PLAKA]
                                                               ,[SIPARIS_ID]
                                                               ,[LOG_GUID_ID]
                                                               ,[ADRES]
                                                               ,[SEHIR]
                                                               ,[ULKE]
                                                               ,[TESPIT_KODU]
                                                               ,[NOTIFICATION_KAPALI]
                                                               ,[IPTAL_TARIHI]
                                                               ,[OPERATOR_RF_ID]
                                                               ,[EN_COK_TESPIT_DEGERI]
                                                               ,[BILDIRIM]
                                                               ,[KONU]
                                                               ,[MESAJ]
                                                               ,[VIDEO])
                                                         VALUES
                                                               (@TESPIT_TURU
                                                               ,0
                                                               ,@IMEI
                                                               ,0
                                                               ,@ENLEM
                                                               ,@BOYLAM
                                                               ,@HIZ
                                                               ,@KM
                                                               ,@YAKIT_SAYACI
                                                               ,@LS_FIRMA_ID
                                                               ,0
                                                               ,GETDATE()
                                                               ,'504'
                                                               ,null
                                                               ,@TESPIT_DEGERI
                                                               ,1
                                                               ,1
                                                               ,GETDATE()
                                                               ,@PLAKA
                                                               ,0
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,'504'
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,null
                                                               ,0
                                                               ,@KONU
                                                               ,@MESAJ
                                                               ,0)
                                                    ";
                                using (SqlCommand cmd = new SqlCommand(qry, c))
                                {
                                    // Differs from the braking label only in its fixed text. The
                                    // trailing pair is still limit/measured rise, for example
                                    // "25/35".
                                    cmd.Parameters.Add(new SqlParameter("@TESPIT_TURU", msj.PLAKA + " - Ani Hızlanma Alarmı Oldu, " + hizP.ToString() + "/" + hizca_esitsizlik.ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                    cmd.Parameters.Add(new SqlParameter("@ENLEM", msj.ENLEM.HasValue ? msj.ENLEM.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@BOYLAM", msj.BOYLAM.HasValue ? msj.BOYLAM.Value : 0));
                                    // @HIZ stores the current speed, which the guard has already
                                    // held to at least hizP.
                                    cmd.Parameters.Add(new SqlParameter("@HIZ", msj.UYDUDAN_HIZ.HasValue ? msj.UYDUDAN_HIZ.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@KM", msj.CAN_KM.HasValue ? msj.CAN_KM.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@YAKIT_SAYACI", msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI.HasValue ? msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI.Value : 0));
                                    cmd.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", msj.LS_FIRMA_ID.Value));
                                    cmd.Parameters.Add(new SqlParameter("@TESPIT_DEGERI", hizca_esitsizlik.ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@PLAKA", msj.PLAKA));
                                    cmd.Parameters.Add(new SqlParameter("@KONU", ""));
                                    cmd.Parameters.Add(new SqlParameter("@MESAJ", ""));
                                    c.Open();
                                    cmd.ExecuteNonQuery();
                                }
                                c.Close();
                            }
                            // A second, independent connection; without a shared transaction, the
                            // first row survives a failure here.
                            using (SqlConnection c = new SqlConnection(SABITLER.ConnectionStrTracing))
                            {
                                var qryg = @"
                                insert into [TRACING_DB].[dbo].[ALARM_KAYIT]
                                ([IMEI]
                                ,[PLAKA]
                                ,[TANIM]
                                ,[BASLANGIC_TARIHI]
                                ,[BITIS_TARIHI]
                                ,[DEGER]
                                ,[LIMITI]
                                ,[SURE]
                                ,[LS_FIRMA_ID]
                                ,[GPS])
                                values
                                (@IMEI
                                ,@PLAKA
                                ,@TANIM
                                ,@BASLANGIC_TARIHI
                                ,@BITIS_TARIHI
                                ,@DEGER
                                ,@LIMITI
                                ,@SURE
                                ,@LS_FIRMA_ID
                                ,@GPS)
                                ";
                                using (SqlCommand cmd = new SqlCommand(qryg, c))
                                {
                                    // ANI_HIZLANMA in TANIM marks this row as an acceleration
                                    // event in ALARM_KAYIT.
                                    cmd.Parameters.Add(new SqlParameter("@TANIM", "ANI_HIZLANMA"));
                                    cmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                    cmd.Parameters.Add(new SqlParameter("@PLAKA", msj.PLAKA));
                                    cmd.Parameters.Add(new SqlParameter("@BASLANGIC_TARIHI", DateTime.Now));
                                    cmd.Parameters.Add(new SqlParameter("@BITIS_TARIHI", DateTime.Now));
                                    cmd.Parameters.Add(new SqlParameter("@DEGER", hizca_esitsizlik.ToString()));
                                    cmd.Parameters.Add(new SqlParameter("@LIMITI", hizP));
                                    cmd.Parameters.Add(new SqlParameter("@SURE", sureP));
                                    cmd.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", msj.LS_FIRMA_ID.Value));
                                    // Built the same way as the braking GPS string. The "0;0;0"
                                    // branch for the current message is never taken, because the
                                    // guard already requires all three axes. The {0:0.00000000}
                                    // formats use the current culture's decimal separator, since
                                    // no culture is passed.
                                    cmd.Parameters.Add(new SqlParameter("@GPS", string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", string.Format("{0:0.00000000}", sckts[i].MSJ_ONCEKI.ENLEM.Value), string.Format("{0:0.00000000}", sckts[i].MSJ_ONCEKI.BOYLAM.Value),
                                        sckts[i].MSJ_ONCEKI.UYDUDAN_HIZ, sckts[i].MSJ_ONCEKI.YON, sckts[i].MSJ_ONCEKI.ADRES, sckts[i].MSJ_ONCEKI.DURUMLAR?.KONTAK, sckts[i].MSJ_ONCEKI.TARIH_SAAT_SUNUCU.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                        sckts[i].MSJ_ONCEKI.G_X.ToString() + ";" + sckts[i].MSJ_ONCEKI.G_Y.ToString() + ";" + sckts[i].MSJ_ONCEKI.G_Z.ToString()) + "@" + string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", string.Format("{0:0.00000000}", msj.ENLEM.Value), string.Format("{0:0.00000000}", msj.BOYLAM.Value),
                                        msj.UYDUDAN_HIZ, msj.YON, msj.ADRES, msj.DURUMLAR.KONTAK, msj.TARIH_SAAT_SUNUCU.Value.ToString("yyyy-MM-dd HH:mm:ss"), msj.G_X.HasValue && msj.G_Y.HasValue && msj.G_Z.HasValue ? msj.G_X.ToString() + ";" + msj.G_Y.ToString() + ";" + msj.G_Z.ToString() : "0;0;0")));
                                    c.Open();
                                    cmd.ExecuteNonQuery();
                                }
                                c.Close();
                            }
                        }
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Runs when timerMain elapses. It switches the timer off and hands kayitGelenMesaj to a
        /// new thread, so the handler itself returns at once.
        /// </summary>
        private void timerMain_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Disabling first means the timer raises no further Elapsed events while the
                // worker runs; nothing in this handler switches it back on.
                timerMain.Enabled = false;
                Thread kyt = new Thread(kayitGelenMesaj);
                // The empty catch covers only disabling the timer and starting the thread. An
                // exception thrown inside kayitGelenMesaj happens on the new thread and is not
                // caught here.
                kyt.Start();
            }
            catch { }
        }

        /// <summary>
        /// Same pattern as timerMain_Elapsed, applied to timerProgramlama and programlama.
        /// </summary>
        private void timerProgramlama_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Turning the timer off before starting the thread stops this timer from launching
                // overlapping runs of programlama; this handler never turns it back on.
                timerProgramlama.Enabled = false;
                Thread kyt = new Thread(programlama);
                // If the thread fails to start, the empty catch swallows the error and the timer
                // stays disabled.
                kyt.Start();
            }
            catch { }
        }
    }
}
