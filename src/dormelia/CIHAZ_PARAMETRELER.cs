/*
 * Holds one parameter entry: an id, a code and its value as text.
 */
namespace SocketAsyncServer.dormelia
{
    public class CIHAZ_PARAMETRELER
    {
        public int ID { get; set; }
        public string KODU { get; set; }
        public string DEGER { get; set; }
    }
}
