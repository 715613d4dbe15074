/*
 * Builds empty DataTable schemas through static methods that share no state. Each call creates a
 * new table, adds typed columns in a fixed order and returns it with no rows, no table name and no
 * primary key. Callers fill and read the rows, so each method's column names, order and types are
 * the contract they depend on. Several column names recur across the tables, mostly with matching
 * types, but LS_FIRMA_ID and SENSOR_DEGER change type between tables, so copying them needs a
 * conversion.
 */
using System;
using System.Data;

namespace SocketAsyncServer.dormelia
{
    /// <summary>
    /// Has no fields or instance members, so all use goes through the static methods.
    /// </summary>
    public class UsingDataTables
    {
        /// <summary>
        /// Returns the widest schema, with identity, position, CAN_, GIRIS, CIKIS, TAKOGRAF_ and
        /// sensor columns in one row.
        /// </summary>
        public static DataTable GetGelenMessageDataTable()
        {
            // Columns allow DBNull by default, so any cell a caller never sets reads DBNull.Value,
            // not 0 or an empty string. A value assigned to a typed column is converted to that
            // type, and a value that cannot be converted makes the assignment throw.
            DataTable liste = new DataTable();
            // Ordinals follow the order of these Add calls, with ID at 0. Inserting a column
            // between them shifts every later ordinal and breaks any reader or mapping that works
            // by position. Adding a name already present throws DuplicateNameException.
            liste.Columns.Add("ID", typeof(Int32));
            liste.Columns.Add("TARIH", typeof(DateTime));
            liste.Columns.Add("HIZ", typeof(Int32));
            liste.Columns.Add("YON", typeof(Int32));
            liste.Columns.Add("EWNS", typeof(Int32));
            liste.Columns.Add("MESAFE", typeof(Int32));
            liste.Columns.Add("GSM_SINYAL", typeof(Int32));
            liste.Columns.Add("IMEI", typeof(String));
            // ENLEM and BOYLAM are double here and in the alarm table, while SENSOR_DEGER and the
            // ANALOG_ columns below are Decimal.
            liste.Columns.Add("ENLEM", typeof(double));
            liste.Columns.Add("BOYLAM", typeof(double));
            liste.Columns.Add("STAT", typeof(String));
            liste.Columns.Add("ADRES", typeof(String));
            liste.Columns.Add("SEHIR", typeof(String));
            liste.Columns.Add("ULKE", typeof(String));
            liste.Columns.Add("CAN_MOTOR_DEVRI", typeof(Int32));
            liste.Columns.Add("CAN_HIZ", typeof(Int32));
            liste.Columns.Add("CAN_GAZ_PEDAL_DURUMU", typeof(Int32));
            liste.Columns.Add("CAN_YAKIT_DEPO_SEVIYE", typeof(Int32));
            liste.Columns.Add("CAN_TOPLAM_YAKIT_TUKETIM_SAYACI", typeof(Int32));
            liste.Columns.Add("CAN_KM", typeof(Int32));
            liste.Columns.Add("CAN_MOTOR_ISISI", typeof(Int32));
            liste.Columns.Add("ARACLAR_ID", typeof(Int32));
            liste.Columns.Add("SIPARIS_ID", typeof(Int32));
            liste.Columns.Add("LOG_GUID_ID", typeof(String));
            // LS_FIRMA_ID is String here but an integer column in the alarm, kontak and Ort
            // tables.
            liste.Columns.Add("LS_FIRMA_ID", typeof(String));
            liste.Columns.Add("PLAKA", typeof(String));
            liste.Columns.Add("IP_ADRES", typeof(String));
            liste.Columns.Add("SENSOR_ID", typeof(String));
            liste.Columns.Add("SENSOR_DEGER", typeof(Decimal));
            liste.Columns.Add("IPTAL_TARIHI", typeof(DateTime));
            liste.Columns.Add("SENSOR_NO", typeof(Int32));
            liste.Columns.Add("MARKA_ID", typeof(Int32));
            liste.Columns.Add("TUR_ID", typeof(Int32));
            liste.Columns.Add("GRUP_ID", typeof(Int32));
            // These flags and the GIRIS, CIKIS and button columns are Int32 rather than Boolean,
            // so a caller writes them as numbers.
            liste.Columns.Add("CEVIRIMDISI_VERI", typeof(Int32));
            liste.Columns.Add("KONTAK_ACIKMI", typeof(Int32));
            liste.Columns.Add("GPS_VARMI", typeof(Int32));
            liste.Columns.Add("GIRIS1", typeof(Int32));
            liste.Columns.Add("GIRIS2", typeof(Int32));
            liste.Columns.Add("GIRIS3", typeof(Int32));
            liste.Columns.Add("GIRIS4", typeof(Int32));
            liste.Columns.Add("GIRIS5", typeof(Int32));
            liste.Columns.Add("CIKIS1", typeof(Int32));
            liste.Columns.Add("CIKIS2", typeof(Int32));
            liste.Columns.Add("CIKIS3", typeof(Int32));
            liste.Columns.Add("DURAKLAMA", typeof(Int32));
            liste.Columns.Add("G_X", typeof(Int32));
            liste.Columns.Add("G_Y", typeof(Int32));
            liste.Columns.Add("G_Z", typeof(Int32));
            liste.Columns.Add("PANIK_BUTONU", typeof(Int32));
            liste.Columns.Add("ILETISIM_BUTONU", typeof(Int32));
            liste.Columns.Add("RF_KART_ID", typeof(String));
            liste.Columns.Add("MODEL_ID", typeof(Int32));
            liste.Columns.Add("TAKOGRAF_SURUCU_NUMARASI", typeof(String));
            // TAKOGRAF_HIZ is the only Int32 among the TAKOGRAF_ columns. The ones after it are
            // String even where an enum with the same name exists in this namespace, so those
            // values are stored as text, and readers must parse whichever form, name or number,
            // the writer chose.
            liste.Columns.Add("TAKOGRAF_HIZ", typeof(Int32));
            liste.Columns.Add("TAKOGRAF_YON", typeof(String));
            liste.Columns.Add("TAKOGRAF_PERFORMANS", typeof(String));
            liste.Columns.Add("TAKOGRAF_KULLANIM_HATA_BILGI", typeof(String));
            liste.Columns.Add("TAKOGRAF_ALARM", typeof(String));
            liste.Columns.Add("TAKOGRAF_HIZ_IHLALI", typeof(String));
            liste.Columns.Add("TAKOGRAF_ARAC_HAREKETI", typeof(String));
            liste.Columns.Add("TAKOGRAF_SURUCU_1_KART", typeof(String));
            liste.Columns.Add("TAKOGRAF_SURUCU_1_SURUS_ANALIZI", typeof(String));
            liste.Columns.Add("TAKOGRAF_SURUCU_1_CALISMA_DURUMU", typeof(String));
            liste.Columns.Add("TAKOGRAF_SURUCU_2_KART", typeof(String));
            liste.Columns.Add("TAKOGRAF_SURUCU_2_SURUS_ANALIZI", typeof(String));
            liste.Columns.Add("TAKOGRAF_SURUCU_2_CALISMA_DURUMU", typeof(String));
            liste.Columns.Add("MODEL_NO", typeof(String));
            liste.Columns.Add("IMSI", typeof(String));
            liste.Columns.Add("VERSIYON", typeof(String));
            liste.Columns.Add("ARAC_NO", typeof(String));
            liste.Columns.Add("TRANSPARAN_DATA", typeof(String));
            liste.Columns.Add("CAN_MOTOR_TORK", typeof(Int32));
            liste.Columns.Add("CAN_MOTOR_YUKU", typeof(Int32));
            liste.Columns.Add("CAN_DEBRIYAJ_DURUMU", typeof(Int32));
            liste.Columns.Add("CAN_FREN_DURUMU", typeof(Int32));
            liste.Columns.Add("CAN_CRUISE_CONTROL_DURUMU", typeof(Int32));
            liste.Columns.Add("CAN_PARK_FRENI_DURUMU", typeof(Int32));
            liste.Columns.Add("CAN_MOTOR_SAATI", typeof(Int32));
            liste.Columns.Add("CAN_ORTAM_SICAKLIGI", typeof(Int32));
            liste.Columns.Add("CAN_ORTALAMA_YAKIT_TUKETIMI", typeof(Int32));
            liste.Columns.Add("CAN_ANLIK_YAKIT_TUKETIMI", typeof(Int32));
            liste.Columns.Add("CAN_AKTIF_VITES", typeof(Int32));
            liste.Columns.Add("CAN_SECILEN_VITES", typeof(Int32));
            liste.Columns.Add("CAN_AKS_AGIRLIGI", typeof(Int32));
            liste.Columns.Add("CAN_TOPLAM_BRUT_AGIRLIGI", typeof(Int32));
            liste.Columns.Add("CAN_SERVISE_KALAN_MESAFE", typeof(Int32));
            // CAN_ARAC_KAPILARI and CAN_ARAC_GOSTERGE_UYARILARI are String, unlike the Int32 CAN_
            // columns.
            liste.Columns.Add("CAN_ARAC_KAPILARI", typeof(String));
            liste.Columns.Add("BIO", typeof(String));
            liste.Columns.Add("TRANSPARAN_DATA2", typeof(String));
            liste.Columns.Add("TRANSPARAN_DATA3", typeof(String));
            liste.Columns.Add("SEN", typeof(String));
            liste.Columns.Add("KAYIT_KONTROL", typeof(Int32));
            liste.Columns.Add("ROMORK_KODU", typeof(String));
            liste.Columns.Add("ROMORK_PLAKA", typeof(String));
            liste.Columns.Add("CAN_ARAC_GOSTERGE_UYARILARI", typeof(String));
            liste.Columns.Add("YUKSEKLIK", typeof(Int32));
            liste.Columns.Add("UYDU_SAYISI", typeof(Int32));
            liste.Columns.Add("ATS_LOG", typeof(String));

            // A new column appended after the last Add leaves every earlier ordinal unchanged.
            liste.Columns.Add("GPS_INDEX", typeof(Int32));
            liste.Columns.Add("HIZ_LOG", typeof(String));
            //ANALOG_1 ANALOG_2
            liste.Columns.Add("ANALOG_1", typeof(Decimal));
            liste.Columns.Add("ANALOG_2", typeof(Decimal));


            // The caller owns the returned table, fills it, and disposes of it when done.
            return liste;
        }
        /// <summary>
        /// Holds a message both as text in MSG_STR and as bytes in MSG_BYTE, plus LOG_GUID_ID, a
        /// column that the message, alarm and kontak tables also have.
        /// </summary>
        public static DataTable GetHAM_DATA_LOG_TABLE()
        {
            DataTable liste = new DataTable();
            // LOG_GUID_ID is a String column, not Guid, here as in every other table that has it.
            liste.Columns.Add("LOG_GUID_ID", typeof(String));
            liste.Columns.Add("MSG_STR", typeof(String));
            // MSG_BYTE holds a byte[] per row, and an unset cell is DBNull.Value, not an empty
            // array.
            liste.Columns.Add("MSG_BYTE", typeof(byte[]));
            liste.Columns.Add("TARIH", typeof(DateTime));
            liste.Columns.Add("IP_ADRES", typeof(String));
            liste.Columns.Add("IMEI", typeof(String));
            // This table has ARAC_ID where the message table has ARACLAR_ID, so copying by column
            // name will not pair them.
            liste.Columns.Add("ARAC_ID", typeof(Int32));
            return liste;
        }
        /// <summary>
        /// Keeps only a time and four text fields whose names and types match those columns in the
        /// message table, so values copy across by name unchanged. TARIH is ordinal 0 here, not ID.
        /// </summary>
        public static DataTable GetImeIveTarihTable()
        {
            DataTable liste = new DataTable();
            
            liste.Columns.Add("TARIH", typeof(DateTime));
            liste.Columns.Add("IMEI", typeof(String));
            liste.Columns.Add("MODEL_NO", typeof(String));
            liste.Columns.Add("IMSI", typeof(String));
            liste.Columns.Add("VERSIYON", typeof(String));
            return liste;
        }
        /// <summary>
        /// int here is the same type as Int32 elsewhere, so names shared with the message table,
        /// such as SIPARIS_ID, HIZ, ENLEM, BOYLAM and IPTAL_TARIHI, also share its types.
        /// LS_FIRMA_ID is the exception.
        /// </summary>
        public static DataTable GetGelenMessageAlarmDataTable()
        {

            DataTable liste = new DataTable();


            liste.Columns.Add("ID", typeof(int));
            liste.Columns.Add("TESPIT_TURU", typeof(String));
            liste.Columns.Add("TESPIT_REF_TABLE_ID", typeof(int));
            liste.Columns.Add("IMEI", typeof(String));
            liste.Columns.Add("CEKICI_ID", typeof(int));
            liste.Columns.Add("ENLEM", typeof(double));
            liste.Columns.Add("BOYLAM", typeof(double));
            liste.Columns.Add("HIZ", typeof(int));
            liste.Columns.Add("KM", typeof(int));
            liste.Columns.Add("YAKIT_SAYACI", typeof(int));
            liste.Columns.Add("LS_FIRMA_ID", typeof(int));
            liste.Columns.Add("KAYIT_KULLANICI_ID", typeof(int));
            liste.Columns.Add("KAYIT_TARIHI", typeof(DateTime));
            liste.Columns.Add("PARAM_KODU", typeof(String));
            liste.Columns.Add("PARAM_DEGERI", typeof(String));
            // TESPIT_DEGERI and DEGER are double, while PARAM_DEGERI and EN_COK_TESPIT_DEGERI are
            // String, so comparing the two groups numerically needs parsing.
            liste.Columns.Add("TESPIT_DEGERI", typeof(double));
            liste.Columns.Add("TESPIT_KAPALI", typeof(int));
            liste.Columns.Add("TESPIT_SAYISI", typeof(int));
            liste.Columns.Add("SON_GUNCELLEME_TARIHI", typeof(DateTime));
            liste.Columns.Add("PLAKA", typeof(String));
            liste.Columns.Add("SIPARIS_ID", typeof(int));
            liste.Columns.Add("LOG_GUID_ID", typeof(String));
            liste.Columns.Add("ADRES", typeof(String));
            liste.Columns.Add("SEHIR", typeof(String));
            liste.Columns.Add("ULKE", typeof(String));
            liste.Columns.Add("TESPIT_KODU", typeof(String));
            liste.Columns.Add("NOTIFICATION_KAPALI", typeof(int));
            liste.Columns.Add("IPTAL_TARIHI", typeof(DateTime));
            liste.Columns.Add("OPERATOR_RF_ID", typeof(String));
            liste.Columns.Add("EN_COK_TESPIT_DEGERI", typeof(String));
            liste.Columns.Add("TANIM", typeof(String));
            liste.Columns.Add("BASLANGIC_TARIHI", typeof(DateTime));
            liste.Columns.Add("BITIS_TARIHI", typeof(DateTime));
            liste.Columns.Add("DEGER", typeof(double));
            liste.Columns.Add("LIMITI", typeof(int));
            liste.Columns.Add("SURE", typeof(int));
            // GPS is a String column here, unlike the Int32 GPS_VARMI and GPS_INDEX of the message
            // table.
            liste.Columns.Add("GPS", typeof(String));


            return liste;
        }
        /// <summary>
        /// Besides TARIH, BASLAMA_ZAMANI, BITIS_ZAMANI and IPTAL_TARIHI as DateTime, it has seven
        /// double columns whose unit the schema does not fix, so writers and readers must agree on
        /// it.
        /// </summary>
        public static DataTable GetGelenMessageKontakDataTable()
        {
            DataTable liste = new DataTable();
            liste.Columns.Add("ID", typeof(int));
            liste.Columns.Add("ARAC_ID", typeof(int));
            liste.Columns.Add("IMEI", typeof(String));
            liste.Columns.Add("TARIH", typeof(DateTime));
            liste.Columns.Add("BASLAMA_ZAMANI", typeof(DateTime));
            liste.Columns.Add("BITIS_ZAMANI", typeof(DateTime));
            liste.Columns.Add("YOLCULUK_SURESI", typeof(double));
            liste.Columns.Add("ILK_HAREKETE_KADAR_R", typeof(double));
            liste.Columns.Add("ILK_HAREKETTEN_DURANAKAR_R", typeof(double));
            liste.Columns.Add("DURDUKTAN_KONTAK_KAPATILANA_KADAR_R", typeof(double));
            liste.Columns.Add("EN_YUKSEK_HIZ", typeof(double));
            liste.Columns.Add("HIZ_LIMIT_UZERINDE_SEYIR_SURESI", typeof(double));
            liste.Columns.Add("YOLCULUK_UZUNLUGU", typeof(double));
            liste.Columns.Add("LOG_GUID_ID", typeof(String));
            liste.Columns.Add("LS_FIRMA_ID", typeof(int));
            liste.Columns.Add("IPTAL_TARIHI", typeof(DateTime));
            // RF_KART_ID is String, matching the message table column with the same name.
            liste.Columns.Add("RF_KART_ID", typeof(String));



            return liste;
        }
        /// <summary>
        /// SENSOR_DEGER is double here but Decimal in the message table, so copying a reading
        /// across converts it and can drop digits a double cannot hold. LS_FIRMA_ID is Int32, as in
        /// the alarm and kontak tables.
        /// </summary>
        public static DataTable GetOrtDataTable()
        {
            DataTable liste = new DataTable();
            liste.Columns.Add("TARIH", typeof(DateTime));
            liste.Columns.Add("SENSOR_ID", typeof(String));
            liste.Columns.Add("MODUL_ADI", typeof(String));
            liste.Columns.Add("SENSOR_ADI", typeof(String));
            liste.Columns.Add("SENSOR_DEGER", typeof(double));
            liste.Columns.Add("LS_FIRMA_ID", typeof(Int32));
            return liste;
        }
    }
}
