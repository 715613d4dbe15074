/*
 * Writes device data to the tracing SQL Server database. sendDataToDatabase sends a whole
 * DataTable to a named stored procedure as its single table parameter. setIsmeriGecmisGuncelle
 * turns one message into a short ignition, GPS and sensor status line and stores it in the
 * work-order history for that message's IMEI. Both open their own connection per call, log any
 * failure and return false instead of throwing. The history update is throttled by one timestamp
 * in SABITLER that all devices share.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using SocketAsyncServer.dormelia;
using SocketIOClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {

        /// <summary>
        /// Returns true only after the procedure has run. A null or row-less table returns false
        /// without touching the database, and any exception is logged with the procedure name and
        /// also returns false.
        /// </summary>
        private bool sendDataToDatabase(string procedureName, DataTable dt)
        {
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Locking on the table instance makes concurrent calls that pass the same
                    // DataTable run one after another.
                    lock (dt)
                    {
                        using (SqlConnection con = new SqlConnection(SABITLER.ConnectionStrTracing))
                        {
                            using (SqlCommand cmd = new SqlCommand(procedureName, con))
                            {
                                // The timeout is in seconds, so 10000 allows close to 2.8 hours
                                // for large tables.
                                cmd.CommandTimeout = 10000;
                                cmd.CommandType = CommandType.StoredProcedure;
                                // The whole table goes as one table-valued parameter, so its
                                // columns must match the table type that the procedure declares.
                                cmd.Parameters.Add(new SqlParameter("@datatable", dt));
                                con.Open();
                                cmd.ExecuteNonQuery();
                                con.Close();
                            }
                        }
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz("sendDataToDatabase Hata oluştu..." + ex.Message + " " + procedureName);
                return false;
            }
            finally
            {
            }
        }
        private bool _kontrolTest = true;
        public ConcurrentBag<MSJ> _msj1 = new ConcurrentBag<MSJ>();
        public ConcurrentBag<DB_DATA_LOG> _log1 = new ConcurrentBag<DB_DATA_LOG>();
        public ConcurrentBag<MSJ> _msj2 = new ConcurrentBag<MSJ>();
        public ConcurrentBag<DB_DATA_LOG> _log2 = new ConcurrentBag<DB_DATA_LOG>();
        public ConcurrentBag<ORTAM_DENETIMI_SENSOR_DATA> _ort1 = new ConcurrentBag<ORTAM_DENETIMI_SENSOR_DATA>();
        public ConcurrentBag<ORTAM_DENETIMI_SENSOR_DATA> _ort2 = new ConcurrentBag<ORTAM_DENETIMI_SENSOR_DATA>();
        public ConcurrentBag<MSJ_KONTAK_ANALIZI> _kontakAnalizi = new ConcurrentBag<MSJ_KONTAK_ANALIZI>();
        public List<ANALOG_SENSOR_TABLO> _analogSensorTablo = new List<ANALOG_SENSOR_TABLO>();
        public int _dtMainGelenMessage = 1;
        public int _dtort = 1;
        public int _dtLogMessage = 0;
        public MesajYonetimi() { }

        private static object _msjKayitKontrol = new object();
        private static object _ortKayitKontrol = new object();
        private static object _logKontrol = new object();

        /// <summary>
        /// Returns true when it writes, when it skips because of throttling and when it skips
        /// because DURUMLAR is null. It returns false only when the database call throws.
        /// </summary>
        private bool setIsmeriGecmisGuncelle(MSJ msj)
        {
            try
            {
                if (msj.DURUMLAR != null)
                {
                    bool gonder = false;
                    // The timestamp is global, not per IMEI, so after any device writes, every
                    // other device is skipped for a minute. When there has been no earlier write,
                    // the update goes through at once.
                    if (SABITLER.isEmriGecmisGuncelleme.HasValue == false)
                        gonder = true;
                    else
                    {
                        // For example, 59 s after the last write gives 0.98 minutes and the update
                        // is skipped, while 60 s gives 1.0 and it is sent.
                        if ((DateTime.Now - SABITLER.isEmriGecmisGuncelleme.Value).TotalMinutes >= 1)
                            gonder = true;
                    }
                    if (gonder == true)
                    {
                        // GPS counts as present only when both coordinates are above zero. For
                        // example, KONTAK 1, ENLEM 41.0, BOYLAM 29.0 and ROMORK_ISI "4.5" give
                        // "KONTAK=ACIK | GPS=VAR | SENSOR=4.5", and an empty sensor value gives
                        // SENSOR=YOK.
                        string msjTxt = $"KONTAK={(msj.DURUMLAR.KONTAK == 1 ? "ACIK" : "KAPALI")} | GPS={(msj.ENLEM > 0 && msj.BOYLAM > 0 ? "VAR" : "YOK")} | SENSOR={(string.IsNullOrEmpty(msj.ROMORK_ISI) ? "YOK" : $"{msj.ROMORK_ISI:0.00}")}";
                        // Runs only while the IMEI has a work order that is neither cancelled nor
                        // closed; that order's ATS_BILGI = 1 history row is overwritten, otherwise
                        // a new one is inserted for it.
                        string cmdText = @"
if exists(select 1 from CREATECH_DB.dbo.IS_EMRI_KAYIT ik where ik.IPTAL_TARIHI is null and ik.IMEI = @IMEI and ik.KAPAMA_TARIHI is null)
begin

if exists(select 1 from CREATECH_DB.dbo.IS_EMRI_GECMISI ig where ig.IPTAL_TARIHI is null and ig.ATS_BILGI = 1 and 
exists(select 1 from CREATECH_DB.dbo.IS_EMRI_KAYIT ik where ik.ID = ig.IS_EMRI_ID and ik.IPTAL_TARIHI is null and ik.IMEI = @IMEI and ik.KAPAMA_TARIHI is null))
begin

update CREATECH_DB.dbo.IS_EMRI_GECMISI set CREATECH_DB.dbo.IS_EMRI_GECMISI.ACIKLAMA = @MSJ where CREATECH_DB.dbo.IS_EMRI_GECMISI.ATS_BILGI = 1 and 
exists(select 1 from CREATECH_DB.dbo.IS_EMRI_KAYIT ik where ik.ID = CREATECH_DB.dbo.IS_EMRI_GECMISI.IS_EMRI_ID and ik.IPTAL_TARIHI is null and ik.IMEI = @IMEI and ik.KAPAMA_TARIHI is null)

end
else
begin

insert CREATECH_DB.dbo.IS_EMRI_GECMISI
([IS_EMRI_ID],[TEKNISYEN_ID],[KAYIT_TARIHI],[ACIKLAMA],[CIHAZ],[ATS_BILGI],[LS_FIRMA_ID])
select top 1
ik.ID,
ik.CIHAZ_KURULUM_BASLATMA_KULLANICI_ID,
GETDATE(),
@MSJ,
1,
1,
ik.LS_FIRMA_ID
from CREATECH_DB.dbo.IS_EMRI_KAYIT ik
where 
ik.IPTAL_TARIHI is null and ik.IMEI = @IMEI and ik.KAPAMA_TARIHI is null

end

end
";
                        using (SqlConnection con = new SqlConnection(SABITLER.ConnectionStrTracing))
                        {
                            using (SqlCommand cmd = new SqlCommand(cmdText, con))
                            {
                                cmd.Parameters.Add(new SqlParameter("@IMEI", msj.IMEI));
                                cmd.Parameters.Add(new SqlParameter("@MSJ", msjTxt));
                                con.Open();
                                cmd.ExecuteNonQuery();
                            }
                            con.Close();
                        }
                        // This is set only after the command succeeds. A thrown error leaves the
                        // old time in place, so the next message retries the write.
                        SABITLER.isEmriGecmisGuncelleme = DateTime.Now;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz($"setIsmeriGecmisGuncelle HATA: {ex.Message}");
                return false;
            }
        }

    }
}
