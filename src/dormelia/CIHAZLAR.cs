/*
 * Holds a device's id and plate together with its full-tank voltage and litres.
 */
namespace SocketAsyncServer.dormelia
{
    public class CIHAZLAR
    {
        public int ID { get; set; }
        public string PLAKA { get; set; }
        public string CIHAZ_ID { get; set; }//imei
        public double FULL_DEPO_VOLTAJ { get; set; }
        public double FULL_DEPO_LT { get; set; }
    }
}
