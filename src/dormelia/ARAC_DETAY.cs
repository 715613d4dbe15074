/*
 * Holds the detail record for one vehicle. It includes identifiers and classification, tank
 * calibration values, and the device's IMEI, SIM, phone and IP data. It also carries the latest
 * CAN bus readings, tachograph data, and text parameters for two speed-violation alarms and an
 * unscheduled-stop alarm.
 */
namespace SocketAsyncServer.dormelia
{
    public class ARAC_DETAY
    {
        public int GUN_ID { get; set; }
        public int ARAC_ID { get; set; }
        public int LS_FIRMA_ID { get; set; }
        public string PLAKA { get; set; }
        public int TUR_ID { get; set; }
        public int GRUP_ID { get; set; }
        public int MARKA_ID { get; set; }
        public int MODEL_ID { get; set; }
        public int OKUL_SERVIS_TAKIP { get; set; }
        /// <summary>
        /// Maximum tank voltage and litre capacity, kept together so a sensor voltage can be
        /// related to a fuel amount.
        /// </summary>
        public double DEPO_MAX_VOLTAJ { get; set; }
        public int DEPO_MAX_LT { get; set; }
        public string IMEI { get; set; }
        public int KAYIT_ZAMAN { get; set; }
        public string SENSOR_ID { get; set; }
        public string IMSI { get; set; }
        public string GSM { get; set; }
        public int ARAC_SINIFI { get; set; }
        /// <summary>
        /// CAN readings are nullable, so a value the vehicle never reported stays null instead of
        /// reading as zero.
        /// </summary>
        public double? CAN_GAZ_PEDAL_DURUMU { get; set; }
        public double? CAN_HIZ { get; set; }
        public double? CAN_KM { get; set; }
        public double? CAN_MOTOR_DEVRI { get; set; }
        public double? CAN_MOTOR_ISISI { get; set; }
        public double? CAN_TOPLAM_YAKIT_TUKETIM_SAYACI { get; set; }
        public double? CAN_YAKIT_DEPO_SEVIYE { get; set; }
        public double? CAN_MOTOR_TORK { get; set; }
        public double? CAN_MOTOR_YUKU { get; set; }
        public double? CAN_DEBRIYAJ_DURUMU { get; set; }
        public double? CAN_FREN_DURUMU { get; set; }
        public double? CAN_CRUISE_CONTROL_DURUMU { get; set; }
        public double? CAN_PARK_FRENI_DURUMU { get; set; }
        public double? CAN_MOTOR_SAATI { get; set; }
        /// <summary>
        /// These CAN values are whole numbers, unlike the double readings above.
        /// </summary>
        public int? CAN_AKS_AGIRLIGI { get; set; }
        public int? CAN_AKTIF_VITES { get; set; }
        public int? CAN_ANLIK_YAKIT_TUKETIMI { get; set; }
        public int? CAN_ORTALAMA_YAKIT_TUKETIMI { get; set; }
        public int? CAN_ORTAM_SICAKLIGI { get; set; }
        public int? CAN_SECILEN_VITES { get; set; }
        public int? CAN_SERVISE_KALAN_MESAFE { get; set; }
        public int? CAN_TOPLAM_BRUT_AGIRLIGI { get; set; }
        /// <summary>
        /// The driver number is kept as text, while the tachograph speed below is a nullable int.
        /// </summary>
        public string TAKOGRAF_SURUCU_NUMARASI { get; set; }
        public int? TAKOGRAF_HIZ { get; set; }
        public string IP_ADRES { get; set; }
        /// <summary>
        /// Each alarm keeps four parameters as strings, so any conversion to numbers happens
        /// wherever they are read.
        /// </summary>
        public string HIZ_IHLALI_1_PARAMETRE_1 { get; set; }
        public string HIZ_IHLALI_1_PARAMETRE_2 { get; set; }
        public string HIZ_IHLALI_1_PARAMETRE_3 { get; set; }
        public string HIZ_IHLALI_1_PARAMETRE_4 { get; set; }
        public string HIZ_IHLALI_2_PARAMETRE_1 { get; set; }
        public string HIZ_IHLALI_2_PARAMETRE_2 { get; set; }
        public string HIZ_IHLALI_2_PARAMETRE_3 { get; set; }
        public string HIZ_IHLALI_2_PARAMETRE_4 { get; set; }
        public string TANIMSIZ_DURAKLAMA_ALARMI_PARAMETRE_1 { get; set; }
        public string TANIMSIZ_DURAKLAMA_ALARMI_PARAMETRE_2 { get; set; }
        public string TANIMSIZ_DURAKLAMA_ALARMI_PARAMETRE_3 { get; set; }
        public string TANIMSIZ_DURAKLAMA_ALARMI_PARAMETRE_4 { get; set; }
        public string SIPARIS_ID { get; set; }
    }
}
