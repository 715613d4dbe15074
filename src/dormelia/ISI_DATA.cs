/*
 * Pairs two integers, DEGER and ISI, with no logic between them.
 */
namespace SocketAsyncServer.dormelia
{
    public class ISI_DATA
    {
        public int DEGER { get; set; }
        public int ISI { get; set; }
    }
}
