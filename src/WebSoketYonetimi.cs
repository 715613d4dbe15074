using System;

namespace SocketAsyncServer
{
    /// <summary>
    /// Socket.io link to the monitoring server. _veriGeldimi becomes true when a "kontrol" event
    /// arrives; nothing here sets it back to false.
    /// </summary>
    public class WebSoketYonetimi
    {
        private Quobject.SocketIoClientDotNet.Client.Socket webSocket;
        public int _msjSayisi;
        public bool _veriGeldimi;
        public bool baglimi;

        public WebSoketYonetimi() { }

        public void basla() {
            try
            {
                // The client is created only once. kapat sets it back to null so that basla can
                // connect again.
                if (webSocket == null) {
                    var options = CreateOptions();
                    webSocket = Quobject.SocketIoClientDotNet.Client.IO.Socket("http://203.0.113.10:1209", options);

                    webSocket.On("kontrol", (data) =>
                    {
                        _veriGeldimi = true;
                    });

                    // Set once the client object exists, before any connection is confirmed.
                    baglimi = true;
                }
            }
            catch (Exception ex)
            {
                // If creating the socket throws, webSocket stays null and a later call tries
                // again.
                logYonetimi.logYaz(ex.Message);
            }
        }

        public void gonder(string baslik,string msj) {
            
        }

        public void kapat() {
            try
            {
                // If Close or Disconnect throws, webSocket is not reset to null.
                webSocket.Close();
                webSocket.Disconnect();
                webSocket = null;
                baglimi = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reconnection retries with no practical limit. The delay starts at 1 s and is capped at 5
        /// s. ForceNew creates a new connection instead of reusing an existing one.
        /// </summary>
        private Quobject.SocketIoClientDotNet.Client.IO.Options CreateOptions()
        {
            var options = new Quobject.SocketIoClientDotNet.Client.IO.Options()
            {
                AutoConnect = true,                   // Otomatik bağlantı
                Reconnection = true,                  // Bağlantı kaybında yeniden bağlanmayı aktif et
                ReconnectionAttempts = int.MaxValue,  // Sınırsız yeniden bağlanma denemesi
                ReconnectionDelay = 1000,             // İlk yeniden bağlanma denemesinden önce 1 saniye bekle
                ReconnectionDelayMax = 5000,          // Maksimum yeniden bağlanma gecikmesi
                Timeout = 20000,                      // Bağlanmak için maksimum bekleme süresi: 20 saniye
                Secure = true,                        // Güvenli WebSocket kullanımı aktif

                // Ek seçenekler
                ForceNew = true,                      // Yeni bir bağlantı oluştur
                Multiplex = true,                     // Çoklu bağlantılara izin ver
            };

            return options;
        }
    }
}
