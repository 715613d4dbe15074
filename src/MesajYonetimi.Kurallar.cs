/*
 * Picks the alarm rules that apply to one message from the cached speed-limit table and passes
 * each rule to the checker for its alarm type. Also runs the per-message project handlers and
 * reloads the analog sensor table. CanGostergeBlogu holds one block id and offers match methods
 * over telltale code rows, one per status id of that block. The block id must be set before any of
 * them is used.
 */
using SocketAsyncServer.dormelia;
using System;
using System.Collections.Generic;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        /// <summary>
        /// Runs the driving-alarm rules of the message's device: its own rules, or the rules of
        /// its vehicle class that name no IMEI.
        /// </summary>
        private void getAlarmKontrol(MSJ msj)
        {
            try
            {
                // Argument 0 reads the table only on first use. A device-specific rule and a class
                // rule with an empty IMEI can both match, and then both run. A rule naming another
                // IMEI never applies, even when its class matches.
                List<ARAC_HIZ_LIMITLERI> kurallar = SABITLER.getAracHizLimitleri(0).FindAll(x => x.IMEI == msj.IMEI || (string.IsNullOrEmpty(x.IMEI) && x.ARAC_SINIFI == msj.ARAC_SINIFI));
                for (int i = 0; i < kurallar.Count; i++)
                {
                    // The match is a case-sensitive string comparison; any other alarm type is
                    // skipped without a log line.
                    switch (kurallar[i].ALARM_TIPI)
                    {
                        case "HIZ_IHLALI":
                            getAlarmHizKontrol(kurallar[i].HIZ_LIMITI, kurallar[i].SURE, msj);
                            break;
                        case "ANI_FREN":
                            // The brake and acceleration checks also take G_FORCE; the speed check
                            // does not.
                            getAlarmAniFrenKontrol(kurallar[i].HIZ_LIMITI, kurallar[i].SURE, kurallar[i].G_FORCE, msj);
                            break;
                        case "ANI_HIZLANMA":
                            getAlarmAniHizlanmaKontrol(kurallar[i].HIZ_LIMITI, kurallar[i].SURE, kurallar[i].G_FORCE, msj);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the lookup or from any checker ends the loop, so later rules
                // for this message are not checked.
                logYonetimi.logYaz("getAlarmKontrol hata oluştu... " + ex.Message);
            }
        }

        /// <summary>
        /// Per-device projects that take one message: environment monitoring and the work order
        /// history.
        /// </summary>
        private void GetProjeler(MSJ msj)
        {
            // Nothing is caught here: an exception thrown out of the first handler leaves the
            // second unrun and reaches the caller.
            getOrtamDenetimiOlaylar(msj);
            setIsmeriGecmisGuncelle(msj);
        }

        public void SetAnalogSensorTabloOlustur()
        {
            // Replaces the whole cached table. tabloOku logs a database error and returns what it
            // had read, so a failed read leaves a short or empty table in place.
            _analogSensorTablo = SABITLER.tabloOku<ANALOG_SENSOR_TABLO>("SELECT * FROM TRACING_DB.dbo.ANALOG_SENSOR_TABLO ORDER BY REFERANS");
        }
    }

    /// <summary>
    /// Finds the telltales of one FMS "FD7D" block. Byte 1 carries the block id and telltale 1,
    /// each later byte n the telltales 2n-2 (low bits) and 2n-1.
    /// </summary>
    internal class CanGostergeBlogu
    {
        public int _blokId;

        private bool Gosterge(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x, int statusId)
        {
            return x.BLOK_ID == _blokId && x.STATUS_ID == statusId;
        }

        public bool BlokVar(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return x.BLOK_ID == _blokId; }
        /// <summary>
        /// Telltale 1 is status 1. From telltale 2 on, telltale k is status 2k-1 and its Durum
        /// status is 2k-2; e.g. Gosterge3 is 5 and Gosterge3Durum is 4.
        /// </summary>
        public bool Gosterge1(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 1); }
        public bool Gosterge2Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 2); }
        public bool Gosterge2(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 3); }
        public bool Gosterge3Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 4); }
        public bool Gosterge3(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 5); }
        public bool Gosterge4Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 6); }
        public bool Gosterge4(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 7); }
        public bool Gosterge5Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 8); }
        public bool Gosterge5(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 9); }
        public bool Gosterge6Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 10); }
        public bool Gosterge6(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 11); }
        public bool Gosterge7Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 12); }
        public bool Gosterge7(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 13); }
        public bool Gosterge8Durum(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 14); }
        public bool Gosterge8(CAN_ARAC_EKRAN_GOSTERGE_KODLARI x) { return Gosterge(x, 15); }
    }
}
