/*
 * Turns one raw text message from a tracking device into a dormelia.MSJ, or into null when the
 * message is rejected, choosing the parser by the first one to three characters. Texts starting
 * with C carry ';'-separated fields for an environment reading, a position report or a trailer and
 * tank report; & carries a pulse value; a set of @ codes are answers to device programming; @C, @P
 * and @L are device info, a bare message and a fixed-width hex location record followed by chained
 * extension blocks. Most branches pass the built message through getMsjAracDetay and return null
 * when it does, and some also call GetProjeler and getAlarmKontrol. The trailer and tank branch
 * writes temperature, tank and trailer values onto a shared GelenSocketInfo entry in
 * SABITLER._sockets, and the @L branch later copies those values, from the entry it finds by IMEI,
 * into each location message. Every exception is swallowed and becomes null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Data.SqlClient;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
        /// <summary>
        /// Returns a filled message, a bare "PRG" marker, or null. A null msj throws at msj.Length,
        /// and a text shorter than three characters throws in ToString(0, 3); both end in the outer
        /// catch and give null. Besides its result, the method can send on device sockets, call
        /// sendIoSoket, update a database table and change lists held in dormelia.SABITLER, so a
        /// caller that ignores the result still triggers those effects.
        /// </summary>
        public dormelia.MSJ mesajCozumle(string msj)
        {
            StringBuilder _sbuf;
            try
            {
                _sbuf = new StringBuilder(msj, msj.Length);
                // Only reached for a non-null msj; an empty text returns here before any prefix is
                // cut.
                if (_sbuf.Length == 0)
                {
                    return null;
                }

                // The one-, two- and three-character prefixes are cut once and then compared in
                // the order below. The order matters: "@CX" and "@PX" also start with "@C" and
                // "@P", but the programming-answer branch tests them first, so only other "@C" and
                // "@P" texts reach the device-info and bare-message branches. Likewise, any text
                // whose first character is "C" is taken by the first branch, whatever follows.
                string _cihazTipi = _sbuf.ToString(0, 1);
                string _mesajTipi2 = _sbuf.ToString(0, 2);
                string _mesajTipi = _sbuf.ToString(0, 3);
                if (_cihazTipi == "C") //MIROLOR
                {
                    dormelia.MSJ _msj = new dormelia.MSJ();
                    // Fields are ';'-separated, and field 1 names the record kind. An index past
                    // the end of the split throws and, through the outer catch, yields null.
                    string[] _dataSp = msj.Split(';');
                    if (_dataSp[1] == "ORT") //Ortam Sensörü
                    {
                        if (dormelia.SABITLER.parsDouble(_dataSp[3]) != null)
                        {
                            string _imei = _dataSp[2];
                            double _deger = Convert.ToDouble(_dataSp[3].Replace('.', ','));
                            // The IMEI is field 2 taken whole, not cut to 15 characters as in the
                            // @ branches; any non-numeric value rejects the message.
                            if (!dormelia.SABITLER.IsNumeric(_imei))
                            {
                                return null;
                            }
                            // Field 4 must be exactly "@", the end marker of the record; fields
                            // after it are ignored.
                            if (_dataSp[4] != "@")
                            {
                                return null;
                            }
                            _msj.MESAJ_KODU = "CREA_ORT";
                            _msj.TARIH_SAAT_SUNUCU = DateTime.Now;
                            _msj.IMEI = _imei;
                            _msj.SENSOR_DEGER = _deger;
                            // CEVIRIM_DISI_VERI is fixed at 0 here, while the @L branch reads the
                            // same flag from status bit 19.
                            _msj.DURUMLAR = new dormelia.MSJ_DURUMLAR() { CEVIRIM_DISI_VERI = 0 };
                            // getMsjAracDetay runs twice. The first call is a gate that rejects
                            // the message when it returns null. The second runs after GetProjeler
                            // has worked on _msj itself, and only its result is returned.
                            if (getMsjAracDetay(_msj) == null)
                            {
                                return null;
                            }
                            GetProjeler(_msj);
                            return getMsjAracDetay(_msj);
                        }
                    }
                    else if (_dataSp[1] == "ATS")
                    {
                        // Field 2 is the IMEI and field 3 carries '#'-separated values; unlike
                        // ORT, no numeric IMEI check is made here.
                        string _imei = _dataSp[2];
                        // Expected order inside field 3: latitude, longitude, ignition, input 1,
                        // speed, satellite count, an item that is never read, and a date-time at
                        // index 7. Fewer than eight items throws and ends in null.
                        string[] _datas = _dataSp[3].Split('#');
                        if (_dataSp[4] != "@")
                        {
                            return null;
                        }
                        _msj.MESAJ_KODU = "CREA_ATS";
                        _msj.TARIH_SAAT_SUNUCU = DateTime.Now;
                        // Coordinates use the same '.'-to-',' swap as the ORT reading, so they
                        // depend on the current culture in the same way.
                        _msj.ENLEM = Convert.ToDouble(_datas[0].Replace('.', ','));
                        _msj.BOYLAM = Convert.ToDouble(_datas[1].Replace('.', ','));
                        _msj.IMEI = _imei;
                        // Ignition is copied as sent, while input 1 is inverted: a raw 1 gives
                        // GIRIS_1 = 0, and any other number, such as 0 or 2, gives 1.
                        _msj.DURUMLAR = new dormelia.MSJ_DURUMLAR() { CEVIRIM_DISI_VERI = 0, KONTAK = Convert.ToInt32(_datas[2]), GIRIS_1=(Convert.ToInt32(_datas[3])==1 ? 0:1) };
                        // Speed and satellite count must be whole numbers; a text such as "12.5"
                        // makes Convert.ToInt32 throw, and the message is dropped.
                        _msj.UYDUDAN_HIZ = Convert.ToInt32(_datas[4]);
                        _msj.UYDU_SAYISI = Convert.ToInt32(_datas[5]);
                        // Direction is fixed at 0 because this record carries none.
                        _msj.YON = 0;
                        // Convert.ToDateTime parses item 7 with the current culture; a text it
                        // cannot read throws, and the message is dropped.
                        _msj.DVR_ZAMANI = Convert.ToDateTime(_datas[7]);
                        // Here getMsjAracDetay is called once, and GetProjeler works on the
                        // returned object, which is also what the method returns.
                        dormelia.MSJ _cozumle = getMsjAracDetay(_msj);
                        if (_cozumle == null)
                        {
                            return null;
                        }
                        GetProjeler(_cozumle);
                        return _cozumle;
                    }
                    else if (_dataSp[1] == "ATO")
                    {
                        // Rows collected here become ORT_DATA: one per configured sensor or
                        // digital input found below, so the array can be empty.
                        List<dormelia.ORTAM_DENETIMI_SENSOR_DATA> _ortDatas = new List<dormelia.ORTAM_DENETIMI_SENSOR_DATA>();
                        // The ATO record needs thirteen fields with "@" last. A shorter split
                        // throws on this index before the log line and returns null through the
                        // outer catch, while a wrong marker is logged as "@ yok".
                        if (_dataSp[12] != "@")
                        {
                            logYonetimi.logYaz("@ yok");
                            return null;
                        }
                        string _imei = _dataSp[2];
                        _msj.IMEI = _imei;
                        // BIO starts as 64 '0' characters; only positions 0 and 1 are later set
                        // through SetBIO.
                        _msj.BIO = "0000000000000000000000000000000000000000000000000000000000000000";
                        _msj.MESAJ_KODU = "ATO";
                        // The plate is set to the IMEI because the record carries no plate of its
                        // own.
                        _msj.PLAKA = _imei;

                        // The sensor list is read once and reused for the sensor rows further
                        // down; a null list skips both the description text and those rows.
                        List<dormelia.ARAC_SEN> _arac_senler = dormelia.SABITLER.getAracSen(0);
                        if (_arac_senler != null)
                        {
                            List<dormelia.ARAC_SEN> _senlers = _arac_senler.FindAll(x => x.IMEI == _msj.IMEI);
                            if (_senlers != null && _senlers.Count > 0)
                            {
                                if (_senlers != null && _senlers.Count > 0)
                                {
                                    for (int i = 0; i < _senlers.Count; i++)
                                    {
                                        // Builds "NO,TIPI,ADI" for each sensor of this IMEI and
                                        // joins them with ';'. For two sensors numbered 0 and 4
                                        // the result looks like "0,a,b;4,c,d". The separator is
                                        // added only once the text is non-empty, so no leading ';'
                                        // appears.
                                        _msj.SEN_ACIKLAMALAR = _msj.SEN_ACIKLAMALAR + (!string.IsNullOrEmpty(_msj.SEN_ACIKLAMALAR) ? ";" : "") + _senlers[i].NO + "," + _senlers[i].TIPI + "," + _senlers[i].ADI;
                                    }
                                }
                            }
                        }

                        // The device is matched by CIHAZ_ID equal to the IMEI. A missing device
                        // skips the litre conversion, the socket update and every ORT_DATA row.
                        dormelia.CIHAZLAR _cihazlar = dormelia.SABITLER.getCihazlar(0).Find(x => x.CIHAZ_ID == _imei);
                        string _voltaj = "";
                        // Litres = full litres × voltage / full voltage, rounded by Math.Round
                        // with its default to-even rule. For example, a 600 L tank that is full at
                        // 10 V and reads 5.5 gives 330, while an exact 2.5 would become 2. The
                        // rounded value is kept as text in _voltaj.
                        if (_cihazlar != null && _cihazlar.FULL_DEPO_VOLTAJ > 0 && _cihazlar.FULL_DEPO_LT > 0)
                        {
                            double _aracVlt = Convert.ToDouble(_dataSp[7].Replace('.', ','));
                            double _aracLt = (_cihazlar.FULL_DEPO_LT * _aracVlt) / _cihazlar.FULL_DEPO_VOLTAJ;
                            double _aracLtYuvarlanmis = Math.Round(_aracLt, 0);
                            _voltaj = _aracLtYuvarlanmis.ToString();
                        }
                        else
                        {
                            // Without both calibration values, _voltaj holds field 7 as sent, so
                            // its later uses see a raw reading instead of litres.
                            _voltaj = _dataSp[7];
                        }
                        if (_cihazlar != null)
                        {
                            // The shared socket entry is found by the device's plate. The @L
                            // branch later reads these same values back from an entry found by
                            // IMEI and copies them into location messages.
                            dormelia.GelenSocketInfo _si = dormelia.SABITLER._sockets.Find(x => x.PLAKA == _cihazlar.PLAKA);
                            if (_si != null)
                            {
                                double _cr8Sicaklik = Convert.ToDouble(_dataSp[3].Replace('.', ','));
                                // Only temperatures from -100 to 100 are stored, and
                                // ROMORK_ISI_KONTROL is raised only together with a stored value;
                                // an out-of-range reading leaves the previous value in place.
                                if (_cr8Sicaklik >= -100 && _cr8Sicaklik <= 100)
                                {
                                    _si.ROMORK_SICAKLIK = _cr8Sicaklik;
                                    _si.ROMORK_ISI_KONTROL = 1;
                                }

                                // The percentage reads field 7 as a voltage again, independent of
                                // the litre text held in _voltaj.
                                double _dVlt = Convert.ToDouble(_dataSp[7].Replace('.', ','));

                                // Tank percentage = 100 × voltage / full voltage. For example, 5 V
                                // of 10 V gives 50. Only results from 0 to 100 are stored, none
                                // without a full voltage.
                                double _cr8DepoSeviye = _cihazlar.FULL_DEPO_VOLTAJ > 0 ? (100 * _dVlt) / _cihazlar.FULL_DEPO_VOLTAJ : -1;
                                // The -1 marker for a missing full voltage rounds to -1 and is
                                // filtered out by the range test below.
                                int _depo = Convert.ToInt32(Math.Round(_cr8DepoSeviye, 0));

                                if (_depo >= 0 && _depo <= 100)
                                {
                                    _si.DEPO_SEVIYE = _depo;
                                }

                                // parsInt reads _voltaj, which holds litres when both calibration
                                // values exist. A null result fails both comparisons, so DEPO_LT
                                // keeps its previous value, as it does for results outside 0 to
                                // 700.
                                int? _cr8DepoLt = dormelia.SABITLER.parsInt(_voltaj);
                                if (_cihazlar != null && _cihazlar.FULL_DEPO_VOLTAJ > 0 && _cr8DepoLt >= 0 && _cr8DepoLt <= 700)
                                {
                                    _si.DEPO_LT = _cr8DepoLt.Value;
                                }

                                // Field 11 is a trailer code. Only a code found in the trailer
                                // list updates the socket's trailer code and plate, so an unknown
                                // code keeps the previous trailer.
                                dormelia.ROMORK _cr8Romork = dormelia.SABITLER.getRomorklar(0).Find(x => x.KODU == _dataSp[11]);
                                if (_cr8Romork != null)
                                {
                                    _si.ROMORK_KODU = _dataSp[11];
                                    _si.ROMORK_PLAKA = _cr8Romork.PLAKA;
                                }

                                // The raw ATO text is kept on the socket entry's own MSJ object.
                                // If that object is null, this assignment throws and the parse
                                // ends in null.
                                _si.MSJ.TRANSPARAN_DATA = msj;
                            }
                        }
                        // SEN lists fields 3 to 6 and then _voltaj, separated by ';'. The
                        // replacement below turns any ',' decimal separator back into '.', so
                        // "5,5" becomes "5.5".
                        _msj.SEN = _dataSp[3] + ";" + _dataSp[4] + ";" + _dataSp[5] + ";" + _dataSp[6] + ";" + _voltaj;
                        _msj.SEN = _msj.SEN.Replace(',', '.');

                        // Digital-input definitions for this IMEI are read the same way as the
                        // sensors, producing "IO_NO,TIPI,ADI" entries joined with ';'.
                        List<dormelia.ARAC_BIO> _arac_bioler = dormelia.SABITLER.getAracBio(0);
                        if (_arac_bioler != null)
                        {
                            List<dormelia.ARAC_BIO> _biolers = _arac_bioler.FindAll(x => x.IMEI == _msj.IMEI);
                            if (_biolers != null && _biolers.Count > 0)
                            {
                                for (int i = 0; i < _biolers.Count; i++)
                                {
                                    _msj.BIO_ACIKLAMALAR = _msj.BIO_ACIKLAMALAR + (!string.IsNullOrEmpty(_msj.BIO_ACIKLAMALAR) ? ";" : "") + _biolers[i].IO_NO + "," + _biolers[i].TIPI + "," + _biolers[i].ADI;
                                }
                            }
                        }

                        // Position 0 gets field 8 inverted ("0" becomes "1", and any other text
                        // becomes "0"), while position 1 gets field 9 as sent. The input row for
                        // IO 0 below uses the same inversion.
                        _msj.BIO = dormelia.SABITLER.SetBIO(_msj.BIO, 0, _dataSp[8] == "0" ? "1" : "0"); //Tablo kısmı
                        _msj.BIO = dormelia.SABITLER.SetBIO(_msj.BIO, 1, _dataSp[9]); //Tablo kısmı

                        // ortam sensör

                        if (_arac_senler != null && _cihazlar != null)
                        {
                            // Sensor number 0 reports field 3, and number 4 reports _voltaj.
                            // SENSOR_ID is "SEN" plus the sensor ID padded to twelve digits, so ID
                            // 42 gives "SEN000000000042"; the input rows use the same pattern with
                            // "BIO".
                            dormelia.ARAC_SEN _sen0 = _arac_senler.Find(x => x.NO == 0 && x.IMEI == _msj.IMEI);
                            if (_sen0 != null && !string.IsNullOrEmpty(_dataSp[3]))
                            {
                                _ortDatas.Add(new dormelia.ORTAM_DENETIMI_SENSOR_DATA()
                                {
                                    LS_FIRMA_ID = _sen0.LS_FIRMA_ID,
                                    MODUL_ADI = _cihazlar.PLAKA,
                                    SENSOR_ADI = _sen0.ADI,
                                    SENSOR_DEGER = Convert.ToDouble(_dataSp[3].Replace('.', ',')),
                                    SENSOR_ID = "SEN" + string.Format("{0:000000000000}", _sen0.ID),
                                    TARIH = DateTime.Now,
                                    KAYIT_SURESI = _sen0.KAYIT_SURESI
                                });
                            }

                            dormelia.ARAC_SEN _sen4 = _arac_senler.Find(x => x.NO == 4 && x.IMEI == _msj.IMEI);
                            if (_sen4 != null && !string.IsNullOrEmpty(_voltaj))
                            {
                                _ortDatas.Add(new dormelia.ORTAM_DENETIMI_SENSOR_DATA()
                                {
                                    LS_FIRMA_ID = _sen4.LS_FIRMA_ID,
                                    MODUL_ADI = _cihazlar.PLAKA,
                                    SENSOR_ADI = _sen4.ADI,
                                    SENSOR_DEGER = Convert.ToDouble(_voltaj.Replace('.', ',')),
                                    SENSOR_ID = "SEN" + string.Format("{0:000000000000}", _sen4.ID),
                                    TARIH = DateTime.Now,
                                    KAYIT_SURESI = _sen4.KAYIT_SURESI
                                });
                            }
                        }

                        // ortam bio

                        if (_arac_bioler != null && _cihazlar != null)
                        {
                            // Input 0 is added whenever it is defined, using the inverted field 8;
                            // input 1 is added only when field 9 is non-empty.
                            dormelia.ARAC_BIO _bio0 = _arac_bioler.Find(x => x.IO_NO == 0 && x.IMEI == _msj.IMEI);
                            if (_bio0 != null)
                            {
                                _ortDatas.Add(new dormelia.ORTAM_DENETIMI_SENSOR_DATA()
                                {
                                    LS_FIRMA_ID = _bio0.LS_FIRMA_ID,
                                    MODUL_ADI = _cihazlar.PLAKA,
                                    SENSOR_ADI = _bio0.ADI,
                                    SENSOR_DEGER = Convert.ToDouble(_dataSp[8] == "0" ? "1" : "0"),
                                    SENSOR_ID = "BIO" + string.Format("{0:000000000000}", _bio0.ID),
                                    TARIH = DateTime.Now,
                                    KAYIT_SURESI = _bio0.KAYIT_SURESI
                                });
                            }

                            dormelia.ARAC_BIO _bio1 = _arac_bioler.Find(x => x.IO_NO == 1 && x.IMEI == _msj.IMEI);
                            if (_bio1 != null && !string.IsNullOrEmpty(_dataSp[9]))
                            {
                                _ortDatas.Add(new dormelia.ORTAM_DENETIMI_SENSOR_DATA()
                                {
                                    LS_FIRMA_ID = _bio1.LS_FIRMA_ID,
                                    MODUL_ADI = _cihazlar.PLAKA,
                                    SENSOR_ADI = _bio1.ADI,
                                    SENSOR_DEGER = Convert.ToDouble(_dataSp[9]),
                                    SENSOR_ID = "BIO" + string.Format("{0:000000000000}", _bio1.ID),
                                    TARIH = DateTime.Now,
                                    KAYIT_SURESI = _bio1.KAYIT_SURESI
                                });
                            }
                        }

                        // The rows are turned into an array so that they travel inside the
                        // serialized message.
                        _msj.ORT_DATA = _ortDatas.ToArray();
                        // WEB_SOKET_TARIH is text, not a DateTime, so the serializer writes it in
                        // this day-first form.
                        _msj.WEB_SOKET_TARIH = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

                        JavaScriptSerializer _jSerializer = new JavaScriptSerializer();
                        string _jsonData = _jSerializer.Serialize(_msj);

                        // The whole message, including ORT_DATA, goes through sendIoSoket on the
                        // "ort" channel before the device gets its reply.
                        sendIoSoket(_jsonData, "ort");

                        // The reply goes to an entry found by IMEI whose socket reports Connected;
                        // if no entry matches, no reply is sent.
                        dormelia.GelenSocketInfo _soket = dormelia.SABITLER._sockets.Find(x => x.IMEI == _msj.IMEI && x.SOCKET.Connected);
                        if (_soket != null)
                        {
                            try
                            {
                                // A failed send is ignored, so the message already built is still
                                // returned.
                                _soket.SOCKET.Send(Encoding.UTF8.GetBytes("ok"));
                            }
                            catch { }
                        }


                        // This branch returns _msj directly; getMsjAracDetay, GetProjeler and
                        // getAlarmKontrol are not applied to ATO records.
                        return _msj;
                    }
                    // Reached for any unknown record kind, and for an ORT record whose value
                    // parsDouble rejects.
                    _sbuf = null;
                    return null;
                }
                else if (_cihazTipi == "&")  //NABIZ
                {
                    dormelia.MSJ _msj = new dormelia.MSJ();
                    string[] _dataSp = msj.Split(';');
                    // Field 2 is cut to its first 15 characters; a shorter field throws and gives
                    // null.
                    string _gelenIMEI = _dataSp[2].Substring(0, 15);
                    if (!dormelia.SABITLER.IsNumeric(_gelenIMEI))
                    {
                        return null;
                    }
                    _msj.MESAJ_KODU = "CREA_NAB";
                    _msj.IMEI = _gelenIMEI;
                    _msj.TARIH_SAAT_SUNUCU = DateTime.Now;
                    // The pulse value is field 4 read as an integer.
                    _msj.NABIZ_DEGER = Convert.ToInt32(_dataSp[4]);
                    _msj.DURUMLAR = new dormelia.MSJ_DURUMLAR() { CEVIRIM_DISI_VERI = 0 };
                    _sbuf = null;

                    // No GetProjeler call is made here, unlike the ORT and ATS records.
                    dormelia.MSJ _cozumle = getMsjAracDetay(_msj);
                    if (_cozumle == null)
                    {
                        return null;
                    }
                    return _cozumle;
                }

                else if (_mesajTipi == "@HX" || _mesajTipi2 == "@T" || _mesajTipi == "@PX" || _mesajTipi == "@DW" || _mesajTipi == "@OX" || _mesajTipi == "@CX" || _mesajTipi == "@ID" || _mesajTipi == "@GM")
                {
                    // The first 15 characters of field 1 are the IMEI; this branch makes no
                    // numeric check.
                    string[] _dataSp = msj.Split(';');
                    string _gelenIMEI = _dataSp[1].Substring(0, 15);

                    // Every programming answer is logged except those starting with "@T".
                    if (_mesajTipi2 != "@T")
                    {
                        logYonetimi.logYaz(msj);
                    }

                    // Project rows for this IMEI are walked one by one; only the buzzer project
                    // case acts, and only on "@ID" answers.
                    List<dormelia.ARAC_PROJELER> _araclar = dormelia.SABITLER.getAracProjeler(0);
                    if (_araclar != null && _araclar.Count > 0)
                    {
                        List<dormelia.ARAC_PROJELER> _aracProjeler = _araclar.FindAll(x => x.IMEI == _gelenIMEI);
                        if (_aracProjeler != null && _aracProjeler.Count > 0)
                        {
                            for (int i = 0; i < _aracProjeler.Count; i++)
                            {
                                switch (_aracProjeler[i].PROJE)
                                {
                                    case "LORBEVO_BUZZER":
                                        // Field 2 of an "@ID" answer reports the buzzer state:
                                        // "10" and "11" each push a notification, and any other
                                        // value does nothing.
                                        if (_dataSp[0] == "@ID")
                                        {
                                            if (_dataSp[2]=="10")
                                            {
                                                dormelia.GelenSocketInfo _soket = dormelia.SABITLER._sockets.Find(x => x.IMEI == _gelenIMEI);
                                                if (_soket != null)
                                                {
                                                    // The notification text has the form plate;0;plate -
                                                    // message;flag, with flag 0 here and 1 for the
                                                    // ringing state, sent on the "NOTI_CLI" channel. No
                                                    // notification is sent when no socket entry has this
                                                    // IMEI.
                                                    sendIoSoket(_soket.PLAKA + ";0;" + _soket.PLAKA + " - Buzzer Kapatıldı." + ";0", "NOTI_CLI");
                                                }
                                            }
                                            else if (_dataSp[2] == "11")
                                            {
                                                dormelia.GelenSocketInfo _soket = dormelia.SABITLER._sockets.Find(x => x.IMEI == _gelenIMEI);
                                                if (_soket != null)
                                                {
                                                    sendIoSoket(_soket.PLAKA + ";0;" + _soket.PLAKA + " - Buzzer Çalıyor." + ";1", "NOTI_CLI");
                                                }
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // The check code is every field from index 2 on, joined again with ';'. For
                    // "@ID;123456789012345;10;A" it is "10;A"; when the split has only two fields,
                    // it stays empty.
                    string _dogrulamaKodu = "";
                    for (int i = 0; i < _dataSp.Length; i++)
                    {
                        if (i >= 2)
                        {
                            _dogrulamaKodu += (i == 2 ? "" : ";") + _dataSp[i];
                        }
                    }

                    using (SqlConnection _conn = new SqlConnection(dormelia.SABITLER.ConnectionStrMirolorDevice))
                    {
                        // A row matches when the check code starts with its PROGRAM_KONTROL. SQL
                        // Server's SUBSTRING counts from 1, so a start of 0 with length len + 1
                        // returns the first len characters. For a PROGRAM_KONTROL of "10;A"
                        // (length 4) it compares SUBSTRING(code, 0, 5), which is the first four
                        // characters. Every matching row for the IMEI gets the answer, fresh
                        // timestamps and its attempt count raised by one, with NULL counted as 0.
                        using (SqlCommand _cmd = new SqlCommand(@"
                        update MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC set CEVAP_TARIHI = GETDATE(), PROGRAM_CEVAP = @PROGRAM_CEVAP, SONUC_TARIHI = GETDATE(),
                        CEVAP_DENEME_TARIHI = GETDATE(), CEVAP_DENEME_SAYISI = isnull(CEVAP_DENEME_SAYISI,0) + 1
                        where MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC.IMEI = @IMEI
                        and MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC.PROGRAM_KONTROL = SUBSTRING(@DOGRULAMA_KODU,0, len(MIROLOR_DEVICE.dbo.ATS_PROGRAM_SONUC.PROGRAM_KONTROL) + 1)
                        ", _conn))
                        {
                            // The raw message is stored as the answer, while the check code and
                            // the IMEI decide which rows match.
                            _cmd.Parameters.Add(new SqlParameter("@PROGRAM_CEVAP", msj));
                            _cmd.Parameters.Add(new SqlParameter("@DOGRULAMA_KODU", _dogrulamaKodu));
                            _cmd.Parameters.Add(new SqlParameter("@IMEI", _gelenIMEI));
                            _conn.Open();
                            _cmd.ExecuteNonQuery();
                        }
                        _conn.Close();
                    }

                    // Every pending entry for this IMEI is removed from _programtakip, whether or
                    // not the update matched a row.
                    dormelia.SABITLER._programtakip.RemoveAll(x => x.IMEI == _gelenIMEI);


                    // The raw answer is forwarded on the "uzakprogram" channel only when the IMEI
                    // equals atsProgramlamaImei, wrapped as an object with TUR "PRG" and
                    // serialized with JavaScriptSerializer.
                    if (!string.IsNullOrEmpty(dormelia.SABITLER.atsProgramlamaImei))
                    {

                        if (dormelia.SABITLER.atsProgramlamaImei == _gelenIMEI)
                        {
                          
                            dormelia.ATS_PROGRAMLAMA_DB _atsProgramlama = new dormelia.ATS_PROGRAMLAMA_DB();
                            _atsProgramlama.TUR = "PRG";
                            _atsProgramlama.PROGRAM_SONUC = msj;

                            JavaScriptSerializer _jSerializer = new JavaScriptSerializer();
                            string _jsonData = _jSerializer.Serialize(_atsProgramlama);

                            sendIoSoket(_jsonData, "uzakprogram");

                        }
                    }
                    // The returned object carries only MESAJ_KODU "PRG", with no IMEI or position.
                    return new dormelia.MSJ() { MESAJ_KODU = "PRG" };
                }
                else if (_mesajTipi2 == "@C")
                {
                    dormelia.MSJ _msj = new dormelia.MSJ();
                    string[] _dataSp = msj.Split(';');
                    // Field 1 is cut to the IMEI, field 3 must be numeric, and fields 2 and 4 may
                    // hold at most 20 characters each; any failed check returns null before the
                    // lookup.
                    string _gelenIMEI = _dataSp[1].Substring(0, 15);
                    if (!dormelia.SABITLER.IsNumeric(_gelenIMEI))
                    {
                        return null;
                    }
                    if (!dormelia.SABITLER.IsNumeric(_dataSp[3]))
                    {
                        return null;
                    }
                    if (_dataSp[2].Length > 20)
                    {
                        return null;
                    }
                    if (_dataSp[4].Length > 20)
                    {
                        return null;
                    }
                    _msj.MESAJ_KODU = "C";
                    _msj.IMEI = _gelenIMEI;
                    _msj.TARIH_SAAT_SUNUCU = DateTime.Now;
                    // Fields 2, 3 and 4 become the model number, IMSI and version.
                    _msj.CIHAZ = new dormelia.CIHAZ_INFO() { MODEL_NO = _dataSp[2], IMSI = _dataSp[3], VERSIYON = _dataSp[4], };
                    dormelia.MSJ _cozumle = getMsjAracDetay(_msj);
                    if (_cozumle == null)
                    {
                        return null;
                    }
                    // The raw text is kept in ATS_LOG on the looked-up result, not on _msj.
                    _cozumle.ATS_LOG = msj;
                    return _cozumle;
                }
                else if (_mesajTipi2 == "@P")
                {
                    dormelia.MSJ _msj = new dormelia.MSJ();
                    string[] _dataSp = msj.Split(';');
                    string _gelenIMEI = _dataSp[1].Substring(0, 15);
                    if (!dormelia.SABITLER.IsNumeric(_gelenIMEI))
                    {
                        return null;
                    }
                    _msj.MESAJ_KODU = "P";
                    _msj.IMEI = _gelenIMEI;
                    _msj.TARIH_SAAT_SUNUCU = DateTime.Now;
                    // This record carries no device time, so TARIH_SAAT_CIHAZ is cleared and only
                    // the IMEI and server time are set.
                    _msj.TARIH_SAAT_CIHAZ = null;
                    dormelia.MSJ _cozumle = getMsjAracDetay(_msj);
                    if (_cozumle == null)
                    {
                        return null;
                    }
                    _cozumle.ATS_LOG = msj;
                    return _cozumle;
                }
                else if (_mesajTipi2 == "@L")
                {
                    // The payload starts at character 22 and ends one character before the end of
                    // the text. A 100-character message gives 77 characters, covering positions 22
                    // to 98. A message of fewer than 23 characters gives a negative length, which
                    // makes the cut below throw and the parse return null.
                    int? _mesajLength = _sbuf.Length - 23; //tektaş library min 0 verdiği için 
                    if (_mesajLength == null)
                    {
                        return null;
                    }
                    // Every position used from here on is relative to this payload, so payload
                    // position 0 is message position 22.
                    StringBuilder _sb = new StringBuilder(_sbuf.ToString(22, _mesajLength.Value), _mesajLength.Value);
                    dormelia.MSJ _msj = new dormelia.MSJ();
                    _msj.UYDU_SAYISI = 0;
                    // The IMEI comes from message positions 5 to 19, outside the payload.
                    _msj.IMEI = _sbuf.ToString(5, 15);
                    if (!dormelia.SABITLER.IsNumeric(_msj.IMEI))
                    {
                        return null;
                    }
                    _msj.BIO = "0000000000000000000000000000000000000000000000000000000000000000";
                    // Payload positions 0 to 11 hold day, month, two-digit year, hour, minute and
                    // second, two characters each. They are rebuilt as "20yy.MM.dd HH:mm:ss",
                    // which fixes the century at 20, and a text that parsDatetime rejects returns
                    // null.
                    _msj.TARIH_SAAT_CIHAZ = dormelia.SABITLER.parsDatetime("20" + _sb.ToString(4, 2) + "." + _sb.ToString(2, 2) + "." + _sb.ToString(0, 2) + " " + _sb.ToString(6, 2) + ":" + _sb.ToString(8, 2) + ":" + _sb.ToString(10, 2));
                    if (_msj.TARIH_SAAT_CIHAZ == null)
                    {
                        return null;
                    }
                    // The device time is shifted forward by three hours before it is stored.
                    _msj.TARIH_SAAT_CIHAZ = _msj.TARIH_SAAT_CIHAZ.Value.AddHours(3);
                    _msj.MESAJ_KODU = "L";
                    _msj.TARIH_SAAT_SUNUCU = DateTime.Now;
                    // Payload position 12 is a single GPS index digit; a non-numeric character
                    // returns null.
                    _msj.GPS_INDEX = dormelia.SABITLER.parsInt(_sb.ToString(12, 1));
                    if (_msj.GPS_INDEX == null)
                    {
                        return null;
                    }
                    // GPS index 8 zeroes both coordinates instead of decoding columns 13 to 20
                    // (latitude) and 21 to 29 (longitude).
                    _msj.ENLEM = _msj.GPS_INDEX == 8 ? 0 : dormelia.SABITLER.ConvertEnlemBoylam(_sb.ToString(13, 8));
                    _msj.BOYLAM = _msj.GPS_INDEX == 8 ? 0 : dormelia.SABITLER.ConvertEnlemBoylam(_sb.ToString(21, 9));
                    // Payload positions 30 to 37 are eight hex digits turned into a binary string.
                    // The flags below read it by position up to index 31, so it must be at least
                    // 32 characters long, or the Substring calls throw and the message is dropped.
                    _msj.DURUM_BILGISI = dormelia.SABITLER.ConvertHexToBinary(_sb.ToString(30, 8));
                    _msj.RF_KART_ID = "0";
                    // Polarity differs per flag: inputs 1, 2 and 4 and the ignition are active on
                    // "0", and the others on "1". For example, a "1" at index 28 gives KONTAK = 0,
                    // and a "0" at index 31 gives GIRIS_1 = 1.
                    _msj.DURUMLAR = new dormelia.MSJ_DURUMLAR()
                    {
                        GIRIS_1 = _msj.DURUM_BILGISI.Substring(31, 1) == "0" ? 1 : 0,
                        GIRIS_2 = _msj.DURUM_BILGISI.Substring(30, 1) == "0" ? 1 : 0,
                        GIRIS_3 = _msj.DURUM_BILGISI.Substring(29, 1) == "1" ? 1 : 0,
                        GIRIS_4 = _msj.DURUM_BILGISI.Substring(13, 1) == "0" ? 1 : 0,
                        GIRIS_5 = _msj.DURUM_BILGISI.Substring(12, 1) == "1" ? 1 : 0,
                        CIKIS_1 = _msj.DURUM_BILGISI.Substring(26, 1) == "1" ? 1 : 0,
                        CIKIS_2 = _msj.DURUM_BILGISI.Substring(25, 1) == "1" ? 1 : 0,
                        CIKIS_3 = _msj.DURUM_BILGISI.Substring(24, 1) == "1" ? 1 : 0,
                        CEVIRIM_DISI_VERI = _msj.DURUM_BILGISI.Substring(19, 1) == "1" ? 1 : 0,
                        KONTAK = _msj.DURUM_BILGISI.Substring(28, 1) == "1" ? 0 : 1,
                        MAKSIMUM_DURAKLAMA_DEVAM_EDIYOR = _msj.DURUM_BILGISI.Substring(16, 1) == "0" ? 0 : 1,
                        AKU_BAGLANTISI_KESIK = _msj.DURUM_BILGISI.Substring(27, 1) == "1" ? 1 : 0,
                        HIZ_SINIRIN_UZERINDE = _msj.DURUM_BILGISI.Substring(22, 1) == "1" ? 1 : 0,
                    };
                    // Speed is four characters at payload position 38, converted by
                    // ConvertHizKmSaat; a null result drops the message.
                    _msj.UYDUDAN_HIZ = dormelia.SABITLER.ConvertHizKmSaat(_sb.ToString(38, 4));
                    if (_msj.UYDUDAN_HIZ == null)
                    {
                        return null;
                    }
                    // Total distance is six hex digits at position 42. They are multiplied by
                    // 0.11575 and rounded by Convert.ToInt32 to the nearest integer, with ties to
                    // even. A raw 0x000064 (100) gives 11.575, stored as 12.
                    int? _toplamKmHam = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(42, 6));
                    if (_toplamKmHam == null)
                    {
                        return null;
                    }
                    _msj.UYDUDAN_TOPLAM_KM = Convert.ToInt32(_toplamKmHam.Value * 0.11575);
                    // Direction is three hex digits at positions 48 to 50; a null result drops the
                    // message.
                    _msj.YON = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(48, 3));
                    if (_msj.YON == null)
                    {
                        return null;
                    }


                    // Every tachograph field is reset to TANIMSIZ, the speed to -1 and the driver
                    // number to empty text, so only FE6C and "41" blocks later in the payload
                    // change them. The empty driver number also lets the "41" block start joining
                    // without a leading "-".
                    _msj.TAKOGRAF_ALARM = dormelia.TAKOGRAF_ALARM.TANIMSIZ;
                    _msj.TAKOGRAF_ARAC_HAREKETI = dormelia.TAKOGRAF_ARAC_HAREKETI.TANIMSIZ;
                    _msj.TAKOGRAF_YON = dormelia.TAKOGRAF_YON.TANIMSIZ;
                    _msj.TAKOGRAF_HIZ = -1;
                    _msj.TAKOGRAF_HIZ_IHLALI = dormelia.TAKOGRAF_HIZ_IHLALI.TANIMSIZ;
                    _msj.TAKOGRAF_KULLANIM_HATA_BILGI = dormelia.TAKOGRAF_KULLANIM_HATA_BILGI.TANIMSIZ;
                    _msj.TAKOGRAF_PERFORMANS = dormelia.TAKOGRAF_PERFORMANS.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU = dormelia.SURUCU_1_CALISMA_DURUMU.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_1_KART = dormelia.TAKOGRAF_SURUCU_1_KART.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU = dormelia.SURUCU_2_CALISMA_DURUMU.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_2_KART = dormelia.TAKOGRAF_SURUCU_2_KART.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.TANIMSIZ;
                    _msj.TAKOGRAF_SURUCU_NUMARASI = "";

                    // The socket entry holding trailer, tank and litre values, as written by the
                    // ATO branch, is found here by IMEI, and its values are copied into this
                    // location message.
                    dormelia.GelenSocketInfo _soket = dormelia.SABITLER._sockets.Find(x => x.IMEI == _msj.IMEI);
                    if (_soket != null)
                    {
                        _msj.SENSOR_DEGER = _soket.ROMORK_SICAKLIK;
                        // ISI_TAKIP is set whenever an entry is found, whether or not a
                        // temperature has been stored on it. An FEF5 record later in the payload
                        // can overwrite SENSOR_DEGER and ISI_TAKIP.
                        _msj.ISI_TAKIP = 1;
                        _msj.CAN_YAKIT_DEPO_SEVIYE = _soket.DEPO_SEVIYE;
                        _msj.ROMORK_ISI = _soket.ROMORK_SICAKLIK.ToString();
                        _msj.ROMORK_ISI_KONTROL = _soket.ROMORK_ISI_KONTROL;
                        // Litres and LT_TAKIP are copied only for a positive stored value.
                        if (_soket.DEPO_LT > 0)
                        {
                            _msj.DEPO_LT = _soket.DEPO_LT;
                            _msj.LT_TAKIP = 1;
                        }
                        _msj.ROMORK_KODU = _soket.ROMORK_KODU;
                        _msj.ROMORK_PLAKA = _soket.ROMORK_PLAKA;
                    }

                    // The supply voltage is always reported as "24"; nothing in the record is read
                    // for it.
                    _msj.BESLEME_VOLTAJ = "24";
                    // The event code is three hex digits at positions 51 to 53, and the extension
                    // data begins at position 54.
                    int? _olayKodu = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(51, 3));
                    if (_olayKodu == null)
                    {
                        return null;
                    }
                    // _secilenIndex is the offset, counted from position 54, of the next extension
                    // block. Each event case sets how many event-specific characters to skip
                    // first; event 39, for example, sets 18, so the first block code is read at
                    // payload position 72. Event 0, cases without an assignment, and codes without
                    // a case all keep 0.
                    int _secilenIndex = 0;
                    if (_olayKodu != 0)
                    {
                        switch (_olayKodu.Value)
                        {
                            case 1:
                                // NMEA cümleleri non fix event

                                /*NMEA cümleleri; gnss receiver ve gps receiverlara özel değildir.Global Positioning System Fix Data($GPGGA)  - Recommended minimum specific GPS data( GGA ) 
                                Geographic position: Latitude/Longitude - GNSS DOP and active satellites GPS-DOP and active 
                                satellites Geographic position: Latitude/Longitude*/
                                break;
                            // Event 2 sets the offset to the payload length minus 54. The first
                            // test in the block loop then compares the length with itself and
                            // fails, so the message is finalized without reading any block.
                            case 2:
                                // Serbest izleme index 
                                _secilenIndex = _sb.Length - 54;
                                break;
                            case 3:
                                // Alarm events create an MSJ_ALM with KAPALI 0, a KODU that is
                                // usually the event number padded to three digits, and a
                                // description. GRUP_TANIMI uses "%20" in place of spaces, and
                                // DATA, where set, is the satellite speed as text. The alarm gets
                                // its time stamp only at finalization.
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "HIZ_IHLALI_1", GRUP_TANIMI = "Hız%20ihlali", KODU = "003", ACIKLAMA = "Hizlimiti için sürücü uyarıldı", DATA = _msj.UYDUDAN_HIZ + "" };
                                _secilenIndex = 0;
                                break;
                            case 4:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "004", ACIKLAMA = "Maksimum Duraklama Zamanı Aşıldı" };
                                _secilenIndex = 0;
                                break;
                            case 5:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "005", ACIKLAMA = "Hızlanma Sınırı Aşıldı" };
                                _secilenIndex = 0;
                                break;
                            case 6:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "006", ACIKLAMA = "Yavaşlama Sınırı Aşıldı" };
                                _secilenIndex = 0;
                                break;
                            case 7:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "007", ACIKLAMA = "Akü Bağlantısı Kesildi" };
                                _secilenIndex = 0;
                                break;
                            case 8:
                                //D-DIR GPRMC(Garmin)|$GPGGA (Garmin)
                                _secilenIndex = 0;
                                break;
                            case 9:
                                //İşaret 4 7, baytlarından ikisi 
                                _secilenIndex = 0;
                                break;
                            case 10:
                                _secilenIndex = 0;
                                break;
                            case 11:
                                _secilenIndex = 0;
                                break;
                            case 12:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "KONTAK_ACILDI", GRUP_TANIMI = "Kontak%20açıldı", KODU = "012", ACIKLAMA = "Kontak Açıldı" };
                                _secilenIndex = 0;
                                break;
                            case 13:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "KONTAK_KAPATILDI", GRUP_TANIMI = "Kontak%20kapatıldı", KODU = "013", ACIKLAMA = "Kontak Kapatıldı" };
                                _secilenIndex = 0;
                                break;
                            case 14:
                                _secilenIndex = 0;
                                break;
                            case 15:
                                _secilenIndex = 0;
                                break;
                            case 16: 
                                _secilenIndex = 0;
                                break;
                            case 17:
                                // Analog çıktı sıralı idle speed sensor ilk 
                                _secilenIndex = 0;
                                break;
                            case 18:
                                //Off road duraklama 
                                _secilenIndex = 0;
                                break;
                            case 19:
                                //Out off limit push // daha çok state 
                                _secilenIndex = 0;
                                break;
                            case 20:
                                //Model number 
                                _secilenIndex = 0;
                                break;
                            case 21:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "021", ACIKLAMA = "GPS Arızası" };
                                _secilenIndex = 0;
                                break;
                            case 22:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "022", ACIKLAMA = "Rolanti Süresi Aşıldı" };
                                _secilenIndex = 0;
                                break;
                            case 23:
                                // İş saatlerinde motor çalıştığında 
                                _secilenIndex = 4;
                                break;
                            case 24:
                                // Is getirme sebebi 
                                string _sebep = _sb.ToString(54, 2);
                                // Event 24 reads a two-character reason at position 54, inside the
                                // area it skips: "00" skips 69 characters, "01" skips 30, and any
                                // other reason skips none.
                                switch (_sebep)
                                {
                                    case "00":
                                        // eto_off_road_resume 
                                        _secilenIndex = 69;
                                        break;
                                    case "01":
                                        // Hız, sleep süresi , seyir duraklama res 
                                        _secilenIndex = 30;
                                        break;
                                    default:
                                        _secilenIndex = 0;
                                        break;
                                }
                                break;
                            case 25:
                                //Start/ stop / time 
                                _secilenIndex = 0;
                                break;
                            case 26:
                                //Ext push note 
                                _secilenIndex = 0;
                                break;
                            case 27:
                                //Modem Id 
                                _secilenIndex = 0;
                                break;
                            // Event 28 repeats the KODU and text of event 4 and adds the speed as
                            // DATA, so both events arrive as the same alarm code.
                            case 28:
                                // IDLE SPEDD 
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "004", ACIKLAMA = "Maksimum Duraklama Zamanı Aşıldı", DATA = _msj.UYDUDAN_HIZ + "" };
                                _secilenIndex = 0;
                                break;
                            case 29:
                                //Kuta değişim 
                                _secilenIndex = 0;
                                break;
                            case 30:
                                //Step change 
                                _secilenIndex = 0;
                                break;
                            case 31:
                                // Gsm sinyali giriş 
                                _secilenIndex = 0;
                                break;
                            case 32:
                                // Gsm sinyali çıkış 
                                _secilenIndex = 0;
                                break;
                            // Events 33, 56 and 66 share the group VIRAJ_IHLALI but differ in KODU
                            // and in the offset they set: 8, 4 and 0 characters.
                            case 33:
                                // 31 center
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "VIRAJ_IHLALI", GRUP_TANIMI = "Viraj%20ihlali", KODU = "033", ACIKLAMA = "Viraj Alarmı" };
                                _secilenIndex = 8;
                                break;
                            case 34:
                                //Ext push note 
                                _secilenIndex = 0;
                                break;
                            case 35:
                                // Sıcaklık 1 2 index 
                                _secilenIndex = 4;
                                break;
                            case 36:
                                // Sıcaklık 3 4 
                                _secilenIndex = 4;
                                break;
                            case 37:
                                //Io 111 - idle süresinde çok 
                                _secilenIndex = 0;
                                break;
                            case 38:
                                //Rfid 
                                _secilenIndex = 0;
                                break;
                            case 39:
                                //Batarya 
                                _secilenIndex = 18;
                                break;
                            case 40:
                                //Kabul safhası reg 
                                _secilenIndex = 2;
                                break;
                            case 41:
                                // Closete 
                                _secilenIndex = 2;
                                break;
                            case 42:
                                //Knet 
                                _secilenIndex = 2;
                                break;
                            // Event cases 1, 43, 44, 46 and 65 assign nothing and keep the initial
                            // offset of 0.
                            case 43:
                                //Off road state idle time 
                                break;
                            case 44:
                                //Off road state idle 
                                break;
                            case 45:
                                //Alarm güç kontrol 
                                _secilenIndex = 0;
                                break;
                            case 46:
                                //Stun 
                                break;
                            case 47:
                                //Harici sinyal açma kapama 
                                _secilenIndex = 4;
                                break;
                            case 48:
                                //Besleme voltajı 
                                _secilenIndex = 4;
                                break;
                            case 49:
                                //User data 
                                _secilenIndex = 0;
                                break;
                            case 51:
                                //Configde kabul 
                                _secilenIndex = 0;
                                break;
                            case 52:
                                //Hız profili 
                                _secilenIndex = 0;
                                break;
                            case 53:
                                //Optimizasyon bilgi 
                                _secilenIndex = 0;
                                break;
                            case 54:
                                //idling second 
                                _secilenIndex = 0;
                                break;
                            case 55:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "KASIS_ALARMI", GRUP_TANIMI = "Kasis%20alarmı", KODU = "055", ACIKLAMA = "Kasis Alarmı" };
                                _secilenIndex = 4;
                                break;
                            case 56:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "VIRAJ_IHLALI", GRUP_TANIMI = "Viraj%20ihlali", KODU = "056", ACIKLAMA = "Tehlikeli Viraj Alarmı" };
                                _secilenIndex = 4;
                                break;
                            case 57:
                                // Lat long * 
                                _secilenIndex = 2;
                                break;
                            case 58:
                                //Lat long j 
                                _secilenIndex = 2;
                                break;
                            case 59:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "059", ACIKLAMA = "Düşük batarya Alarmı" };
                                _secilenIndex = 0;
                                break;
                            case 60:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "060", ACIKLAMA = "Batarya Tam Doldu" };
                                _secilenIndex = 0;
                                break;
                            case 61:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "061", ACIKLAMA = "Araç Çekiliyor" };
                                _secilenIndex = 0;
                                break;
                            case 62:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "062", ACIKLAMA = "Cihaz Kapatıldı" };
                                _secilenIndex = 0;
                                break;
                            case 63:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "063", ACIKLAMA = "Cihaz Heraketli" };
                                _secilenIndex = 0;
                                break;
                            case 64:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "064", ACIKLAMA = "Cihaz Duruyor" };
                                _secilenIndex = 0;
                                break;
                            case 65:
                                //exit floor control update 
                                break;
                            case 66:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, GRUP_KODU = "VIRAJ_IHLALI", GRUP_TANIMI = "Viraj%20ihlali", KODU = "066", ACIKLAMA = "Viraj Alarmı" };
                                _secilenIndex = 0;
                                break;
                            case 67:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "067", ACIKLAMA = "Sim Kapağı Açıldı" };
                                _secilenIndex = 0;
                                break;
                            case 68:
                                // Package 
                                _secilenIndex = 0;
                                break;
                            case 69:
                                //User parameters 
                                _secilenIndex = 0;
                                break;
                            case 70:
                                //Idle speed 
                                _secilenIndex = 0;
                                break;
                            case 71:
                                //Batarya şarj 
                                _secilenIndex = 2;
                                break;
                            case 72:
                                //Rtc için ikinci nokta 
                                _secilenIndex = 14;
                                break;
                            case 73:
                                //Acil push 
                                _secilenIndex = 14;
                                break;
                            case 74:
                                //Uyku kontrol 
                                _secilenIndex = 0;
                                break;
                            case 75:
                                _msj.ALM = new dormelia.MSJ_ALM() { KAPALI = 0, KODU = "075", ACIKLAMA = "Akü Bağlantısı Yapıldı" };
                                _secilenIndex = 0;
                                break;
                            case 76:
                                //Turkcell Giriş 
                                _secilenIndex = 0;
                                break;
                            case 77:
                                // Turkcell çıkış 
                                _secilenIndex = 0;
                                break;
                            case 78:
                                // Gsa 
                                _secilenIndex = 8;
                                break;
                            case 79:
                                // Io konum - alarm değil 
                                _secilenIndex = 0;
                                break;
                            case 80:
                                //Io konum çıkış 
                                _secilenIndex = 0;
                                break;
                            case 81:
                                // Off rod off 
                                _secilenIndex = 0;
                                break;
                            case 82:
                                //Periodic third msg 
                                _secilenIndex = 0;
                                break;
                            case 83:
                                //Outlog konum çıkış 
                                _secilenIndex = 0;
                                break;
                            case 84:
                                //Tmp bölge dışı 
                                _secilenIndex = 0;
                                break;
                            case 85:
                                //Tmp koparsa 
                                _secilenIndex = 0;
                                break;
                        }
                    }
                    // The block loop runs at most eleven passes. Each pass either reads one block
                    // at 54 + offset or, once the payload has no character past that point,
                    // finalizes and returns. Only that else branch returns the message, so if all
                    // eleven passes still find payload, the loop ends and the method reaches its
                    // final null.
                    for (int index = 0; index <= 10; index++)
                    {
                        // _mesajLength equals the payload length. With a 60-character payload and
                        // offset 0, the test 60 > 54 reads the block at 54. After a "00" block the
                        // offset is 6, so 60 > 60 fails and the next pass finalizes.
                        if (_mesajLength > (54 + _secilenIndex))
                        {
                            // _okunanIndex is the absolute position of the current block code and
                            // is recomputed from _secilenIndex on each pass. Only _secilenIndex
                            // carries over between passes, so the _okunanIndex steps at the end of
                            // most cases have no later effect.
                            int _okunanIndex = 54 + _secilenIndex;
                            // Block codes are two characters, and hex codes such as "0A" are
                            // compared as text.
                            string _blokKodu = _sb.ToString(_okunanIndex, 2);
                            switch (_blokKodu)
                            {
                                // Blocks "00" and "01" take six characters, including the code,
                                // and are skipped unread.
                                case "00": //fix time data
                                    _secilenIndex += 6;
                                    _okunanIndex += 6;
                                    break;
                                case "01": //info
                                    _secilenIndex += 6;
                                    _okunanIndex += 6;
                                    break;
                                case "02": //srf analog value
                                    // A record that throws skips the rest of the block, not
                                    // the blocks after it.
                                    int _blokSonu = _secilenIndex;
                                    try
                                    {
                                        // The sensor count is two hex digits right after the code.
                                        // A null count returns null for the whole message, not
                                        // just this block, because the return leaves the try.
                                        int? _sensorSayisi = dormelia.SABITLER.ConvertHexToInt(_sb.ToString((_okunanIndex + 2), 2));
                                        if (_sensorSayisi == null)
                                        {
                                            return null;
                                        }
                                        // Four characters, the code and the count, are consumed
                                        // here. Each sensor record after them is 20 characters
                                        // long, a four-character ID plus sixteen hex digits of
                                        // value, and _blokSonu uses that size to mark where the
                                        // block ends.
                                        _secilenIndex += 4;
                                        _blokSonu = _secilenIndex + 20 * _sensorSayisi.Value;
                                        for (int i = 0; i < _sensorSayisi; i++)
                                        {
                                            // Records start four characters after the code, and
                                            // _okunanIndex moves 20 per record, so record i begins
                                            // at the code position + 4 + 20 × i.
                                            string _sensorID = _sb.ToString((_okunanIndex + 4), 4);
                                            string _sensorValueHex = _sb.ToString((_okunanIndex + 8), 16);
                                            // The value splits into eight bytes, s1 to s8, in the
                                            // order received. Multi-byte quantities below join
                                            // them from last to first before parsing, as in _s3 +
                                            // _s2, so s2 is the low byte.
                                            string _s1 = _sensorValueHex.Substring(0, 2);
                                            string _s2 = _sensorValueHex.Substring(2, 2);
                                            string _s3 = _sensorValueHex.Substring(4, 2);
                                            string _s4 = _sensorValueHex.Substring(6, 2);
                                            string _s5 = _sensorValueHex.Substring(8, 2);
                                            string _s6 = _sensorValueHex.Substring(10, 2);
                                            string _s7 = _sensorValueHex.Substring(12, 2);
                                            string _s8 = _sensorValueHex.Substring(14, 2);
                                            switch (_sensorID)
                                            {
                                                case "FEF1":
                                                    {
                                                        string _byte1 = dormelia.SABITLER.ConvertHexToBinary(_s1);
                                                        string _byte2 = dormelia.SABITLER.ConvertHexToBinary(_s4);

                                                        // Speed is bytes s3 and s2 read as one 16-bit number
                                                        // and divided by 256 with integer division. With s2
                                                        // "00" and s3 "19", 0x1900 = 6400, and 6400 / 256 =
                                                        // 25.
                                                        _msj.CAN_HIZ = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s3 + _s2) / 256);
                                                        // Two-bit states are read from the eight-character
                                                        // binary forms: "00" maps to 1, "01" to 2, and "10"
                                                        // or "11" to 0. The park brake uses s1 positions 4
                                                        // to 5; the clutch, brake and cruise control use s4
                                                        // positions 0 to 1, 2 to 3 and 6 to 7.
                                                        _msj.CAN_PARK_FRENI_DURUMU = _byte1.Substring(4, 2) == "00" ? 1 : _byte1.Substring(4, 2) == "01" ? 2 : 0;
                                                        _msj.CAN_DEBRIYAJ_DURUMU = _byte2.Substring(0, 2) == "00" ? 1 : _byte2.Substring(0, 2) == "01" ? 2 : 0;
                                                        _msj.CAN_FREN_DURUMU = _byte2.Substring(2, 2) == "00" ? 1 : _byte2.Substring(2, 2) == "01" ? 2 : 0;
                                                        _msj.CAN_CRUISE_CONTROL_DURUMU = _byte2.Substring(6, 2) == "00" ? 1 : _byte2.Substring(6, 2) == "01" ? 2 : 0;
                                                        break;
                                                    }
                                                case "FEFC":
                                                    {
                                                        // Tank level is s2 × 0.4, so 0xFA (250) gives 100.
                                                        _msj.CAN_YAKIT_DEPO_SEVIYE = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s2) * 0.4);
                                                        break;
                                                    }
                                                case "FEC1": // Araç Toplam Kilometre  
                                                    {
                                                        // Distance is s4 s3 s2 s1 as one number, times 5,
                                                        // then divided by 1000 with integer division before
                                                        // the conversion to double, so the fraction is lost.
                                                        // A raw 1,234,567 gives 6,172,835 / 1000 = 6172.
                                                        _msj.CAN_KM = Convert.ToDouble((dormelia.SABITLER.ConvertHexToInt(_s4 + _s3 + _s2 + _s1) * 5) / 1000);
                                                        break;
                                                    }
                                                case "FD09": // Toplam yakıt tüketimi hassas değer
                                                    {
                                                        // FD09 and FEE9 both write the same counter from s8
                                                        // s7 s6 s5, with factors 0.001 and 0.5; whichever
                                                        // record comes later in the payload wins.
                                                        _msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s8 + _s7 + _s6 + _s5) * 0.001);
                                                        break;
                                                    }
                                                case "FEE9": // Toplam yakıt tüketimi 
                                                    {
                                                        _msj.CAN_TOPLAM_YAKIT_TUKETIM_SAYACI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s8 + _s7 + _s6 + _s5) * 0.5);
                                                        break;
                                                    }
                                                case "F004": // Araç devri 
                                                    {
                                                        // Engine speed is s5 s4 × 0.125, so 0x1F40 (8000)
                                                        // gives 1000; torque is s3 as sent.
                                                        _msj.CAN_MOTOR_DEVRI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s5 + _s4) * 0.125);
                                                        _msj.CAN_MOTOR_TORK = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s3));
                                                        break;
                                                    }
                                                case "FEEE": // Motor ısı 
                                                    {
                                                        _msj.CAN_MOTOR_ISISI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s1));
                                                        break;
                                                    }
                                                case "FEF5": // ortam ısı 
                                                    {
                                                        // The raw value s5 s4 × 0.03125 is lowered by 273,
                                                        // and both branches end as value − 273. A value of
                                                        // 275 gives 2, while 270 gives 273 − 270 = 3 and
                                                        // then 3 − 6 = −3.
                                                        _msj.CAN_ORTAM_SICAKLIGI = Convert.ToDouble(dormelia.SABITLER.ConvertHexToInt(_s5 + _s4) * 0.03125);
                                                        if (_msj.CAN_ORTAM_SICAKLIGI > 273) {
                                                            _msj.CAN_ORTAM_SICAKLIGI = _msj.CAN_ORTAM_SICAKLIGI - 273;
                                                        } else {
                                                            _msj.CAN_ORTAM_SICAKLIGI = 273 - _msj.CAN_ORTAM_SICAKLIGI;
                                                            _msj.CAN_ORTAM_SICAKLIGI = _msj.CAN_ORTAM_SICAKLIGI - (_msj.CAN_ORTAM_SICAKLIGI * 2);
                                                        }
                                                        // The result is rounded to two decimals. Values
                                                        // below 100, negatives included, also become
                                                        // SENSOR_DEGER with ISI_TAKIP set, replacing what
                                                        // the socket copy wrote earlier.
                                                        _msj.CAN_ORTAM_SICAKLIGI = Math.Round(_msj.CAN_ORTAM_SICAKLIGI.Value, 2);
                                                        if (_msj.CAN_ORTAM_SICAKLIGI.Value < 100) {
                                                            _msj.SENSOR_DEGER = _msj.CAN_ORTAM_SICAKLIGI.Value;
                                                            _msj.ISI_TAKIP = 1;
                                                        }
                                                        break;
                                                    }
                                                case "FEF2":
                                                    {
                                                        // Average consumption is s2 s1 × 0.05, and instant
                                                        // consumption is s4 s3 × 512; both are rounded to
                                                        // integers by Convert.ToInt32.
                                                        _msj.CAN_ORTALAMA_YAKIT_TUKETIMI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s2 + _s1) * 0.05);
                                                        _msj.CAN_ANLIK_YAKIT_TUKETIMI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s4 + _s3) * 512);
                                                        break;
                                                    }
                                                case "F003": // GAZ -PEDAL - TORK - YÜK 
                                                    {
                                                        // Pedal position is s2 × 0.4, so 0xFA gives 100;
                                                        // engine load is s3 as sent.
                                                        _msj.CAN_GAZ_PEDAL_DURUMU = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s2) * 0.4);
                                                        _msj.CAN_MOTOR_YUKU = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s3));
                                                        break;
                                                    }
                                                case "F005": // Aktif vites tespit 
                                                    {
                                                        string _byte1 = dormelia.SABITLER.ConvertHexToBinary(_s1);
                                                        string _byte2 = dormelia.SABITLER.ConvertHexToBinary(_s4);

                                                        // The binary digit strings are read as decimal
                                                        // numbers, not as binary. If ConvertHexToBinary
                                                        // turns "03" into "00000011", the stored gear is 11,
                                                        // not 3.
                                                        _msj.CAN_AKTIF_VITES = Convert.ToInt32(_byte2);
                                                        _msj.CAN_SECILEN_VITES = Convert.ToInt32(_byte1);
                                                        break;
                                                    }
                                                case "FEE5": // motor saatı bilgisi 
                                                    {
                                                        // Engine hours are s4 s3 s2 s1 × 0.05. The axle
                                                        // weight, gross weight and remaining service
                                                        // distance below use s3 s2 × 0.5, s4 s3 × 10 and s3
                                                        // s2 × 5.
                                                        _msj.CAN_MOTOR_SAATI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s4 + _s3 + _s2 + _s1) * 0.05);
                                                        break;
                                                    }
                                                case "FEEA": // aks ağırlığı 
                                                    {
                                                        _msj.CAN_AKS_AGIRLIGI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s3 + _s2) * 0.5);
                                                        break;
                                                    }
                                                case "FE70": // toplam ağırlık
                                                    {
                                                        _msj.CAN_TOPLAM_BRUT_AGIRLIGI = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s4 + _s3) * 10);
                                                        break;
                                                    }
                                                case "FEC0": // servis 
                                                    {
                                                        _msj.CAN_SERVISE_KALAN_MESAFE = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s3 + _s2) * 5);
                                                        break;
                                                    }
                                                case "FD7D": // Tüm değerler 
                                                    {
                                                        CanGostergeBlogu _blok = new CanGostergeBlogu();
                                                        // GetCanGosterge supplies the gauge entries for this
                                                        // IMEI. This record writes their DEGER values in
                                                        // place, chosen by the block id read below, and the
                                                        // whole list is then flattened into
                                                        // CAN_ARAC_GOSTERGE_UYARILARI.
                                                        List<dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI> _gostergeler = dormelia.SABITLER.GetCanGosterge(_msj.IMEI, true);
                                                        string _byte1 = dormelia.SABITLER.ConvertHexToBinary(_s1);
                                                        string _byte2 = dormelia.SABITLER.ConvertHexToBinary(_s2);
                                                        string _byte3 = dormelia.SABITLER.ConvertHexToBinary(_s3);
                                                        string _byte4 = dormelia.SABITLER.ConvertHexToBinary(_s4);
                                                        string _byte5 = dormelia.SABITLER.ConvertHexToBinary(_s5);
                                                        string _byte6 = dormelia.SABITLER.ConvertHexToBinary(_s6);
                                                        string _byte7 = dormelia.SABITLER.ConvertHexToBinary(_s7);
                                                        string _byte8 = dormelia.SABITLER.ConvertHexToBinary(_s8);

                                                        // The low four bits are kept as a digit string read
                                                        // in decimal. For example, "0011" gives 11. Lookups
                                                        // through _blok use this value.
                                                        _blok._blokId = Convert.ToInt32(_byte1.Substring(4, 4));

                                                        // When no entry matches the block id, the record is
                                                        // skipped. This break leaves only the sensor switch,
                                                        // and the record loop continues with the next
                                                        // record.
                                                        if (_gostergeler.Find(_blok.BlokVar)==null) {
                                                            break;
                                                        }

                                                        // Each gauge is located with a predicate from _blok.
                                                        // A missing entry makes the DEGER assignment throw;
                                                        // the block's catch then logs it and skips the rest
                                                        // of this "02" block.
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge1 = _gostergeler.Find(_blok.Gosterge1);
                                                        // Within each eight-character byte, positions 1 to 3
                                                        // are the gauge value and positions 5 to 7 its
                                                        // status. Byte 1 has no status because its positions
                                                        // 4 to 7 hold the block id.
                                                        _gosterge1.DEGER = _byte1.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge2Durum = _gostergeler.Find(_blok.Gosterge2Durum);
                                                        _gosterge2Durum.DEGER = _byte2.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge2 = _gostergeler.Find(_blok.Gosterge2);
                                                        _gosterge2.DEGER = _byte2.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge3Durum = _gostergeler.Find(_blok.Gosterge3Durum);
                                                        _gosterge3Durum.DEGER = _byte3.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge3 = _gostergeler.Find(_blok.Gosterge3);
                                                        _gosterge3.DEGER = _byte3.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge4Durum = _gostergeler.Find(_blok.Gosterge4Durum);
                                                        _gosterge4Durum.DEGER = _byte4.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge4 = _gostergeler.Find(_blok.Gosterge4);
                                                        _gosterge4.DEGER = _byte4.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge5Durum = _gostergeler.Find(_blok.Gosterge5Durum);
                                                        _gosterge5Durum.DEGER = _byte5.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge5 = _gostergeler.Find(_blok.Gosterge5);
                                                        _gosterge5.DEGER = _byte5.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge6Durum = _gostergeler.Find(_blok.Gosterge6Durum);
                                                        _gosterge6Durum.DEGER = _byte6.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge6 = _gostergeler.Find(_blok.Gosterge6);
                                                        _gosterge6.DEGER = _byte6.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge7Durum = _gostergeler.Find(_blok.Gosterge7Durum);
                                                        _gosterge7Durum.DEGER = _byte7.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge7 = _gostergeler.Find(_blok.Gosterge7);
                                                        _gosterge7.DEGER = _byte7.Substring(1, 3);

                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge8Durum = _gostergeler.Find(_blok.Gosterge8Durum);
                                                        _gosterge8Durum.DEGER = _byte8.Substring(5, 3);
                                                        dormelia.CAN_ARAC_EKRAN_GOSTERGE_KODLARI _gosterge8 = _gostergeler.Find(_blok.Gosterge8);
                                                        _gosterge8.DEGER = _byte8.Substring(1, 3);

                                                        // Every entry of the list is appended, not only
                                                        // those just set, as ISO_ID@TANIM_TR@DEGER joined
                                                        // with ';'. A second FD7D record appends the whole
                                                        // list again.
                                                        for (int gls = 0; gls < _gostergeler.Count; ++gls) {
                                                            _msj.CAN_ARAC_GOSTERGE_UYARILARI = _msj.CAN_ARAC_GOSTERGE_UYARILARI + (string.IsNullOrEmpty(_msj.CAN_ARAC_GOSTERGE_UYARILARI) ? "" : ";") + _gostergeler[gls].ISO_ID + "@" + _gostergeler[gls].TANIM_TR + "@" + _gostergeler[gls].DEGER;
                                                        }
                                                        break;
                                                    }
                                                case "FE4E": // 0544 -- arac gövdesi
                                                    {

                                                        string _byte1 = dormelia.SABITLER.ConvertHexToBinary(_s1);

                                                        // Only the two leftmost binary digits of s1 are
                                                        // stored, as text such as "01".
                                                        _msj.CAN_ARAC_KAPILARI = _byte1.Substring(0, 2);


                                                        break;
                                                    }
                                                case "FE6C": // takograf_durum 
                                                    {
                                                        // Tachograph speed is s8 s7 divided by 256 with
                                                        // integer division: s7 "00" and s8 "32" give 0x3200
                                                        // = 12800, and 12800 / 256 = 50.
                                                        _msj.TAKOGRAF_HIZ = Convert.ToInt32(dormelia.SABITLER.ConvertHexToInt(_s8 + _s7) / 256);

                                                        string _byte1 = dormelia.SABITLER.ConvertHexToBinary(_s1);
                                                        string _byte2 = dormelia.SABITLER.ConvertHexToBinary(_s2);
                                                        string _byte3 = dormelia.SABITLER.ConvertHexToBinary(_s3);
                                                        string _byte4 = dormelia.SABITLER.ConvertHexToBinary(_s4);

                                                        // Byte 4 holds two-bit fields: positions 0 to 1 are
                                                        // the direction, 2 to 3 the performance and 6 to 7
                                                        // the alarm. Only "00" and "01" are mapped; "10" and
                                                        // "11" leave the TANIMSIZ set before the blocks.
                                                        if (_byte4.Substring(0, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_YON = dormelia.TAKOGRAF_YON.ILERI;
                                                        }
                                                        if (_byte4.Substring(0, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_YON = dormelia.TAKOGRAF_YON.GERI;
                                                        }

                                                        if (_byte4.Substring(2, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_PERFORMANS = dormelia.TAKOGRAF_PERFORMANS.NORMAL_PERFORMANS;
                                                        }
                                                        if (_byte4.Substring(2, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_PERFORMANS = dormelia.TAKOGRAF_PERFORMANS.PERFORMANS_ANALIZ;
                                                        }

                                                        if (_byte4.Substring(6, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_ALARM = dormelia.TAKOGRAF_ALARM.ALARM_YOK;
                                                        }
                                                        if (_byte4.Substring(6, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_ALARM = dormelia.TAKOGRAF_ALARM.ALARM_VAR;
                                                        }

                                                        // Byte 3 holds driver 2: the card state in positions
                                                        // 2 to 3 and the driving-time state in positions 4
                                                        // to 7.
                                                        if (_byte3.Substring(2, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_KART = dormelia.TAKOGRAF_SURUCU_2_KART.KART_TAKILIDEGIL;
                                                        }
                                                        if (_byte3.Substring(2, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_KART = dormelia.TAKOGRAF_SURUCU_2_KART.KART_TAKILI;
                                                        }

                                                        // Four-bit driving-time states, one value each;
                                                        // "1110" is an error, "1111" not available.
                                                        if (_byte3.Substring(4, 4) == "0000")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.NORMAL;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "0001")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.SURUS_4_SAAT_15_DK_KALDI;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "0010")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.SURUS_4_SAAT_DODU;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "0011")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.SURUS_9_SAAT_15_DK_KALDI;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "0100")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.SURUSU_9_SAAT_DOLDU;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "0101")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.SURUS_16_SAAT_15_DK_KALDI;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "0110")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.SURUS_16_SAAT_DOLDU;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "1110")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.HATA_OLUSTU;
                                                        }
                                                        if (_byte3.Substring(4, 4) == "1111")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_2_SURUS_ANALIZI.OKUNAMIYOR;
                                                        }

                                                        // Byte 2 mirrors byte 3 for driver 1 and adds the
                                                        // speed-violation flag in positions 0 to 1.
                                                        if (_byte2.Substring(0, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_HIZ_IHLALI = dormelia.TAKOGRAF_HIZ_IHLALI.YOK;
                                                        }
                                                        if (_byte2.Substring(0, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_HIZ_IHLALI = dormelia.TAKOGRAF_HIZ_IHLALI.VAR;
                                                        }

                                                        if (_byte2.Substring(2, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_KART = dormelia.TAKOGRAF_SURUCU_1_KART.KART_TAKILIDEGIL;
                                                        }
                                                        if (_byte2.Substring(2, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_KART = dormelia.TAKOGRAF_SURUCU_1_KART.KART_TAKILI;
                                                        }

                                                        if (_byte2.Substring(4, 4) == "0000")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.NORMAL;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "0001")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.SURUS_4_SAAT_15_DK_KALDI;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "0010")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.SURUS_4_SAAT_DODU;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "0011")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.SURUS_9_SAAT_15_DK_KALDI;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "0100")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.SURUSU_9_SAAT_DOLDU;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "0101")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.SURUS_16_SAAT_15_DK_KALDI;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "0110")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.SURUS_16_SAAT_DOLDU;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "1110")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.HATA_OLUSTU;
                                                        }
                                                        if (_byte2.Substring(4, 4) == "1111")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_SURUS_ANALIZI = dormelia.TAKOGRAF_SURUCU_1_SURUS_ANALIZI.OKUNAMIYOR;
                                                        }

                                                        // Byte 1 holds vehicle motion in positions 0 to 1,
                                                        // driver 2's work state in positions 2 to 4, and
                                                        // driver 1's in positions 5 to 7.
                                                        if (_byte1.Substring(0, 2) == "00")
                                                        {
                                                            _msj.TAKOGRAF_ARAC_HAREKETI = dormelia.TAKOGRAF_ARAC_HAREKETI.YOK;
                                                        }
                                                        if (_byte1.Substring(0, 2) == "01")
                                                        {
                                                            _msj.TAKOGRAF_ARAC_HAREKETI = dormelia.TAKOGRAF_ARAC_HAREKETI.VAR;
                                                        }

                                                        // The three-bit work states map 000, 010, 011, 110
                                                        // and 111; 001, 100 and 101 leave the value
                                                        // unchanged. For a byte 1 of "01011010", motion "01"
                                                        // gives VAR, driver 2's "011" gives SURUS and driver
                                                        // 1's "010" gives CALISMA.
                                                        if (_byte1.Substring(2, 3) == "000")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU = dormelia.SURUCU_2_CALISMA_DURUMU.RESET;
                                                        }
                                                        if (_byte1.Substring(2, 3) == "010")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU = dormelia.SURUCU_2_CALISMA_DURUMU.CALISMA;
                                                        }
                                                        if (_byte1.Substring(2, 3) == "011")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU = dormelia.SURUCU_2_CALISMA_DURUMU.SURUS;
                                                        }
                                                        if (_byte1.Substring(2, 3) == "110")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU = dormelia.SURUCU_2_CALISMA_DURUMU.HATA_OLUSTU;
                                                        }
                                                        if (_byte1.Substring(2, 3) == "111")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_2_CALISMA_DURUMU = dormelia.SURUCU_2_CALISMA_DURUMU.OKUNAMIYOR;
                                                        }

                                                        if (_byte1.Substring(5, 3) == "000")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU = dormelia.SURUCU_1_CALISMA_DURUMU.RESET;
                                                        }
                                                        if (_byte1.Substring(5, 3) == "010")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU = dormelia.SURUCU_1_CALISMA_DURUMU.CALISMA;
                                                        }
                                                        if (_byte1.Substring(5, 3) == "011")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU = dormelia.SURUCU_1_CALISMA_DURUMU.SURUS;
                                                        }
                                                        if (_byte1.Substring(5, 3) == "110")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU = dormelia.SURUCU_1_CALISMA_DURUMU.HATA_OLUSTU;
                                                        }
                                                        if (_byte1.Substring(5, 3) == "111")
                                                        {
                                                            _msj.TAKOGRAF_SURUCU_1_CALISMA_DURUMU = dormelia.SURUCU_1_CALISMA_DURUMU.OKUNAMIYOR;
                                                        }

                                                        break;
                                                    }
                                            }
                                            // Every record, known or not, moves both offsets by
                                            // its 20 characters.
                                            _okunanIndex += 20;
                                            _secilenIndex += 20;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The log line names the IMEI and the exception text. The
                                        // message itself is still finalized if a later pass
                                        // reaches the end of the payload.
                                        logYonetimi.logYaz("CAN kaydı okunamadı: " + _msj.IMEI + " " + ex.Message);
                                        _secilenIndex = _blokSonu;
                                    }
                                    break;
                                // For fixed-size blocks, _secilenIndex grows by the two code
                                // characters plus the data; "03", for example, skips 10
                                // characters, 2 of code and 8 of data. The smaller _okunanIndex
                                // step is dropped at the next pass.
                                case "03":
                                    // personel
                                    _okunanIndex += 8;
                                    _secilenIndex += 10;
                                    break;
                                case "04":
                                    //Çalışma tipi 
                                    _okunanIndex += 6;
                                    _secilenIndex += 8;
                                    break;
                                case "05":
                                    //ehliyet type 
                                    _okunanIndex += 6;
                                    _secilenIndex += 8;
                                    break;
                                case "06":
                                    //Ekstra voltajlar 
                                    _okunanIndex += 10;
                                    _secilenIndex += 12;
                                    break;
                                // Codes 07, 08, 0A to 0D, 16, 22, 27 and 28, and codes with no
                                // case at all, leave both offsets unchanged, so the next pass
                                // reads the same block code again.
                                case "07": //Komene tip 
                                    break;
                                case "08": //Kutu değişim  
                                    break;
                                case "09": //Ext durum 
                                    _okunanIndex += 4;
                                    _secilenIndex += 6;
                                    break;
                                case "0A": //Interface durum 
                                    break;
                                case "0B": //Password 
                                    break;
                                case "0C": //Fault code 
                                    break;
                                case "0D":
                                    // GPS Limit  
                                    break;
                                // Satellite count: two hex digits after the code, four characters
                                // in all.
                                case "0E":
                                    // Satlit sayısı 
                                    _msj.UYDU_SAYISI = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(_okunanIndex + 2, 2));
                                    _okunanIndex += 2;
                                    _secilenIndex += 4;
                                    break;
                                // Altitude: four hex digits after the code, six characters in all.
                                case "0F":
                                    // Yükseklik 
                                    _msj.YUKSEKLIK = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(_okunanIndex + 2, 4));
                                    _okunanIndex += 4;
                                    _secilenIndex += 6;
                                    break;
                                case "10":
                                    //cok kanallı sesor 
                                    _okunanIndex += 6;
                                    _secilenIndex += 8;
                                    break;
                                // G forces are three readings of two hex digits each, for X, Y and
                                // Z, eight characters in all.
                                case "11": // G force  
                                    _msj.G_X = dormelia.SABITLER.ConvertHexToInt(_sb.ToString((_okunanIndex + 2), 2));
                                    _msj.G_Y = dormelia.SABITLER.ConvertHexToInt(_sb.ToString((_okunanIndex + 4), 2));
                                    _msj.G_Z = dormelia.SABITLER.ConvertHexToInt(_sb.ToString((_okunanIndex + 6), 2));
                                    // Each axis is split into two fields: a positive reading goes
                                    // to the first field and the other gets 0, and a zero reading
                                    // puts 0 in both. A null reading fails the > 0 test, and its
                                    // .Value then throws, dropping the message.
                                    _msj.G_X_SAG = _msj.G_X > 0 ? _msj.G_X.Value : 0;
                                    _msj.G_X_SOL = _msj.G_X > 0 ? 0 : _msj.G_X.Value;
                                    _msj.G_Y_ONE = _msj.G_Y > 0 ? _msj.G_Y.Value : 0;
                                    _msj.G_Y_ARKAYA = _msj.G_Y > 0 ? 0 : _msj.G_Y.Value;
                                    _msj.G_Z_YUKARI = _msj.G_Z > 0 ? _msj.G_Z.Value : 0;
                                    _msj.G_Z_ASSAGI = _msj.G_Z > 0 ? 0 : _msj.G_Z.Value;
                                    _okunanIndex += 6;
                                    _secilenIndex += 8;
                                    break;
                                case "12":
                                    //Transparan data 
                                    int? _port = dormelia.SABITLER.ConvertHexToInt(_sb.ToString((_okunanIndex + 2), 2));
                                    // Transparent data is a port number in two hex digits, a
                                    // length in four hex digits, then that many characters. Ports
                                    // 0, 1 and 2 fill TRANSPARAN_DATA, TRANSPARAN_DATA2 and
                                    // TRANSPARAN_DATA3; other ports are skipped.
                                    int? _veriUzunlugu = dormelia.SABITLER.ConvertHexToInt(_sb.ToString((_okunanIndex + 4), 4));

                                    if (_port == 0)
                                    {
                                        _msj.TRANSPARAN_DATA = _sb.ToString((_okunanIndex + 8), _veriUzunlugu.Value);
                                    }
                                    else if (_port == 1)
                                    {
                                        _msj.TRANSPARAN_DATA2 = _sb.ToString((_okunanIndex + 8), _veriUzunlugu.Value);
                                    }
                                    else if (_port == 2)
                                    {
                                        _msj.TRANSPARAN_DATA3 = _sb.ToString((_okunanIndex + 8), _veriUzunlugu.Value);
                                    }

                                    // Both offsets advance by length + 8, which covers the code,
                                    // port and length. For example, "12", "00", "0005", "ABCDE"
                                    // stores "ABCDE" and moves 13 characters. A null length throws
                                    // at .Value and drops the message.
                                    _okunanIndex = _okunanIndex + _veriUzunlugu.Value + 8;
                                    _secilenIndex = _secilenIndex + _veriUzunlugu.Value + 8;
                                    break;
                                case "13":
                                    // tesileriş gider bilgisi 
                                    _okunanIndex += 32;
                                    _secilenIndex += 34;
                                    break;
                                case "14":
                                    // ayar ve uygulama isteği 
                                    _okunanIndex += 8;
                                    _secilenIndex += 10;
                                    break;
                                // Type "01" carries one reading of four hex digits at code + 6,
                                // and type "02" adds a second at code + 12. The block then takes
                                // 10 or 16 characters; any other type moves nothing.
                                case "15":
                                    //Analog usb nfc boarit button 
                                    string _tip = _sb.ToString(_okunanIndex + 2, 2);
                                    if (_tip == "01")
                                    {
                                        string _deger1 = _sb.ToString((_okunanIndex + 6), 4);
                                        if (_deger1 != "0000")
                                        {
                                            // A reading is scaled by 0.80586 × 11 / 10000, so
                                            // 0x0FFF (4095) gives about 3.63. A reading of "0000"
                                            // leaves ANALOG1 or ANALOG2 unset rather than storing
                                            // 0.
                                            _msj.ANALOG1 = Convert.ToDouble(((dormelia.SABITLER.ConvertHexToInt(_deger1) * 0.80586) * 11) / 10000);
                                        }
                                    }
                                    if (_tip == "02")
                                    {
                                        string _deger1 = _sb.ToString((_okunanIndex + 6), 4);
                                        if (_deger1 != "0000")
                                        {
                                            _msj.ANALOG1 = Convert.ToDouble(((dormelia.SABITLER.ConvertHexToInt(_deger1) * 0.80586) * 11) / 10000);
                                        }
                                        string _deger2 = _sb.ToString((_okunanIndex + 12), 4);
                                        if (_deger2 != "0000")
                                        {
                                            _msj.ANALOG2 = Convert.ToDouble(((dormelia.SABITLER.ConvertHexToInt(_deger2) * 0.80586) * 11) / 10000);
                                        }
                                    }

                                    _okunanIndex += _tip == "01" ? 8 : _tip == "02" ? 14 : 0;
                                    _secilenIndex += _tip == "01" ? 10 : _tip == "02" ? 16 : 0;
                                    break;
                                case "16":
                                    // kart geçme , tek tangram 
                                    break;
                                case "17":
                                    // akaryakıt bilgi 
                                    _okunanIndex += 6;
                                    _secilenIndex += 8;
                                    break;
                                case "18":
                                    // pil şarj 
                                    _okunanIndex += 8;
                                    _secilenIndex += 10;
                                    break;
                                // Battery percentage is two hex digits after the code.
                                case "19":
                                    // pil durumu 
                                    _msj.PIL_YUZDESI = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(_okunanIndex + 2, 2));
                                    _okunanIndex += 2;
                                    _secilenIndex += 4;
                                    break;
                                case "22":
                                    // agirlik log 
                                    break;
                                case "23":
                                    //RFID geçiş restoran 
                                    _okunanIndex += 8;
                                    _secilenIndex += 10;
                                    break;
                                case "24":
                                    // hassas sıcaklık arayüzü 
                                    _okunanIndex += 4;
                                    _secilenIndex += 6;
                                    break;
                                case "25":
                                    // hassas sıcaklık status 
                                    _okunanIndex += 4;
                                    _secilenIndex += 6;
                                    break;
                                case "26":
                                    // doz bilgisi 
                                    _okunanIndex += 2;
                                    _secilenIndex += 4;
                                    break;
                                case "27":
                                    // kontak öncesi son lokasyon step up homeg 
                                    break;
                                case "28":
                                    // kontak sonrası son maks kmh info 
                                    break;
                                // This block holds a driver count in two hex digits, then one
                                // 16-character record per driver; a null count drops the message.
                                case "41":
                                    //KSGM 
                                    int? _surucuSayisi = dormelia.SABITLER.ConvertHexToInt(_sb.ToString(_okunanIndex + 2, 2));
                                    if (_surucuSayisi == null)
                                    {
                                        return null;
                                    }
                                    _secilenIndex += 4;
                                    _okunanIndex += 4;
                                    for (int i = 0; i < _surucuSayisi; i++)
                                    {
                                        // Records are joined with "-" into
                                        // TAKOGRAF_SURUCU_NUMARASI, so two drivers give
                                        // first-second. The empty text set before the blocks
                                        // avoids a leading "-".
                                        string _surucuSurusBilgisi = _sb.ToString(_okunanIndex, 16);
                                        _msj.TAKOGRAF_SURUCU_NUMARASI = _msj.TAKOGRAF_SURUCU_NUMARASI + (string.IsNullOrEmpty(_msj.TAKOGRAF_SURUCU_NUMARASI) ? _surucuSurusBilgisi : "-" + _surucuSurusBilgisi);
                                        _okunanIndex += 16;
                                        _secilenIndex += 16;
                                    }
                                    break;
                            }
                        }
                        else {
                            // Finalization runs once the payload is used up. getMsjAracDetay may
                            // still reject the message; otherwise an alarm gets the current time,
                            // getAlarmKontrol and GetProjeler run on the result, and the raw text
                            // is kept in ATS_LOG.
                            dormelia.MSJ _cozumle = getMsjAracDetay(_msj);
                            if (_cozumle == null)
                            {
                                return null;
                            }
                            if (_cozumle.ALM != null)
                            {
                                _cozumle.ALM.TARIH = DateTime.Now;
                            }

                            getAlarmKontrol(_cozumle);
                            GetProjeler(_cozumle);
                            _cozumle.ATS_LOG = msj;
                            return _cozumle;
                        }
                    }
                }
                else
                {
                    // Any other prefix is not a known message and gives null.
                    _sbuf = null;
                    return null;
                }
            } 
            catch (Exception)
            {
            }
            // Reached after the outer catch swallows an exception, and when the @L block loop ends
            // without finalizing.
            return null;
        }
    }
}
