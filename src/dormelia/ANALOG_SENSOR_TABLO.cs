/*
 * Pairs a measured analog value with a reference value.
 */
namespace SocketAsyncServer.dormelia
{
    public class ANALOG_SENSOR_TABLO
    {
        public double DEGER { get; set; }
        public double REFERANS { get; set; }
    }
}
