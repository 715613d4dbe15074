/*
 * Runs the service's timed background jobs, with state shared through static fields on SABITLER. A
 * socket watchdog rebuilds the IoSoketYonetimi connection when SABITLER.soketKontrol goes stale,
 * and ends the process after too many failures. A flush step writes buffered incoming messages and
 * sensor readings to stored procedures through two alternating buffers. Other jobs push device
 * programming commands, register newly installed devices from work orders, and scan finished
 * alarms. Each timer is switched off when its job starts and switched back on in that job's
 * finally block, so the next tick waits for the current run to end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Device.Location;
using System.Linq;
using System.Threading;
using System.Timers;
using SocketAsyncServer.dormelia;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        /// <summary>
        /// Socket watchdog tick. SABITLER.soketKontrol is a timestamp that this method sets
        /// whenever it finds it empty; if it is still set more than 30 seconds later, the socket is
        /// rebuilt. Each rebuild and each failure adds to SABITLER._ioSoketHataSayisi, and
        /// SABITLER._ioSoketHataSonZamani records when the current error window began; those two
        /// decide whether the process exits.
        /// </summary>
        private void timerSoketKontrol_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The tick is disabled first because a rebuild blocks for over a second. The
                // finally block re-enables it on every path, including the early return below.
                timerSoketKontrol.Enabled = false;

                // SABITLER.hataSayisi is set back to zero on every tick, so this compares only
                // what was counted since the previous tick. At 50 or more, the tick logs, resets
                // the count and skips the socket check entirely.
                if (SABITLER.hataSayisi >= 50)
                {
                    logYonetimi.logYaz("Hata sayısı 50 oldu");

                    SABITLER.hataSayisi = 0;

                    return;
                }

                // Reset on the normal path too, so the count always covers a single tick interval.
                SABITLER.hataSayisi = 0;
                
                // On the first tick, or the first tick after a rebuild cleared it, this only
                // starts the staleness clock and checks nothing else.
                if (!SABITLER.soketKontrol.HasValue)
                {
                    SABITLER.soketKontrol = DateTime.Now;
                }
                else
                {
                    // _ioSoketHataSonZamani is written only while it is null, so it holds the time
                    // of the first error in the window, not the latest one.
                    if (SABITLER._ioSoketHataSonZamani != null)
                    {
                        // Example: the first error is at second 0 and six errors are counted by
                        // second 161. The tick then sees 161 > 160 and a count above 5, so the
                        // process ends. With five or fewer errors, the window is cleared and
                        // counting starts over.
                        if ((DateTime.Now - SABITLER._ioSoketHataSonZamani.Value).TotalSeconds > 160)
                        {
                            if (SABITLER._ioSoketHataSayisi > 5)
                            {
                                // Ends the whole process with exit code 0, including any job
                                // threads that are still running.
                                Environment.Exit(0);
                            }
                            else
                            {
                                SABITLER._ioSoketHataSayisi = 0;
                                SABITLER._ioSoketHataSonZamani = null;
                            }
                        }
                    }

                    // Age of the staleness clock. For example, a clock set at second 0 and still
                    // unchanged at second 31 gives 31 > 30, which triggers a rebuild.
                    var t = DateTime.Now - SABITLER.soketKontrol.Value;
                    if (t.TotalSeconds > 30)
                    {
                        logYonetimi.logYaz("TimeSpan t = DateTime.Now - SABITLER.soketKontrol.Value t.TotalSeconds > 30: " + SABITLER.soketKontrol.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                        // The old socket is closed and dropped, and the thread waits one second
                        // before a new one is built.
                        _ioSoket.SoketKapat();
                        _ioSoket = null;
                        Thread.Sleep(1000);
                        // The replacement socket is built from the configured address in
                        // SABITLER.IoSoketAdresi.
                        _ioSoket = new IoSoketYonetimi(SABITLER.IoSoketAdresi);
                       
                        // Cleared so that the next tick starts a fresh 30 second clock for the new
                        // socket instead of rebuilding again at once.
                        SABITLER.soketKontrol = null;
                        // A rebuild counts as an error. Repeated rebuilds inside one 160 second
                        // window can therefore reach the exit check above.
                        SABITLER._ioSoketHataSayisi += 1;
                        if (SABITLER._ioSoketHataSonZamani == null)
                        {
                            SABITLER._ioSoketHataSonZamani = DateTime.Now;
                        }
                        logYonetimi.logYaz("Web soket yeniden oluşturuldu - " + SABITLER._ioSoketHataSayisi);
                    }
                }
                
            }
            catch
            {
                // An exception during the tick, for example while closing or creating the socket,
                // counts toward the same error window as a rebuild.
                SABITLER._ioSoketHataSayisi += 1;

                if (SABITLER._ioSoketHataSonZamani == null)
                {
                    SABITLER._ioSoketHataSonZamani = DateTime.Now;
                }
                logYonetimi.logYaz("Soket hata oluştu - " + SABITLER._ioSoketHataSayisi);
            }
            finally
            {
                timerSoketKontrol.Enabled = true;
            }
        }

        /// <summary>
        /// Starts programlamaYeni on a new thread so the timer thread returns at once. The timer
        /// stays off until programlamaYeni's finally block turns it back on.
        /// </summary>
        private void timerProgramlamaYeni_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                timerProgramlamaYeni.Enabled = false;

                ThreadStart runner = new ThreadStart(programlamaYeni);
                Thread m_thread = new Thread(runner);
                m_thread.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern for the device registration job: the timer is re-enabled by isEmriYeniCihaz
        /// when it finishes.
        /// </summary>
        private void timerIsEmriYeniCihaz_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                timerIsEmriYeniCihaz.Enabled = false;

                ThreadStart runner = new ThreadStart(isEmriYeniCihaz);
                Thread m_thread = new Thread(runner);
                m_thread.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern for alarmSonlandirma, which re-enables this timer itself.
        /// </summary>
        private void timerAlarmSonlandirma_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                timerAlarmSonlandirma.Enabled = false;

                ThreadStart runner = new ThreadStart(alarmSonlandirma);
                Thread m_thread = new Thread(runner);
                m_thread.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes buffered data to the database using two pairs of buffers. For messages,
        /// _dtMainGelenMessage chooses which bag to write: with the flag at 1 it becomes 2 and
        /// _msj1 is written, and the next run sets it back to 1 and writes _msj2. Sensor readings
        /// follow the same scheme with _dtort, _ort1 and _ort2. timerMain is re-enabled in the
        /// finally block, even after an error.
        /// </summary>
        private void kayitGelenMesaj()
        {
            try
            {
                
                // The flag is flipped before the bag is read. A flag value other than 1 or 2
                // writes no messages at all.
                if (_dtMainGelenMessage == 1)
                {
                    _dtMainGelenMessage = 2;

                    // Each table builder gets its own ToArray snapshot of the bag. The three
                    // snapshots are taken one after another, not at a single moment.
                    DataTable dt = setDataTableMsj(_msj1.ToArray());
                    DataTable dtalarm = setDataTableAlarm(_msj1.ToArray());
                    DataTable dtPing = setDataTablePing(_msj1.ToArray());

                    // The three procedures run in this order. If one throws, the remaining ones
                    // and the replacement of _msj1 are skipped, and the catch below only logs the
                    // message.
                    sendDataToDatabase("PROC_ARAC_TAKIP_GELEN_INSERT", dt);
                    sendDataToDatabase("PROC_ARAC_TAKIP_GELEN_ALARM_INSERT", dtalarm);
                    sendDataToDatabase("PROC_MESAJ_TARIH_GUNCELLE", dtPing);

                    dt = null;
                    dtalarm = null;
                    dtPing = null;

                    // The bag is replaced with a new empty one rather than cleared, so the next
                    // write from this side starts from nothing.
                    _msj1 = new ConcurrentBag<MSJ>();
                }
                else if (_dtMainGelenMessage == 2)
                {
                    _dtMainGelenMessage = 1;

                    DataTable dt = setDataTableMsj(_msj2.ToArray());
                    DataTable dtalarm = setDataTableAlarm(_msj2.ToArray());
                    DataTable dtPing = setDataTablePing(_msj2.ToArray());

                    sendDataToDatabase("PROC_ARAC_TAKIP_GELEN_INSERT", dt);
                    sendDataToDatabase("PROC_ARAC_TAKIP_GELEN_ALARM_INSERT", dtalarm);
                    sendDataToDatabase("PROC_MESAJ_TARIH_GUNCELLE", dtPing);

                    dt = null;
                    dtalarm = null;
                    dtPing = null;

                     _msj2 = new ConcurrentBag<MSJ>();
                }

                // The sensor flag uses a plain else, so any value other than 1 writes _ort2 and
                // sets the flag back to 1.
                if (_dtort == 1)
                {
                    _dtort = 2;

                    // When the bag is empty, no procedure is called, but the bag is still
                    // replaced.
                    if (_ort1.Count > 0)
                    {
                        DataTable dt = setDataTableOrt(_ort1.ToArray());

                        sendDataToDatabase("PROC_ORTAM_DENETIMI_DATA_INSERT", dt);

                        dt = null;
                    }

                    _ort1 = new ConcurrentBag<ORTAM_DENETIMI_SENSOR_DATA>();
                }
                else
                {
                    _dtort = 1;

                    if (_ort2.Count > 0)
                    {
                        DataTable dt = setDataTableOrt(_ort2.ToArray());

                        sendDataToDatabase("PROC_ORTAM_DENETIMI_DATA_INSERT", dt);

                        dt = null;
                    }

                    _ort2 = new ConcurrentBag<ORTAM_DENETIMI_SENSOR_DATA>();
                }

            }
            catch (Exception ex)
            {
                logYonetimi.logYaz("kayitGelenMesaj Hata oluştu..." + ex.Message);
            }
            finally
            {
                timerMain.Enabled = true;
            }
        }
        /// <summary>
        /// Sends a single command typed at the console, taken from SABITLER.consolProgram. It then
        /// clears the command, logs it, and posts a serialized ATS_PROGRAMLAMA_DB with TUR "PRG"
        /// over the web socket under the event name "uzakprogram". timerProgramlama is re-enabled
        /// in the finally block.
        /// </summary>
        private void programlama()
        {
            try
            {
                // A null or empty command means there is nothing to send this tick.
                if (!string.IsNullOrEmpty(SABITLER.consolProgram))
                {
                    // The console command must have the form "imei|program". Without a '|',
                    // reading pr[1] throws, and the error is logged and the command cleared.
                    string[] pr = SABITLER.consolProgram.Split('|');
                    string imei = pr[0];
                    string program = pr[1];

                    // The result of SendSocket is not checked. The command is cleared, logged and
                    // reported whether or not the send worked.
                    SABITLER.SendSocket(imei, program, 100);

                    SABITLER.consolProgram = string.Empty;
                    logYonetimi.logYaz(string.Format("{0} - {1} Program gönderildi.", imei, program));
                    ATS_PROGRAMLAMA_DB atsP = new ATS_PROGRAMLAMA_DB();
                    atsP.TUR = "PRG";
                    atsP.PROGRAM_SONUC = "Program Gönderildi: " + SABITLER.atsProgramlamaImei;
                    var jsonStringPrg = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(atsP);
                    sendIoSoket(jsonStringPrg, "uzakprogram");
                }
            }
            catch (Exception ex)
            {
                // The command is cleared on error too, so a malformed entry is dropped instead of
                // failing again on every tick.
                SABITLER.consolProgram = string.Empty;
                logYonetimi.logYaz(string.Format("Programlama hata oluştu. {0}", ex.Message));
            }
            finally
            {
                timerProgramlama.Enabled = true;
            }
        }
        /// <summary>
        /// Moves each open ATS_PROGRAM_SONUC row through two stages. In the first stage the program
        /// code is sent until GONDERIM_TARIHI is set. In the second, answer attempts are counted,
        /// and a row is resent, restarted or closed depending on its counters.
        /// SABITLER._programtakip keeps the row each device is currently working on. The timer is
        /// re-enabled in the finally block.
        /// </summary>
        private void programlamaYeni()
        {
            try
            {
                // The query returns rows that are not cancelled and have no result yet, whose
                // request is not cancelled and is under 10 days old. They are ordered by request
                // ID, so a device's older request comes first.
                List<PROGRAMLAMA> lstPrograms = new List<PROGRAMLAMA>();
                using (SqlConnection con = new SqlConnection(SABITLER.ConnectionStrTracing))
                {
                    using (SqlCommand cmd = new SqlCommand(
                   @"
select
aps.ID,
aps.IMEI,
aps.PLAKA,
aps.GONDERIM_DENEME_TARIHI,
aps.GONDERIM_SAYISI,
aps.GONDERIM_TARIHI,
aps.CEVAP_DENEME_TARIHI,
aps.CEVAP_DENEME_SAYISI,
aps.CEVAP_TARIHI,
aps.PROGRAM PROGRAM_KODU,
aps.DOGRULAMA_KODU,
aps.PROGRAM_KONTROL DOGRULAMA_CEVAP,
aps.GONDERIM_TEKRAR_DENEME,
aps.IS_EMRI_ID
from MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC aps 
where 
aps.IPTAL_TARIHI is null 
and aps.SONUC_TARIHI is null
and exists(select 1 from MIROLOR_DEVICE.dbo.ATS_PROGRAM_TALEP t where t.ID = aps.ATS_PROGRAM_TALEP_ID and t.IPTAL_TARIHI is null and DATEADD(DAY, 10, t.TARIH) > getdate())
order by aps.ATS_PROGRAM_TALEP_ID
                    ", con))
                    {
                        con.Open();

                        // NULL columns become 0, "" or null. For example, a row never sent has
                        // GONDERIM_TARIHI null and GONDERIM_SAYISI 0, which selects the first
                        // stage below.
                        SqlDataReader dr = cmd.ExecuteReader();

                        while (dr.Read())
                        {
                            PROGRAMLAMA pr = new PROGRAMLAMA();
                            pr.ID = dr["ID"] == DBNull.Value ? 0 : (int)dr["ID"];
                            pr.IMEI = dr["IMEI"] == DBNull.Value ? "" : (string)dr["IMEI"];
                            pr.GONDERIM_DENEME_TARIHI = dr["GONDERIM_DENEME_TARIHI"] == DBNull.Value ? null : (DateTime?)dr["GONDERIM_DENEME_TARIHI"];
                            pr.GONDERIM_SAYISI = dr["GONDERIM_SAYISI"] == DBNull.Value ? 0 : (int)dr["GONDERIM_SAYISI"];
                            pr.GONDERIM_TARIHI = dr["GONDERIM_TARIHI"] == DBNull.Value ? null : (DateTime?)dr["GONDERIM_TARIHI"];
                            pr.CEVAP_DENEME_SAYISI = dr["CEVAP_DENEME_SAYISI"] == DBNull.Value ? 0 : (int)dr["CEVAP_DENEME_SAYISI"];
                            pr.CEVAP_DENEME_TARIHI = dr["CEVAP_DENEME_TARIHI"] == DBNull.Value ? null : (DateTime?)dr["CEVAP_DENEME_TARIHI"];
                            pr.PROGRAM_KODU = dr["PROGRAM_KODU"] == DBNull.Value ? "" : (string)dr["PROGRAM_KODU"];
                            pr.DOGRULAMA_KODU = dr["DOGRULAMA_KODU"] == DBNull.Value ? "" : (string)dr["DOGRULAMA_KODU"];
                            pr.DOGRULAMA_CEVAP = dr["DOGRULAMA_CEVAP"] == DBNull.Value ? "" : (string)dr["DOGRULAMA_CEVAP"];
                            pr.GONDERIM_TEKRAR_DENEME = dr["GONDERIM_TEKRAR_DENEME"] == DBNull.Value ? 0 : (int)dr["GONDERIM_TEKRAR_DENEME"];
                            pr.PLAKA = dr["PLAKA"] == DBNull.Value ? "" : (string)dr["PLAKA"];
                            pr.IS_EMRI_ID = dr["IS_EMRI_ID"] == DBNull.Value ? 0 : (int)dr["IS_EMRI_ID"];
                            lstPrograms.Add(pr);
                        }
                    }
                    con.Close();
                }
                if (lstPrograms.Count > 0)
                {
                    for (int i = 0; i < lstPrograms.Count; i++)
                    {
                        // Only devices with at least one connected socket are handled; rows for
                        // other devices are left untouched this run. The last matching socket's
                        // OLUSTURULMA_TARIHI is what gets stored in SOKET_TARIHI.
                        var socks = SABITLER._sockets.FindAll(x => x.IMEI == lstPrograms[i].IMEI && x.SOCKET.Connected);
                        // Every Add to _programtakip in this method comes right after a RemoveAll
                        // for the same IMEI, so this method keeps at most one entry per device. A
                        // row goes ahead only when its device has no entry or the entry has the
                        // same ID, so a second row for that device waits until the first entry is
                        // removed.
                        var vrProg = SABITLER._programtakip.Find(x => x.IMEI == lstPrograms[i].IMEI);
                        if (socks != null && socks.Count > 0)
                        {
                            //Daha önce gönderilmemiş
                            if (lstPrograms[i].GONDERIM_TARIHI == null)
                            {
                                if (vrProg == null || vrProg.ID == lstPrograms[i].ID)
                                {
                                    //Program gönderme
                                    var snd = SABITLER.SendSocket(lstPrograms[i].IMEI, lstPrograms[i].PROGRAM_KODU, 100);
                                    // A successful send sets GONDERIM_TARIHI, so from the next run
                                    // the row is handled in the answer stage.
                                    if (snd)
                                    {
                                        using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                        {
                                            conUpdate.Open();
                                            using (SqlCommand cmdUpdate = new SqlCommand(
@"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET GONDERIM_TARIHI = GETDATE(), GONDERIM_DENEME_TARIHI = GETDATE(), GONDERIM_SAYISI = isnull(GONDERIM_SAYISI,0) + 1 WHERE ID = @ID", conUpdate))
                                            {
                                                cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                cmdUpdate.ExecuteNonQuery();
                                            }
                                            conUpdate.Close();
                                        }

                                        SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                        lstPrograms[i].SOKET_TARIHI = socks[socks.Count - 1].OLUSTURULMA_TARIHI;
                                        SABITLER._programtakip.Add(lstPrograms[i]);
                                    }
                                    else
                                    {
                                        //Gönderim 20 yi aştı ise sonlandır
                                        if (lstPrograms[i].GONDERIM_SAYISI >= 20)
                                        {
                                            // Setting SONUC_TARIHI closes the row, because the
                                            // query above leaves it out from then on. Its tracking
                                            // entry is removed so the device's next row can start.
                                            // The 20 is compared against the count read at the
                                            // start of this run.
                                            using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                            {
                                                conUpdate.Open();
                                                using (SqlCommand cmdUpdate = new SqlCommand(
    @"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET GONDERIM_DENEME_TARIHI = GETDATE(), GONDERIM_SAYISI = isnull(GONDERIM_SAYISI,0) + 1, SONUC_TARIHI = GETDATE() WHERE ID = @ID", conUpdate))
                                                {
                                                    cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                    cmdUpdate.ExecuteNonQuery();
                                                }
                                                conUpdate.Close();
                                            }
                                            SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                        }
                                        else
                                        {
                                            //Gönderim 20 yi aşmadıysa tekrar dene deneme tarihi ve sayısını arttır
                                            SABITLER.SendSocket(lstPrograms[i].IMEI, lstPrograms[i].PROGRAM_KODU, 100);
                                            // The retry's send result is not checked.
                                            // GONDERIM_TARIHI stays null, so the row remains in
                                            // the first stage while GONDERIM_SAYISI rises by one
                                            // each run.
                                            using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                            {
                                                conUpdate.Open();
                                                using (SqlCommand cmdUpdate = new SqlCommand(
 @"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET GONDERIM_DENEME_TARIHI = GETDATE(), GONDERIM_SAYISI = isnull(GONDERIM_SAYISI,0) + 1 WHERE ID = @ID", conUpdate))
                                                {
                                                    cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                    cmdUpdate.ExecuteNonQuery();
                                                }
                                                conUpdate.Close();
                                            }
                                            SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                            lstPrograms[i].SOKET_TARIHI = socks[socks.Count - 1].OLUSTURULMA_TARIHI;
                                            SABITLER._programtakip.Add(lstPrograms[i]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // CEVAP_DENEME_SAYISI, as read at the start of this run, picks the
                                // action. At 20 or more the row is restarted or closed; at 3, 6, 9
                                // or 12 the program code is sent again; any other count sends the
                                // verification code. For example, counts 0 to 2 send verification,
                                // 3 resends the program, and 4 and 5 send verification again.
                                if (vrProg == null || vrProg.ID == lstPrograms[i].ID)
                                {
                                    //Daha önce gönderilmiş belki soket bitmiş, aynı komut gönderimi tekrar burdan denenecek sonra başka cmd e geçecek.
                                    if (lstPrograms[i].CEVAP_DENEME_SAYISI >= 20 && lstPrograms[i].GONDERIM_TEKRAR_DENEME <= 10)
                                    {
                                        //Güncelleme sayısı 20 geçtiyse son 10 denemede programı tekrar burdan başlatacak.
                                        //Baştan program, cevap, reset cevap tekrar bunu 10 kez yapacak.
                                        using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                        {
                                            // Nulling the send and answer columns returns the row
                                            // to the first stage on the next run. Restarts are
                                            // allowed while GONDERIM_TEKRAR_DENEME is 0 through
                                            // 10, so a row can restart 11 times before the branch
                                            // below closes it. Removing the tracking entry lets
                                            // another row for the same device go first.
                                            conUpdate.Open();
                                            using (SqlCommand cmdUpdate = new SqlCommand(
    @"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET GONDERIM_TARIHI = null, GONDERIM_DENEME_TARIHI = null, GONDERIM_SAYISI = null, CEVAP_DENEME_TARIHI = null, CEVAP_DENEME_SAYISI = null, SONUC_TARIHI = null, GONDERIM_TEKRAR_DENEME = isnull(GONDERIM_TEKRAR_DENEME,0) + 1 WHERE ID = @ID", conUpdate))
                                            {
                                                cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                cmdUpdate.ExecuteNonQuery();
                                            }
                                            conUpdate.Close();
                                        }
                                        SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                    }
                                    else if (lstPrograms[i].CEVAP_DENEME_SAYISI >= 20 && lstPrograms[i].GONDERIM_TEKRAR_DENEME > 10)
                                    {
                                        //Güncelleme sayısı 20 geçtiyse sonlandır
                                        using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                        {
                                            // Closing the row also raises the answer count and
                                            // stamps SONUC_TARIHI, so the query above no longer
                                            // returns it.
                                            conUpdate.Open();
                                            using (SqlCommand cmdUpdate = new SqlCommand(
    @"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET CEVAP_DENEME_TARIHI = GETDATE(), CEVAP_DENEME_SAYISI = isnull(CEVAP_DENEME_SAYISI,0) + 1, SONUC_TARIHI = GETDATE() WHERE ID = @ID", conUpdate))
                                            {
                                                cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                cmdUpdate.ExecuteNonQuery();
                                            }
                                            conUpdate.Close();
                                        }
                                        SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                    }
                                    else if (lstPrograms[i].CEVAP_DENEME_SAYISI == 3 || lstPrograms[i].CEVAP_DENEME_SAYISI == 6 || lstPrograms[i].CEVAP_DENEME_SAYISI == 9 || lstPrograms[i].CEVAP_DENEME_SAYISI == 12)
                                    {
                                        //Belirli deneme sayılarında program komutu tekrar gönderilir.
                                        var snd = SABITLER.SendSocket(lstPrograms[i].IMEI, lstPrograms[i].PROGRAM_KODU, 100);
                                        // The counter is raised and tracking refreshed only on
                                        // success. A failed send keeps the count at 3, 6, 9 or 12,
                                        // so the next run sends the program again.
                                        if (snd)
                                        {
                                            using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                            {
                                                conUpdate.Open();
                                                using (SqlCommand cmdUpdate = new SqlCommand(
 @"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET CEVAP_DENEME_TARIHI = GETDATE(), CEVAP_DENEME_SAYISI = isnull(CEVAP_DENEME_SAYISI,0) + 1 WHERE ID = @ID", conUpdate))
                                                {
                                                    cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                    cmdUpdate.ExecuteNonQuery();
                                                }
                                                conUpdate.Close();
                                            }
                                            SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                            lstPrograms[i].SOKET_TARIHI = socks[socks.Count - 1].OLUSTURULMA_TARIHI;
                                            SABITLER._programtakip.Add(lstPrograms[i]);
                                        }
                                    }
                                    else
                                    {
                                        //Diğer denemelerde doğrulama komutu gönderilir
                                        var snd = SABITLER.SendSocket(lstPrograms[i].IMEI, lstPrograms[i].DOGRULAMA_KODU, 100);
                                        // When this send fails, the counter is not raised and the
                                        // next run sends verification again. Unlike the program
                                        // branch, the tracking entry below is refreshed whether or
                                        // not the send succeeded.
                                        if (snd)
                                        {
                                            using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrMirolorDevice))
                                            {
                                                conUpdate.Open();
                                                using (SqlCommand cmdUpdate = new SqlCommand(
 @"UPDATE MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC SET CEVAP_DENEME_TARIHI = GETDATE(), CEVAP_DENEME_SAYISI = isnull(CEVAP_DENEME_SAYISI,0) + 1 WHERE ID = @ID", conUpdate))
                                                {
                                                    cmdUpdate.Parameters.Add(new SqlParameter("@ID", lstPrograms[i].ID));
                                                    cmdUpdate.ExecuteNonQuery();
                                                }
                                                conUpdate.Close();
                                            }
                                        }
                                        SABITLER._programtakip.RemoveAll(x => x.IMEI == lstPrograms[i].IMEI);
                                        lstPrograms[i].SOKET_TARIHI = socks[socks.Count - 1].OLUSTURULMA_TARIHI;
                                        SABITLER._programtakip.Add(lstPrograms[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error, including one from a database update, is logged and ends this run;
                // the rest of the rows wait for the next run.
                logYonetimi.logYaz(string.Format("Programlama Yeni hata oluştu. {0}", ex.Message));
            }
            finally
            {
                timerProgramlamaYeni.Enabled = true;
            }
        }
        /// <summary>
        /// Finds open work orders where installation has started and an IMEI is set, but that IMEI
        /// has no active row in ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL. Each such device is registered,
        /// SABITLER.getYeniCihaz is called for it, and the plate is logged. timerIsEmriYeniCihaz is
        /// re-enabled in the finally block.
        /// </summary>
        private void isEmriYeniCihaz()
        {
            try
            {
                List<IS_EMRI_CIHAZLAR> lst_iscihaz = new List<IS_EMRI_CIHAZLAR>();
                using (SqlConnection con = new SqlConnection(SABITLER.ConnectionStrTracing))
                {
                    // The COLLATE clause makes the IMEI comparison between the two databases use a
                    // single collation.
                    using (SqlCommand cmd = new SqlCommand(@"
select
iek.ID,
iek.PLAKA,
iek.IMEI,
iek.PROJE_ID,
iek.LS_FIRMA_ID,
iek.CIHAZ_KURULUM_BASLATMA_KULLANICI_ID
from MIROLOR_DB.dbo.IS_EMRI_KAYIT iek
where 
iek.IPTAL_TARIHI is null
and iek.CIHAZ_KURULUM_BASLATMA_TARIHI is not null
and iek.IMEI is not null
and iek.KAPAMA_TARIHI is null
and not exists(select 1 from TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL g where g.IMEI = iek.IMEI COLLATE SQL_Latin1_General_CP1_CI_AS and g.IPTAL_TARIHI is null)
                        ", con))
                    {
                        con.Open();

                        SqlDataReader dr = cmd.ExecuteReader();

                        while (dr.Read())
                        {
                            IS_EMRI_CIHAZLAR pr = new IS_EMRI_CIHAZLAR();
                            pr.ID = dr["ID"] == DBNull.Value ? 0 : (int)dr["ID"];
                            pr.IMEI = dr["IMEI"] == DBNull.Value ? "" : (string)dr["IMEI"];
                            pr.PLAKA = dr["PLAKA"] == DBNull.Value ? "" : (string)dr["PLAKA"];
                            pr.PROJE_ID = dr["PROJE_ID"] == DBNull.Value ? 0 : (int)dr["PROJE_ID"];
                            pr.LS_FIRMA_ID = dr["LS_FIRMA_ID"] == DBNull.Value ? 0 : (int)dr["LS_FIRMA_ID"];
                            pr.TEKNISYEN_ID = dr["CIHAZ_KURULUM_BASLATMA_KULLANICI_ID"] == DBNull.Value ? 0 : (int)dr["CIHAZ_KURULUM_BASLATMA_KULLANICI_ID"];
                            lst_iscihaz.Add(pr);
                        }
                        dr.Close();
                        dr.Dispose();
                    }
                    con.Close();
                }
                for (int i = 0; i < lst_iscihaz.Count; i++)
                {
                    // The new tracking row gets ARACLAR_ID as the table's current maximum plus
                    // one; for example, a maximum of 120 gives 121. That row stores PROJE_ID in
                    // its LS_FIRMA_ID column, while the history row gets the work order's
                    // LS_FIRMA_ID.
                    using (SqlConnection conUpdate = new SqlConnection(SABITLER.ConnectionStrTracing))
                    {
                        // The device row, the work order history row and, for project 5009, the
                        // two project rows are written together or not at all. An error is rolled
                        // back inside SQL and thrown on to the catch below.
                        using (SqlCommand cmdUpdate = new SqlCommand(
@"
BEGIN TRANSACTION
BEGIN TRY

insert into TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL (IMEI,PLAKA,LS_FIRMA_ID,ARACLAR_ID, YILLIK_YENILEME,KAYIT_ZAMAN, TOTAL_SECURITY_BOX) 
values(@IMEI,@PLAKA,@PROJE_ID, (select max(g.ARACLAR_ID) + 1 from TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL g), 0, 30, 0)

insert into MIROLOR_DB.dbo.IS_EMRI_GECMISI([IS_EMRI_ID],[TEKNISYEN_ID],[ACIKLAMA],[CIHAZ],[LS_FIRMA_ID],[KAYIT_TARIHI])
values(@IS_EMRI_ID,@TEKNISYEN_ID,'ATS Tanımlandı',1,@LS_FIRMA_ID,GETDATE())

if @PROJE_ID = 5009
begin
insert into TRACING_DB.[dbo].[ARAC_PROJELER]([IMEI],[PROJE],[LS_FIRMA_ID])
values(@IMEI,'FENREVAN_SENSOR_MODUL_KUCUK',@PROJE_ID)

insert into TRACING_DB.[dbo].[ARAC_PROJELER]([IMEI],[PROJE],[LS_FIRMA_ID])
values(@IMEI,'TOTALSECURTY_BOX_ATS_LAUNCHER',@PROJE_ID)
end

COMMIT
END TRY
BEGIN CATCH
ROLLBACK;
THROW
END CATCH
", conUpdate))
                        {
                            cmdUpdate.Parameters.Add(new SqlParameter("@IS_EMRI_ID", lst_iscihaz[i].ID));
                            cmdUpdate.Parameters.Add(new SqlParameter("@IMEI", lst_iscihaz[i].IMEI));
                            cmdUpdate.Parameters.Add(new SqlParameter("@PLAKA", lst_iscihaz[i].PLAKA));
                            cmdUpdate.Parameters.Add(new SqlParameter("@LS_FIRMA_ID", lst_iscihaz[i].LS_FIRMA_ID));
                            cmdUpdate.Parameters.Add(new SqlParameter("@PROJE_ID", lst_iscihaz[i].PROJE_ID));
                            cmdUpdate.Parameters.Add(new SqlParameter("@TEKNISYEN_ID", lst_iscihaz[i].TEKNISYEN_ID));
                            // The connection is opened only after every parameter is added. Each
                            // device gets its own connection and transaction.
                            conUpdate.Open();
                            cmdUpdate.ExecuteNonQuery();
                        }
                        conUpdate.Close();
                    }

                    // This runs only after the SQL transaction committed. An exception here or in
                    // the loop ends the remaining units for this run, and the next run selects them
                    // again.
                    SABITLER.getYeniCihaz(lst_iscihaz[i].IMEI);
                        logYonetimi.logYaz(string.Format("{0} Plaka tanımlandı", lst_iscihaz[i].PLAKA));
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz(string.Format("isEmriYeniCihaz hata oluştu. {0}", ex.Message));
            }
            finally
            {
                timerIsEmriYeniCihaz.Enabled = true;
            }
        }
        /// <summary>
        /// Collects the entries in SABITLER._alarmTakip that have BITIS_TARIHI set. Any error is
        /// logged, and the timer is re-enabled in the finally block.
        /// </summary>
        private void alarmSonlandirma()
        {
            try
            {
                var bitenAlarmlar = SABITLER._alarmTakip.FindAll(x => x.BITIS_TARIHI != null);
                if (bitenAlarmlar != null && bitenAlarmlar.Count > 0)
                {
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz(string.Format("alarmSonlandirma hata oluştu. {0}", ex.Message));
            }
            finally
            {
                timerAlarmSonlandirma.Enabled = true;
            }
        }
    }
}
