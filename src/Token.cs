/*
 * Collects the bytes received on one client socket as ASCII text and turns that text into a
 * message when ProcessData is called. SetData appends each received chunk to the shared
 * StringBuilder and byte counter. ProcessData then parses the whole text, updates the entry in
 * SABITLER._sockets that has this token's GID, and may close the socket. It logs details when the
 * message comes from one configured IMEI, then clears the buffer for the next message. SetData
 * calls therefore come before the ProcessData call that consumes their text.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using System.Net.NetworkInformation;
using SocketAsyncServer.dormelia;

namespace SocketAsyncServer
{
    internal sealed class Token : IDisposable
    {
        /// <summary>
        /// Holds the text received since the last reset. Its starting capacity comes from
        /// bufferSize and is the limit SetData checks against.
        /// </summary>
        private StringBuilder sb;
        /// <summary>
        /// Counts the bytes appended since the last reset. ASCII decoding gives one char per byte,
        /// so this matches the length of sb.
        /// </summary>
        private int currentIndex;
        private Socket connection;
        private string _gid;
        private MesajYonetimi _msjYonetimi;

        internal Token(Socket connection, int bufferSize, string gid, MesajYonetimi msjYonetimi)
        {
            this.connection = connection;
            this.sb = new StringBuilder(bufferSize);
            _gid = gid;
            _msjYonetimi = msjYonetimi;
        }

        internal Socket Connection => connection;

        internal string Gid => _gid;

        internal void ProcessData(SocketAsyncEventArgs args)
        {
            try
            {
                string strFullData = sb.ToString();
                // Finds this connection's registry entry by GID. The result is null when no entry
                // has that GID.
                GelenSocketInfo dbSocket = SABITLER._sockets.Find(x => x.GID == _gid);
                MSJ aktifMsj = _msjYonetimi.mesajIsle(strFullData,connection);
                if(dbSocket != null && aktifMsj != null)
                {
                    // A PRG message on a known connection leaves the entry untouched, so MSJ,
                    // MSJ_ONCEKI and MSJ_ADET still describe the last non-PRG message.
                    if (aktifMsj.MESAJ_KODU != "PRG")
                    {
                        dbSocket.IMEI = aktifMsj.IMEI;
                        dbSocket.PLAKA = aktifMsj.PLAKA;
                        dbSocket.IMEI_TARIHI = DateTime.Now;
                        dbSocket.GUNCELLEME_TARIHI = DateTime.Now;
                        dbSocket.MSJ_ONCEKI = dbSocket.MSJ;
                        dbSocket.MSJ = aktifMsj;
                        dbSocket.MSJ_ADET += 1;
                    }
                }
                else
                {
                    // When the entry or the message is missing, only a PRG message keeps the
                    // socket open. Anything else calls Dispose, and execution still continues
                    // through the logging and the buffer reset below.
                    if (aktifMsj != null && aktifMsj.MESAJ_KODU == "PRG")
                    {
                        //program mesajı geldimi sadece mesajı yaz bağlantıyı koparma 
                    }
                    else
                    {
                        //imei dogrulaması yapılamıyor veya cihaz tanımlı degil ise baglantıyı kopar
                        Dispose();
                    }
                }


                // Detailed logging runs only when a console IMEI is set, the message carries that
                // IMEI, and the raw text starts with '@'.
                if (!string.IsNullOrEmpty(SABITLER.consolImei))
                {
                    if (aktifMsj.IMEI == SABITLER.consolImei)
                    {
                        if (strFullData.Substring(0, 1) == "@")
                        {
                            logYonetimi.logYaz(strFullData);

                            logYonetimi.logYaz("-------------------------------------------------------------------------------------");

                            #region DURUMLAR
                            if (aktifMsj.DURUMLAR != null)
                            {
                                logYonetimi.logYaz(String.Format("GIRIS 1: {0}", aktifMsj.DURUMLAR.GIRIS_1));
                                logYonetimi.logYaz(String.Format("GIRIS 2: {0}", aktifMsj.DURUMLAR.GIRIS_2));
                                logYonetimi.logYaz(String.Format("GIRIS 3: {0}", aktifMsj.DURUMLAR.GIRIS_3));
                                logYonetimi.logYaz(String.Format("GIRIS 4: {0}", aktifMsj.DURUMLAR.GIRIS_4));
                                logYonetimi.logYaz(String.Format("GIRIS 5: {0}", aktifMsj.DURUMLAR.GIRIS_5));
                                logYonetimi.logYaz(String.Format("ÇIKIŞ 1: {0}", aktifMsj.DURUMLAR.CIKIS_1));
                                logYonetimi.logYaz(String.Format("ÇIKIŞ 2: {0}", aktifMsj.DURUMLAR.CIKIS_2));
                                logYonetimi.logYaz(String.Format("ÇIKIŞ 3: {0}", aktifMsj.DURUMLAR.CIKIS_3));
                            }

                            #endregion

                            logYonetimi.logYaz("-------------------------------------------------------------------------------------");

                            logYonetimi.logYaz("TRANSPARAN_DATA: " + aktifMsj.TRANSPARAN_DATA);
                            logYonetimi.logYaz("TRANSPARAN_DATA2: " + aktifMsj.TRANSPARAN_DATA2);
                            logYonetimi.logYaz("TRANSPARAN_DATA3: " + aktifMsj.TRANSPARAN_DATA3);

                            logYonetimi.logYaz("-------------------------------------------------------------------------------------");

                            logYonetimi.logYaz("ANALOG 1: " + String.Format("{0:0.000000}", aktifMsj.ANALOG1));
                            logYonetimi.logYaz("ANALOG 2: " + String.Format("{0:0.000000}", aktifMsj.ANALOG2));

                            logYonetimi.logYaz("-------------------------------------------------------------------------------------");
                        }
                    }
                }

                // Clears the buffer for the next message. Because this sits inside the try, an
                // exception thrown earlier skips it and the old text stays in sb.
                sb.Length = 0;
                currentIndex = 0;
                aktifMsj = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends the bytes from one completed receive. Any exception, including the overflow
        /// check below, is swallowed.
        /// </summary>
        internal void SetData(SocketAsyncEventArgs args)
        {
            try
            {
                int count = args.BytesTransferred;

                // Example: with capacity 1024, 1000 bytes held and 30 received, 1030 > 1024. The
                // throw is caught below, so those 30 bytes are dropped.
                if (this.currentIndex + count > this.sb.Capacity)
                    throw new System.ArgumentOutOfRangeException("count", string.Format(System.Globalization.CultureInfo.CurrentCulture, "Adding {0} bytes on buffer which has {1} bytes, the listener buffer will overflow.", count, this.currentIndex));

                // ASCII maps each byte to one char, and bytes above 0x7F become '?'.
                this.sb.Append(System.Text.Encoding.ASCII.GetString(args.Buffer, args.Offset, count));

                this.currentIndex += count;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shuts down the send side, then closes the socket in finally so Close runs even if
        /// Shutdown throws. Both errors are swallowed, so a repeat call on a closed socket does not
        /// throw.
        /// </summary>
        public void Dispose()
        {

            // required to avoid error: si ObjectDisposedException iletiyor 
            try
            {
                this.connection.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    connection.Close();
                }
                catch
                {
                }

            }
        }
    }
}
