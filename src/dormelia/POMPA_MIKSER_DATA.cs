/*
 * Holds MIKSER_ID, MIKSER_PLAKA and two integers, YAKINLIK and IMG.
 */
namespace SocketAsyncServer.dormelia
{
    public class POMPA_MIKSER_DATA
    {
        public string MIKSER_ID { get; set; }
        public string MIKSER_PLAKA { get; set; }
        public int YAKINLIK { get; set; }
        public int IMG { get; set; }
    }
}
