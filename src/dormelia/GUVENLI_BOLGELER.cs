/*
 * Plain record of ID, ADI, two double coordinates and an integer MESAFE, with no checks.
 */
namespace SocketAsyncServer.dormelia
{
    public class GUVENLI_BOLGELER
    {
        public int ID { get; set; }
        public string ADI { get; set; }
        public double ENLEM { get; set; }
        public double BOYLAM { get; set; }
        public int MESAFE { get; set; }
    }
}
