/*
 * Connects a Socket.IO client to the given server with automatic reconnection, reacts to three
 * incoming events and answers on the "uzakprogram" event with JSON-serialized ATS_PROGRAMLAMA_DB
 * status objects. Messages on "uzakprogram" are routed by a two-character prefix to one of four
 * actions: store an IMEI, store a console program, register a device through one SQL transaction,
 * or end the process. State shared with the rest of the program lives in static SABITLER members,
 * which these handlers both write and call. logYonetimi supplies timestamped console logging and
 * Windows event log writing.
 */
using SocketAsyncServer.dormelia;
using System;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using System.Web.Script.Serialization;

namespace SocketAsyncServer
{
    public class IoSoketYonetimi
    {
        private SocketIOClient.SocketIO ioSocket;

        /// <summary>
        /// The connection starts inside the constructor, so a new instance is already connecting,
        /// or retrying, when it is returned.
        /// </summary>
        public IoSoketYonetimi(string server)
        {
            baslaAsync(server);
        }

        /// <summary>
        /// Does nothing while ioSocket is null, for example after SoketKapat; the emit is not
        /// awaited, so its errors are not seen by the caller.
        /// </summary>
        public void gonderAsync(string baslik, string msj)
        {
            if (ioSocket != null)
            {
                ioSocket.EmitAsync(baslik, msj);
            }
        }

