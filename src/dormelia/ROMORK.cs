/*
 * Holds an integer ID with string KODU and PLAKA.
 */
namespace SocketAsyncServer.dormelia
{
    public class ROMORK
    {
        public int ID { get; set; }
        public string KODU { get; set; }
        public string PLAKA { get; set; }
    }
}
