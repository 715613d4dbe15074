/*
 * Tracks speeding episodes per device in the shared in-memory list SABITLER._alarmTakip and writes
 * each qualifying episode to two SQL Server tables. Each call handles one message. A message at or
 * above the limit, with every required field present, either opens an episode or appends a GPS
 * point to the open one. Any other message can close the open episode. An episode is closed and
 * written only after it has lasted at least sureP seconds, holds at least 20 points and averages
 * more than one point per 4 seconds; state carries across calls through the shared list.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using SocketAsyncServer.dormelia;
using System.Net.Sockets;
using Npgsql;
using System.Web.Script.Serialization;
using SocketIOClient;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        /// <summary>
        /// Always returns true, so callers cannot tell from the result whether an episode was
        /// opened, extended, dropped or written.
        /// </summary>
        private bool getAlarmHizKontrol(int hizP, int sureP, dormelia.MSJ msj)
        {
            // A null UYDUDAN_HIZ makes the lifted >= comparison false. Such a message, or one
            // missing any other field, goes to the else branch and is handled like a below-limit
            // message, so it can close an open episode.
            if (msj.UYDUDAN_HIZ >= hizP && msj.DURUMLAR != null && msj.ENLEM != null && msj.BOYLAM != null && msj.UYDUDAN_HIZ != null && msj.YON != null && msj.TARIH_SAAT_SUNUCU != null)
            {
                // The flag is set only on messages that pass the speed and field check above.
                msj.KAYIT_KONTROL = true;
                // The key holds both the limit and the duration, so each (limit, duration) pair is
                // tracked separately per device. For example, hizP=90 and sureP=60 give
                // "HIZ_ALARMI_90_60". Requiring BITIS_TARIHI == null skips episodes that were
                // already closed and written.
                ALARM_TAKIP at = SABITLER._alarmTakip.Find(x => x.IMEI == msj.IMEI && x.ALARM_TIPI == "HIZ_ALARMI_" + hizP.ToString() + "_" + sureP.ToString() && x.BITIS_TARIHI == null);

                if (at != null)
                {
                    // Elapsed time is measured with the server clock at processing time, not with
                    // the message's own TARIH_SAAT_SUNUCU. BASLANGIC_TARIHI is always set when an
                    // entry is added below.
                    var timeSpan = (DateTime.Now - at.BASLANGIC_TARIHI.Value);
                    // An open episode older than 2 minutes whose trail is too sparse to be written
                    // (see the points × 4 rule below) is dropped without being written, and the
                    // next speeding message starts a new episode. A dense one goes on.
                    if (timeSpan.TotalMinutes >= 2 && at.GPS.Split('@').Count() * 4 <= timeSpan.TotalSeconds)
                    {
                        // RemoveAll does not filter on BITIS_TARIHI, so closed entries with the
                        // same key are removed too. The current message is not stored, so the next
                        // speeding message creates a fresh episode.
                        SABITLER._alarmTakip.RemoveAll(x => x.IMEI == msj.IMEI && x.ALARM_TIPI == "HIZ_ALARMI_" + hizP.ToString() + "_" + sureP.ToString());
                    }
                    else
                    {
                        // The maximum rises only when the new speed is higher. The int cast
                        // truncates, so 97.8 is stored as 97.
                        if (msj.UYDUDAN_HIZ > at.EN_COK_HIZ && msj.UYDUDAN_HIZ + 1.3 > at.EN_COK_HIZ)
                        {
                            at.EN_COK_HIZ = (int)msj.UYDUDAN_HIZ;
                        }

                        // Points are joined with '@' and their fields with '#': latitude,
                        // longitude, speed, heading, address, ignition, server time and
                        // G_X;G_Y;G_Z. The '@' count is the point count used by the density rules.
                        // Coordinates are formatted in the current culture. Only the copies passed
                        // to getOsmAdres get commas replaced by dots; the stored values keep the
                        // culture's separator.
                        at.GPS = at.GPS + "@" + string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}",
                       string.Format("{0:0.00000000}", msj.ENLEM), string.Format("{0:0.00000000}", msj.BOYLAM), msj.UYDUDAN_HIZ, msj.YON, SABITLER.getOsmAdres(string.Format("{0:0.00000000}", msj.ENLEM).Replace(",", "."), string.Format("{0:0.00000000}", msj.BOYLAM).Replace(",", ".")), msj.DURUMLAR.KONTAK, msj.TARIH_SAAT_SUNUCU.Value.ToString("yyyy-MM-dd HH:mm:ss"), msj.G_X.ToString() + ";" + msj.G_Y.ToString() + ";" + msj.G_Z.ToString());
                    }
                }
                else
                {
                    // Opens a new episode whose first point is this message. Its maximum is the
                    // truncated current speed. G values fall back to "0;0;0" when any axis is
                    // missing.
                    SABITLER._alarmTakip.Add(new ALARM_TAKIP
                    {
                        ALARM_TIPI = "HIZ_ALARMI_" + hizP.ToString() + "_" + sureP.ToString(),
                        BASLANGIC_TARIHI = DateTime.Now,
                        EN_COK_HIZ = (int)msj.UYDUDAN_HIZ,
                        IMEI = msj.IMEI,
                        PLAKA = msj.PLAKA,
                        MSJ = msj,
                        LIMITI = hizP,
                        SURE = sureP,
                        GPS = string.Format("{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}",
                       string.Format("{0:0.00000000}", msj.ENLEM), string.Format("{0:0.00000000}", msj.BOYLAM), msj.UYDUDAN_HIZ, msj.YON, SABITLER.getOsmAdres(string.Format("{0:0.00000000}", msj.ENLEM).Replace(",", "."), string.Format("{0:0.00000000}", msj.BOYLAM).Replace(",", ".")), msj.DURUMLAR.KONTAK, msj.TARIH_SAAT_SUNUCU.Value.ToString("yyyy-MM-dd HH:mm:ss"), (msj.G_X != null && msj.G_Y != null && msj.G_Z != null ? msj.G_X.ToString() + ";" + msj.G_Y.ToString() + ";" + msj.G_Z.ToString() : "0;0;0"))
                    });
                }
            }
            else
            {
                // Uses the same key as the speeding branch, so only the episode for this exact
                // limit and duration can be closed here.
                ALARM_TAKIP at = SABITLER._alarmTakip.Find(x => x.IMEI == msj.IMEI && x.ALARM_TIPI == "HIZ_ALARMI_" + hizP.ToString() + "_" + sureP.ToString() && x.BITIS_TARIHI == null);
                // When no open episode exists, a below-limit message changes nothing.
                if (at != null)
                {
                    var timeSpan = (DateTime.Now - at.BASLANGIC_TARIHI.Value);

                    // All three tests must hold; otherwise the episode stays open. Example: with
                    // sureP=60, an elapsed time of 90 s and 25 points, 25 ≥ 20 and 100 > 90, so it
                    // is written. With 22 points, 88 ≤ 90, so it is not written.
                    if (timeSpan.TotalSeconds >= sureP && at.GPS.Split('@').Count() >= 20 && at.GPS.Split('@').Count() * 4 > timeSpan.TotalSeconds)
                    {
                        // Setting BITIS_TARIHI first closes the episode in memory, so later Find
                        // calls skip it and the next speeding message starts a new one. The same
                        // value is also carried into the second insert as the end time.
                        at.BITIS_TARIHI = DateTime.Now;

                        // Each insert opens and closes its own connection. The first row is built
                        // from the closing message, so ENLEM, BOYLAM and HIZ describe that
                        // message, not the peak. The fixed literals in the statement are written
                        // unchanged for every speed alarm.
                        using (SqlConnection connection = new SqlConnection(dormelia.SABITLER.ConnectionStrTracing))
                        {
                            // Create the Command and Parameter objects.

                            string InsertStr = @"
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

                            using (SqlCommand InsertCmd = new SqlCommand(InsertStr, connection))
                            {

                                // Add Parameters to the Parameter collection.
                                InsertCmd.Parameters.Add(new SqlParameter("@TESPIT_TURU", msj.PLAKA + " - Hız Alarmı Oldu, " + hizP.ToString() + "/" + at.EN_COK_HIZ.ToString()));
                                InsertCmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                // Missing numeric values are written as 0 rather than NULL.
                                InsertCmd.Parameters.Add(new SqlParameter("@ENLEM", msj.ENLEM == null ? 0 : msj.ENLEM.Value));
                                InsertCmd.Parameters.Add(new SqlParameter("@BOYLAM", msj.BOYLAM == null ? 0 : msj.BOYLAM.Value));
                                InsertCmd.Parameters.Add(new SqlParameter("@HIZ", msj.UYDUDAN_HIZ == null ? 0 : msj.UYDUDAN_HIZ.Value));
                                InsertCmd.Parameters.Add(new SqlParameter("@KM", msj.CAN_KM == null ? 0 : msj.CAN_KM.Value));
                                InsertCmd.Parameters.Add(new SqlParameter("@YAKIT_SAYACI", msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI == null ? 0 : msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI.Value));
                                // Calling .Value requires LS_FIRMA_ID to be set; if it is null, an
                                // InvalidOperationException is thrown before the command runs.
                                InsertCmd.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", msj.LS_FIRMA_ID.Value));
                                // The peak speed is passed as text here, while ALARM_KAYIT below
                                // receives it as an int.
                                InsertCmd.Parameters.Add(new SqlParameter("@TESPIT_DEGERI", at.EN_COK_HIZ.ToString()));
                                InsertCmd.Parameters.Add(new SqlParameter("@PLAKA", msj.PLAKA));
                                // KONU and MESAJ are written as empty strings, not NULL.
                                InsertCmd.Parameters.Add(new SqlParameter("@KONU", ""));
                                InsertCmd.Parameters.Add(new SqlParameter("@MESAJ", ""));

                                // The connection opens only after the command is fully built and
                                // is disposed by the using block.
                                connection.Open();

                                InsertCmd.ExecuteNonQuery();
                            }
                            connection.Close();
                        }


                        // The second row records the whole episode: its start and end times, peak,
                        // limit, duration and the full '@'-joined GPS trail.
                        using (SqlConnection connection = new SqlConnection(dormelia.SABITLER.ConnectionStrTracing))
                        {
                            // Create the Command and Parameter objects.
                            string InsertStr = @"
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

                            using (SqlCommand InsertCmd = new SqlCommand(InsertStr, connection))
                            {

                                // Add Parameters to the Parameter collection.
                                InsertCmd.Parameters.Add(new SqlParameter("@TANIM", "HIZ_IHLALI"));
                                InsertCmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                InsertCmd.Parameters.Add(new SqlParameter("@PLAKA", msj.PLAKA));
                                // Passes the nullable DateTime values directly; both are non-null
                                // at this point.
                                InsertCmd.Parameters.Add(new SqlParameter("@BASLANGIC_TARIHI", at.BASLANGIC_TARIHI));
                                InsertCmd.Parameters.Add(new SqlParameter("@BITIS_TARIHI", at.BITIS_TARIHI));
                                InsertCmd.Parameters.Add(new SqlParameter("@DEGER", at.EN_COK_HIZ));
                                // LIMITI and SURE come from the tracked entry and match hizP and
                                // sureP, since they are part of its key.
                                InsertCmd.Parameters.Add(new SqlParameter("@LIMITI", at.LIMITI));
                                InsertCmd.Parameters.Add(new SqlParameter("@SURE", at.SURE));
                                InsertCmd.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", msj.LS_FIRMA_ID.Value));
                                InsertCmd.Parameters.Add(new SqlParameter("@GPS", at.GPS));

                                connection.Open();

                                InsertCmd.ExecuteNonQuery();
                            }
                            connection.Close();
                        }
                    }

                }
            }


            return true;
        }
    }
}
