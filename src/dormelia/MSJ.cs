/*
 * One mutable record per incoming message and the values derived from it: timestamps, position,
 * CAN_ readings, g-sensor values, TAKOGRAF_ objects with separate WEB_ string forms, DEPO_,
 * ROMORK_, SEN and BIO data, and display fields. Nullable members stay null until filled, while
 * plain int, double and bool members start at 0 or false, so on those a zero cannot be told apart
 * from a value never set. ShallowCopy is the only method and copies one level deep.
 */
using System;

namespace SocketAsyncServer.dormelia
{
    public class MSJ
    {
        /// <summary>
        /// GUN_ID is a plain int, so a message that never had it set reports 0.
        /// </summary>
        public int GUN_ID { get; set; }
        public string MESAJ_KODU { get; set; }
        public string IMEI { get; set; }
        /// <summary>
        /// Two independent nullable timestamps; neither is derived from or checked against the
        /// other in this class.
        /// </summary>
        public DateTime? TARIH_SAAT_SUNUCU { get; set; }
        public DateTime? TARIH_SAAT_CIHAZ { get; set; }
        public int? GPS_INDEX { get; set; }
        /// <summary>
        /// ENLEM and BOYLAM are double?, so a message without coordinates can carry null instead of
        /// 0; check HasValue before using them.
        /// </summary>
        public double? ENLEM { get; set; }
        public double? BOYLAM { get; set; }
        public string DURUM_BILGISI { get; set; }
        public int? UYDUDAN_HIZ { get; set; }
        public int? UYDUDAN_TOPLAM_KM { get; set; }
        public int? YON { get; set; }
        /// <summary>
        /// ARAC_ID and ARACLAR_ID are separate nullable ints; nothing here copies one into the
        /// other.
        /// </summary>
        public int? ARAC_ID { get; set; }
        public int? ARACLAR_ID { get; set; }
        public int? LS_FIRMA_ID { get; set; }
        public string PLAKA { get; set; }
        public string LOG_GUID_ID { get; set; }
        public string IP_ADRES { get; set; }
        public int? TUR_ID { get; set; }
        public int? GRUP_ID { get; set; }
        public int? MARKA_ID { get; set; }
        public int? MODEL_ID { get; set; }
        /// <summary>
        /// NABIZ_DEGER and SENSOR_DEGER are not nullable and start at 0.
        /// </summary>
        public int NABIZ_DEGER { get; set; }
        public double SENSOR_DEGER { get; set; }
        /// <summary>
        /// Each numeric CAN_ member is double? and stays null when not filled; the two CAN_ members
        /// after them are free strings.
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
        public double? CAN_ORTAM_SICAKLIGI { get; set; }
        public double? CAN_ORTALAMA_YAKIT_TUKETIMI { get; set; }
        public double? CAN_ANLIK_YAKIT_TUKETIMI { get; set; }
        public double? CAN_AKTIF_VITES { get; set; }
        public double? CAN_SECILEN_VITES { get; set; }
        public double? CAN_AKS_AGIRLIGI { get; set; }
        public double? CAN_TOPLAM_BRUT_AGIRLIGI { get; set; }
        public double? CAN_SERVISE_KALAN_MESAFE { get; set; }
        public string CAN_ARAC_GOSTERGE_UYARILARI { get; set; }
        public string CAN_ARAC_KAPILARI { get; set; }
        public int? UYDU_SAYISI { get; set; }
        public int? YUKSEKLIK { get; set; }
        /// <summary>
        /// G_X, G_Y and G_Z are nullable, while the six directional members below are plain ints
        /// starting at 0; nothing in this class derives one set from the other.
        /// </summary>
        public int? G_X { get; set; }
        public int? G_Y { get; set; }
        public int? G_Z { get; set; }
        public int G_Y_ONE { get; set; }
        public int G_Y_ARKAYA { get; set; }
        public int G_X_SOL { get; set; }
        public int G_X_SAG { get; set; }
        public int G_Z_YUKARI { get; set; }
        public int G_Z_ASSAGI { get; set; }
        public int? PIL_YUZDESI { get; set; }
        public string RF_KART_ID { get; set; }
        public string TAKOGRAF_SURUCU_NUMARASI { get; set; }
        public int? TAKOGRAF_HIZ { get; set; }
        /// <summary>
        /// Each TAKOGRAF_ member is a reference to its own object and is null on a new MSJ, and
        /// ShallowCopy shares these objects with the original. The WEB_TAKOGRAF_ strings further
        /// down are separate auto-properties, not computed from them.
        /// </summary>
        public TAKOGRAF_YON TAKOGRAF_YON { get; set; }
        public TAKOGRAF_PERFORMANS TAKOGRAF_PERFORMANS { get; set; }
        public TAKOGRAF_KULLANIM_HATA_BILGI TAKOGRAF_KULLANIM_HATA_BILGI { get; set; }
        public TAKOGRAF_ALARM TAKOGRAF_ALARM { get; set; }
        public TAKOGRAF_HIZ_IHLALI TAKOGRAF_HIZ_IHLALI { get; set; }
        public TAKOGRAF_ARAC_HAREKETI TAKOGRAF_ARAC_HAREKETI { get; set; }
        public TAKOGRAF_SURUCU_1_KART TAKOGRAF_SURUCU_1_KART { get; set; }
        public TAKOGRAF_SURUCU_1_SURUS_ANALIZI TAKOGRAF_SURUCU_1_SURUS_ANALIZI { get; set; }
        public SURUCU_1_CALISMA_DURUMU TAKOGRAF_SURUCU_1_CALISMA_DURUMU { get; set; }
        public TAKOGRAF_SURUCU_2_KART TAKOGRAF_SURUCU_2_KART { get; set; }
        public TAKOGRAF_SURUCU_2_SURUS_ANALIZI TAKOGRAF_SURUCU_2_SURUS_ANALIZI { get; set; }
        public SURUCU_2_CALISMA_DURUMU TAKOGRAF_SURUCU_2_CALISMA_DURUMU { get; set; }
        /// <summary>
        /// DURUMLAR, CIHAZ, ALM and KONTAK_ANALIZI are also references, null until assigned and
        /// shared by ShallowCopy.
        /// </summary>
        public MSJ_DURUMLAR DURUMLAR { get; set; }
        public CIHAZ_INFO CIHAZ { get; set; }
        public MSJ_ALM ALM { get; set; }
        public MSJ_KONTAK_ANALIZI KONTAK_ANALIZI { get; set; }
        /// <summary>
        /// WEB_SOKET_TARIH is a string kept apart from the DateTime? members; no conversion between
        /// them happens here.
        /// </summary>
        public string WEB_SOKET_TARIH { get; set; }
        public string WEB_TAKOGRAF_SURUCU_NUMARASI { get; set; }
        public int? WEB_TAKOGRAF_HIZ { get; set; }
        public string WEB_TAKOGRAF_YON { get; set; }
        public string WEB_TAKOGRAF_PERFORMANS { get; set; }
        public string WEB_TAKOGRAF_KULLANIM_HATA_BILGI { get; set; }
        public string WEB_TAKOGRAF_ALARM { get; set; }
        public string WEB_TAKOGRAF_HIZ_IHLALI { get; set; }
        public string WEB_TAKOGRAF_ARAC_HAREKETI { get; set; }
        public string WEB_TAKOGRAF_SURUCU_1_KART { get; set; }
        public string WEB_TAKOGRAF_SURUCU_1_SURUS_ANALIZI { get; set; }
        public string WEB_TAKOGRAF_SURUCU_1_CALISMA_DURUMU { get; set; }
        public string WEB_TAKOGRAF_SURUCU_2_KART { get; set; }
        public string WEB_TAKOGRAF_SURUCU_2_SURUS_ANALIZI { get; set; }
        public string WEB_TAKOGRAF_SURUCU_2_CALISMA_DURUMU { get; set; }
        public string RENK { get; set; }
        public string STATU_RENK { get; set; }
        public int YON_OK_HAREKET { get; set; }
        public int OKUL_SERVIS_TAKIP { get; set; }
        public string TRANSPARAN_DATA { get; set; }
        public string TRANSPARAN_DATA2 { get; set; }
        public string TRANSPARAN_DATA3 { get; set; }
        /// <summary>
        /// The DEPO_ members are plain numbers starting at 0; this class computes no relation
        /// between DEPO_MAX_VOLTAJ, DEPO_SEVIYE, DEPO_LT and DEPO_MAX_LT.
        /// </summary>
        public double DEPO_MAX_VOLTAJ { get; set; }
        public int DEPO_LT { get; set; }
        public int DEPO_SEVIYE { get; set; }
        public int DEPO_MAX_LT { get; set; }
        public int KAYIT_ZAMAN { get; set; }
        /// <summary>
        /// These six nullable times are each set on their own; this class neither fills nor clears
        /// any of them.
        /// </summary>
        public DateTime? DURAKLAMA_BASLANGIC_TARIHI { get; set; }
        public DateTime? GERI_MANEVRA_BASLANGIC_TARIHI { get; set; }
        public DateTime? DURAKLAMA_BASLANGIC_TARIHI_DVR { get; set; }
        public DateTime? GERI_MANEVRA_BASLANGIC_TARIHI_DVR { get; set; }
        public DateTime? SON_DURAKLAMA_BILDIRIM_TARIHI { get; set; }
        public DateTime? SON_GERI_MANEVRA_BILDIRIM_TARIHI { get; set; }
        public string SENSOR_ID { get; set; }
        public DateTime? DVR_ZAMANI { get; set; }
        public int ISI_TAKIP { get; set; }
        public int LT_TAKIP { get; set; }
        public string IMSI { get; set; }
        public string GSM { get; set; }
        public string BIO { get; set; }            //röle çıkışlarının bilgisidir
        public string BIO_ACIKLAMALAR { get; set; }//röle çıkışlarının bilgisidir
        public string SEN { get; set; }  //modüllerden gelen input bilgileridir
        public string SEN_ACIKLAMALAR { get; set; } //modüllerden gelen input bilgileridir
        public bool KAYIT_KONTROL { get; set; }
        public string ROMORK_KODU { get; set; }
        public string ROMORK_PLAKA { get; set; }
        public int POMPA_MIKSER { get; set; }
        /// <summary>
        /// POMPA_MIKSER_LIST and ORT_DATA are arrays, so after ShallowCopy both objects point at
        /// the same array and a changed element shows in each.
        /// </summary>
        public POMPA_MIKSER_DATA[] POMPA_MIKSER_LIST { get; set; }
        public string ROMORK_ISI { get; set; }
        public int ROMORK_ISI_KONTROL { get; set; }
        public string BESLEME_VOLTAJ { get; set; }
        public ORTAM_DENETIMI_SENSOR_DATA[] ORT_DATA { get; set; } //BütünOrtamDenetimi
        public string ATS_LOG { get; set; }
        public int GPS_VARMI { get; set; }
        public bool SIL { get; set; }
        public double ANALOG1 { get; set; }
        public double ANALOG2 { get; set; }
        public string SIPARIS_ID { get; set; }
        public int ARAC_SINIFI { get; set; }
        public string ADRES { get; set; }
        public string HIZ_LOG { get; set; }

        public string SURUCU_ISIM { get; set; }
        public string SURUCU_TELEFON { get; set; }


        /// <summary>
        /// MemberwiseClone gives the copy its own ints, doubles, bools, nullables and DateTimes,
        /// and because strings are immutable, reassigning a string on the copy leaves the original
        /// alone. Every class-typed member and array is the same instance in both, so when the
        /// original must stay as it was, assign a new object on the copy rather than mutating the
        /// shared one.
        /// </summary>
        public MSJ ShallowCopy() //referansısız (Nesnenin Bütün Özelliklerini Kopyalar)
        {
            return (MSJ)this.MemberwiseClone();//nesnenin bütün değerlerini kopyalar MemberwiseClone
        }
    }
}
