/*
 * Holds two string arrays, SEN and BIO; both are null until assigned.
 */
namespace SocketAsyncServer.dormelia
{
    public class MODUL_DATA
    {
        public string[] SEN { get; set; }
        public string[] BIO { get; set; }
    }
}