        private void baslaAsync(string server)
        {
            var serverUri = new Uri(server);

            // ioSocket is set before connecting so the handlers below and gonderAsync already have
            // a client; reconnect delays start at 1000 and are capped at 5000.
            var socket = ioSocket = new SocketIOClient.SocketIO(serverUri, new SocketIOClient.SocketIOOptions
            {
                ConnectionTimeout = TimeSpan.FromSeconds(30),
                Reconnection = true, 
                ReconnectionDelay = 1000,
                ReconnectionDelayMax = 5000
            });

            socket.On("uzakprogram", response =>
            {
                // The payload is read as the event's first argument, as a string.
                var msj = response.GetValue<string>(0);
                logYonetimi.logYaz("GELEN VERI: " + msj);

                //DINLEME BASLAT
                if (msj.Substring(0, 2) == "@@")
                {
                    // The rest of the message is stored as is, so "@@123456789012345" stores
                    // "123456789012345".
                    SABITLER.atsProgramlamaImei = msj.Substring(2);

                    var obj = new ATS_PROGRAMLAMA_DB
                    {
                        TUR = "PRG",
                        PROGRAM_SONUC = "Dinleme Başladı: " + SABITLER.atsProgramlamaImei,
                    };
                    
                    string jsonString = new JavaScriptSerializer().Serialize(obj);

                    // Replies go out on the same event name they arrived on.
                    ioSocket.EmitAsync("uzakprogram", jsonString);
                    logYonetimi.logYaz("GONDERILEN VERI: Dinleme Başladı: " + SABITLER.atsProgramlamaImei);
                }
                //ATS İÇİN CONSOL PROGRAM AL
                else if (msj.Substring(0, 2) == "##")
                {
                    // The reply names the IMEI stored by an earlier "@@" message, not the program
                    // just received.
                    SABITLER.consolProgram = msj.Substring(2);

                    var obj = new ATS_PROGRAMLAMA_DB
                    {
                        TUR = "PRG",
                        PROGRAM_SONUC = "Program Alındı: " + SABITLER.atsProgramlamaImei
                    };

                    string jsonString = new JavaScriptSerializer().Serialize(obj);

                    ioSocket.EmitAsync("uzakprogram", jsonString);
                    logYonetimi.logYaz("GONDERILEN VERI: Program Alındı: " + SABITLER.atsProgramlamaImei);
                }
                //ATS TANI
                else if (msj.Substring(0, 2) == "**")
                {
                    // Fields are IMEI;PLAKA;LS_FIRMA_ID;TOTAL_SECURITY_BOX, so "**123;34AB;7;1"
                    // gives four fields; with fewer than four nothing runs and no reply is sent.
                    var arr = msj.Substring(2).Split(';');
                    if (arr.Length > 3)
                    {
                        using (var con = new System.Data.SqlClient.SqlConnection(SABITLER.ConnectionStrTracing))
                        {
                            // One transaction: if the plate already has a row, its old IMEI is
                            // replaced by the new one in the notification group table; rows
                            // pairing the IMEI with another plate or the plate with another IMEI
                            // are deleted; a missing pair is inserted with ARACLAR_ID one above
                            // the current maximum; a fixed project row is added once per IMEI; and
                            // when TOTAL_SECURITY_BOX is 1 or 2 and the plate has no active
                            // device, a device row is added. Any error rolls everything back and
                            // is rethrown.
                            using (var cmd = new System.Data.SqlClient.SqlCommand(@"
BEGIN TRANSACTION
BEGIN TRY

declare @MSJ_ID int = 0
set @MSJ_ID = isnull((select top 1 g.ID from TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL g where g.PLAKA = @PLAKA),0)
if @MSJ_ID > 0
begin
declare @ONCEKI_IMEI nvarchar(15)
set @ONCEKI_IMEI = (select top 1 g.IMEI from TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL g where g.ID = @MSJ_ID)
update IXDETEC.dbo.LS_BILDIRIM_GRUPLARI_ARACLAR set CIHAZ_ID = @IMEI where CIHAZ_ID = @ONCEKI_IMEI
end

delete TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL where PLAKA != @PLAKA and IMEI = @IMEI
delete TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL where PLAKA = @PLAKA and IMEI != @IMEI

if not exists(select 1 from TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL g where g.PLAKA = @PLAKA and g.IMEI = @IMEI)
insert into TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL (IMEI,PLAKA,LS_FIRMA_ID,ARACLAR_ID, YILLIK_YENILEME,KAYIT_ZAMAN, TOTAL_SECURITY_BOX) 
values(@IMEI,@PLAKA,@LS_FIRMA_ID, (select max(g.ARACLAR_ID) + 1 from TRACING_DB.dbo.ARAC_TAKIP_GELEN_MESAJLAR_GUNCEL g), 0, 30, @TOTAL_SECURITY_BOX)

if not exists(select 1 from TRACING_DB.dbo.[ARAC_PROJELER] ap where ap.IMEI = @IMEI and ap.PROJE = 'LORBEVO_BUZZER')
begin
INSERT INTO TRACING_DB.dbo.[ARAC_PROJELER]
([IMEI]
,[PROJE]
,[SIRA]
,[LS_FIRMA_ID]
,[IPTAL_TARIHI])
VALUES
(@IMEI
,'LORBEVO_BUZZER'
,0
,95
,null)
end

if (@TOTAL_SECURITY_BOX = 1 or @TOTAL_SECURITY_BOX = 2) and not exists(select 1 from MIROLOR_DEVICE.dbo.CIHAZLAR c where c.PLAKA = @PLAKA and c.IPTAL_TARIHI is null)
begin
INSERT INTO MIROLOR_DEVICE.dbo.[CIHAZLAR]([OLUSTURMA_TARIHI],[CIHAZ_ID],[CIHAZ_ADI],[PLAKA],[LS_FIRMA_ID],[CIHAZ_DEGISIMI])
VALUES(getdate(),null,null,@PLAKA,@LS_FIRMA_ID,1)
end


COMMIT
END TRY
BEGIN CATCH
ROLLBACK;
THROW
END CATCH
", con))
                            {
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@IMEI", arr[0]));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@PLAKA", arr[1]));
                                // Convert.ToInt32 throws on non-numeric text before the connection
                                // opens, so no database change is made in that case.
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@LS_FIRMA_ID", Convert.ToInt32(arr[2])));
                                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@TOTAL_SECURITY_BOX", Convert.ToInt32(arr[3])));
                                con.Open();
                                cmd.ExecuteNonQuery();
                            }
                            con.Close();
                        }

                        var obj = new ATS_PROGRAMLAMA_DB
                        {
                            TUR = "PRG",
                            PROGRAM_SONUC = "ATS TANITILDI...",
                        };

                        string jsonString = new JavaScriptSerializer().Serialize(obj);

                        ioSocket.EmitAsync("uzakprogram", jsonString);
                        logYonetimi.logYaz("GONDERILEN VERI: ATS TANITILDI...");
                        // Blocks the handler for one second between sending the reply and calling
                        // SABITLER.getYeniCihaz with the new IMEI.
                        Thread.Sleep(1000);

                        SABITLER.getYeniCihaz(arr[0]);
                    }
                }
                //IO SOKETI YENIDEN BASLAT
                else if (msj.Substring(0, 2) == "$$")
                {
                    var obj = new ATS_PROGRAMLAMA_DB
                    {
                        TUR = "PRG",
                        PROGRAM_SONUC = "SOKET 5sn içinde resetlenecek...",
                    };

                    string jsonString = new JavaScriptSerializer().Serialize(obj);

                    ioSocket.EmitAsync("uzakprogram", jsonString);
                    logYonetimi.logYaz("GONDERILEN VERI: SOKET 5sn içinde resetlenecek...");
                    // The wait matches the five-second notice in the reply; Environment.Exit then
                    // ends the whole process with code 0, not just the socket.
                    Thread.Sleep(5000);
                    Environment.Exit(0);
                }
            });

            socket.On("kontrol", response =>
            {
                var msj = response.GetValue<string>(0);
                
                // Each "kontrol" event only records the local time of its arrival in
                // SABITLER.soketKontrol.
                SABITLER.soketKontrol = DateTime.Now;
            });

            socket.On("BUZZER_WIN", response =>
            {
                var msj = response.GetValue<string>(0);
                // Payload is "imei;status"; status "0" and "1" each send their own fixed command
                // through SABITLER.SendSocket with 100 as the last argument, while other statuses
                // or an IMEI missing from SABITLER._sockets do nothing.
                var arr = msj.Split(';');
                var _imei = arr[0];
                var buzzer_status = arr[1];
                var _deviceInfo = SABITLER._sockets.Find(x => x.IMEI == _imei);
                if (_deviceInfo != null)
                {
                    if(buzzer_status == "0")
                    {
                        SABITLER.SendSocket(_imei, "#ID;1234;11;1234!", 100);
                    }
                    else if (buzzer_status == "1")
                    {
                        SABITLER.SendSocket(_imei, "#ID;1234;10;1234!", 100);
                    }
                }
            });

            // Handlers are attached before ConnectAsync so the first connection raises them; all
            // except Socket_OnConnected are empty.
            socket.OnConnected += Socket_OnConnected;
            socket.OnPing += Socket_OnPing;
            socket.OnPong += Socket_OnPong;
            socket.OnDisconnected += Socket_OnDisconnected;
            socket.OnReconnectAttempt += Socket_OnReconnecting;

            // Not awaited: the method continues while the connection is still being made.
            socket.ConnectAsync();

            var obj1 = new ATS_PROGRAMLAMA_DB
            {
                TUR = "PRG",
                PROGRAM_SONUC = "SOKET Yeniden Başladı...",
            };

            string jsonString1= new JavaScriptSerializer().Serialize(obj1);

            // Registered after Socket_OnConnected, so it runs after ioSocket is reassigned, and it
            // sends the restart notice on every connection, reconnects included.
            socket.OnConnected += (sender, e) => gonderAsync("uzakprogram", jsonString1);

            logYonetimi.logYaz("IO Soket Başladı...");
        }
        
