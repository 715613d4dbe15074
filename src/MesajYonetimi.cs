/*
 * Starts the message service and splits raw socket text into single messages. basla makes sure the
 * shared log dictionaries exist, builds the analog sensor table, starts four repeating timers,
 * opens the IO socket link and sets up a Windows event log. mesajIsle cuts a received string into
 * frames that end in '!' or 'C'. It parses each frame and hands it, with the sender's IP, to
 * msjCozumle.
 */
using Npgsql;
using SocketAsyncServer.dormelia;
using SocketIOClient;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        System.Timers.Timer timerMain, timerProgramlama, timerSoketKontrol, timerProgramlamaYeni, timerIsEmriYeniCihaz, timerAlarmSonlandirma;
        System.Diagnostics.EventLog eventLog1;
        public IoSoketYonetimi _ioSoket;
        public IoSoketYonetimi _ioSoketSsl;

        public void basla()
        {
            // The shared dictionaries are created only when null, so calling basla again keeps
            // entries already collected.
            if (SocketAsyncServer.dormelia.SABITLER._soketKayitLog == null)
            {
                SocketAsyncServer.dormelia.SABITLER._soketKayitLog = new Dictionary<string, SOKET_KAYIT_LOG>();
            }
            if (SocketAsyncServer.dormelia.SABITLER._soketHizlog == null)
            {
                SocketAsyncServer.dormelia.SABITLER._soketHizlog = new Dictionary<string, string>();
            }
            SetAnalogSensorTabloOlustur();
            // Intervals are in milliseconds: 15 s here, then 5 s, 10 s and 2 s for the timers
            // below.
            timerMain = new System.Timers.Timer(1000 * 15);
            timerMain.Elapsed += new System.Timers.ElapsedEventHandler(timerMain_Elapsed);
            timerMain.Enabled = true;
            timerProgramlama = new System.Timers.Timer(1000 * 5);
            timerProgramlama.Elapsed += new System.Timers.ElapsedEventHandler(timerProgramlama_Elapsed);
            timerProgramlama.Enabled = true;
            timerSoketKontrol = new System.Timers.Timer(1000 * 10);
            timerSoketKontrol.Elapsed += new System.Timers.ElapsedEventHandler(timerSoketKontrol_Elapsed);
            timerSoketKontrol.Enabled = true;
            timerProgramlamaYeni = new System.Timers.Timer(1000 * 2);
            timerProgramlamaYeni.Elapsed += new System.Timers.ElapsedEventHandler(timerProgramlamaYeni_Elapsed);
            timerProgramlamaYeni.Enabled = true;
            _ioSoket = new IoSoketYonetimi(SABITLER.IoSoketAdresi);
            logYonetimi.logYaz("Mesaj yönetimi başladı...");
            try
            {
                string sSource = "IxdetecSocketReader";
                // If the source cannot be checked or created, the catch below writes only to the
                // file log and eventLog1 stays unset.
                if (!EventLog.SourceExists(sSource))
                {
                    EventLog.CreateEventSource(sSource, sSource + "Log");
                }
                eventLog1 = new System.Diagnostics.EventLog();
                eventLog1.Log = sSource + "Log";
                // With OverwriteAsNeeded, the oldest entries are replaced once the log is full.
                eventLog1.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
                logYonetimi.eventLogEkle(eventLog1, "Mesaj yönetimi başladı...", "SISTEM", EventLogEntryType.Information);
            }
            catch
            {
                logYonetimi.logYaz("EventLog başlatılamadı...");
            }
        }
        public MSJ mesajIsle(string hamMsg, System.Net.Sockets.Socket s)
        {
            try
            {
                MSJ msj = new MSJ();
                string ip = SocketAsyncServer.dormelia.SABITLER.onlyGetIPString(s.RemoteEndPoint.ToString());
                // The check needs IndexOf > 0, so a "!@" at position 0 does not count and the text
                // is parsed as one message.
                if (hamMsg.IndexOf("!@") > 0) //packet
                {
                    // Split drops the '!', so it is added back to each piece. Pieces of five
                    // characters or fewer are skipped. Example: "@12345!@67890!" gives "@12345",
                    // "@67890" and "", which are parsed as "@12345!" and "@67890!".
                    string[] dt1 = hamMsg.Split('!');
                    for (int i = 0; i < dt1.Length; i++)
                    {
                        if (dt1[i].Length > 5)
                        {
                            msj = mesajCozumle(dt1[i] + "!");
                            msjCozumle(msj, ip, s);
                        }
                    }
                }
                else if (hamMsg.IndexOf("C@") > 0) //packet
                {
                    // This works like the '!' branch, with 'C' as the frame end that is added
                    // back.
                    string[] dt1 = hamMsg.Split('C');
                    for (int i = 0; i < dt1.Length; i++)
                    {
                        if (dt1[i].Length > 5)
                        {
                            msj = mesajCozumle(dt1[i] + "C");
                            msjCozumle(msj, ip, s);
                        }
                    }
                }
                else
                {
                    msj = mesajCozumle(hamMsg);
                    msjCozumle(msj, ip, s);
                }
                // Only the MSJ of the last parsed frame is returned. If no piece passed the length
                // filter, an empty MSJ is returned.
                return msj;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
