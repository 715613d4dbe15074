/*
 * Sends notifications over three channels: an SMS gateway and a call gateway, both reached by HTTP
 * GET, and a socket connection held in the instance field _ioSoket. The two HTTP senders are
 * static. They build query strings from escaped text, wait for the response and throw its body
 * away, so callers hear of a failure only through the log. The socket sender needs an instance and
 * passes the title and message to _ioSoket.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        private static void sendSms(string numara, string msj)
        {
            // Any failure, including a bad URI or an HTTP error status, is logged.
            try
            {
                // A null number or message becomes an empty string before escaping. Escaping keeps
                // spaces or ampersands in the text from breaking the query, so "a b&c" is sent as
                // "a%20b%26c".
                Uri url = new Uri(string.Format(dormelia.SABITLER.SmsAdresi + "?numara={0}&mesaj={1}", Uri.EscapeDataString(numara ?? ""), Uri.EscapeDataString(msj ?? "")));

                //Create the request
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                // A silent gateway blocks the calling thread for at most 30 seconds.
                request.Timeout = 30000;
                request.ContentType = "application/json";

                //read the response from server
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // The body is read only to drain the stream before the using blocks dispose
                    // it, and its content is never checked.
                    reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz($"sendSms HATA: {ex.Message}");
            }
        }

        private static void sendArama(string numara, string msj)
        {
            try
            {
                // The escaped number is placed after a fixed 90 prefix, so 5xx… is dialled as
                // 905xx…. The message is wrapped in %27, the escaped form of a single quote.
                Uri url = new Uri(string.Format(dormelia.SABITLER.AramaAdresi + "?api_key=YOUR_API_KEY&santral_id=YOUR_SANTRAL_ID&aranacak_no=90{0}&numara=900000000000&uygulama_id=YOUR_APP_ID&uygulama_parametre=%27{1}%27", Uri.EscapeDataString(numara ?? ""), Uri.EscapeDataString(msj ?? "")));

                //Create the request
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                request.Timeout = 30000;
                request.ContentType = "application/json";

                //read the response from server
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                logYonetimi.logYaz($"sendArama HATA: {ex.Message}");
            }
        }

        private void sendIoSoket(string msj, string baslik)
        {
            try
            {
                // A message that is exactly the literal "mesaj" is never forwarded.
                if (msj != "mesaj")
                {
                    // Any exception from this call is caught below and dropped, with nothing
                    // logged.
                    _ioSoket.gonderAsync(baslik, msj);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