        private void Socket_OnReconnecting(object sender, int e)
        {
        }

        private void Socket_OnDisconnected(object sender, string e)
        {
        }

        private void Socket_OnConnected(object sender, EventArgs e)
        {
            // The "as" cast leaves ioSocket null if the sender is not a SocketIO client, which
            // turns gonderAsync into a no-op.
            this.ioSocket = sender as SocketIOClient.SocketIO;
        }

        private void Socket_OnPing(object sender, EventArgs e)
        {
        }
        private void Socket_OnPong(object sender, TimeSpan e)
        {
        }

   
        /// <summary>
        /// Disconnect is not awaited before Dispose; every exception is swallowed, so calling this
        /// again after ioSocket is null does nothing visible.
        /// </summary>
        public void SoketKapat()
        {
            try
            {
                this.ioSocket.DisconnectAsync();
                this.ioSocket.Dispose();
                this.ioSocket = null;
            }
            catch { }
        }
    }

    public static class logYonetimi
    {
        /// <summary>
        /// Writes "dd.MM.yyyy HH:mm:ss - message" to the console; exceptions are rethrown, so it
        /// returns true or throws, never false.
        /// </summary>
        public static bool logYaz(string msj)
        {
            try
            {
                Console.WriteLine("{0} - {1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), msj);
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Source is set to serviceName before each write; any failure, such as an unregistered
        /// source, returns false instead of throwing.
        /// </summary>
        public static bool eventLogEkle(System.Diagnostics.EventLog eventLog1, string msj, string serviceName, System.Diagnostics.EventLogEntryType msjTyp)
        {
            try
            {
                eventLog1.Source = serviceName;
                eventLog1.WriteEntry(msj, msjTyp);
                return true;
            }
            catch
            {
                return false;
            }
            
        }
    }
}
