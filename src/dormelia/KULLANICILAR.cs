/*
 * Plain record of contact strings and nullable integer settings; each int? stays null when not
 * set, so readers must tell null apart from 0.
 */
namespace SocketAsyncServer.dormelia
{
    public class KULLANICILAR
    {
        public int? ID { get; set; }
        public string EMAIL { get; set; }
        public string GSM { get; set; }
        public string BILDIRIM_EMAIL_FROM { get; set; }
        public int? BILDIRIM_EMAIL { get; set; }
        public int? BILDIRIM_NOTIFICATION { get; set; }
        public int? BILDIRIM_SESLI_ARAMA { get; set; }
        public int? BILDIRIM_SMS { get; set; }
    }
}
