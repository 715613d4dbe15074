/*
 * Carries one programming row for a device. It has type, plate, IMEI, SIM and phone data, a date
 * kept as text, optional CAN tank level and distance, and driver card state and number. It also
 * holds optional coordinates, five input states, transparent data, a sensor value, ignition state
 * and the programming result.
 */
namespace SocketAsyncServer.dormelia
{
    public class ATS_PROGRAMLAMA_DB
    {
        public string TUR { get; set; }
        public string PLAKA { get; set; }
        public string IMEI { get; set; }
        public string IMSI { get; set; }
        public string GSM { get; set; }
        public string TARIH { get; set; }
        /// <summary>
        /// Nullable, so missing CAN or position data stays null rather than zero.
        /// </summary>
        public double? CAN_DEPO_SEVIYE { get; set; }
        public double? CAN_KM { get; set; }
        public string SURUCU_KARTI_TAKILIMI { get; set; }
        public string SURUCU_KART_NO { get; set; }
        public double? ENLEM { get; set; }
        public double? BOYLAM { get; set; }
        public int GIRIS1 { get; set; }
        public int GIRIS2 { get; set; }
        public int GIRIS3 { get; set; }
        public int GIRIS4 { get; set; }
        public int GIRIS5 { get; set; }

        public string TRANSPARAN_DATA { get; set; }
        public double SENSOR_DEGER { get; set; }

        /// <summary>
        /// Ignition state is stored as an int, not a bool.
        /// </summary>
        public int KONTAK_ACIKMI { get; set; }
        public string PROGRAM_SONUC { get; set; }

    }
}
