/*
 * Decodes one device reading into display values for a MODUL_DATA result, choosing the decoding by
 * module name. MODUL_0 reads two semicolon-separated numbers and maps each one through the shared
 * _analogSensorTablo. The other three modules read hex frames: each frame must pass a
 * two-character header check and a minimum length, and then 16-bit words, each written as four hex
 * digits, are decoded. Each word is stored in tenths around a zero point of 1000, and a word of
 * 2000 or more, or the exact digits 000F, is forced to zero. The method changes no state, and the
 * only shared data it reads is the analog sensor table.
 */
using System;
using System.Collections.Generic;
using SocketAsyncServer.dormelia;

namespace SocketAsyncServer
{
    public partial class MesajYonetimi
    {
       /// <summary>
       /// Converts one raw reading into display strings for the named module. Each string is
       /// formatted with two decimals, and the array length is fixed per module: two, four, two and
       /// four values. 999 marks a frame that was missing, non-numeric or failed the header or length
       /// check, and an unknown module name returns null, so callers must handle null.
       /// </summary>
       private MODUL_DATA getModulData(string modul,string _data)
        {
            
            // Dispatch is by exact, case-sensitive match on the module name. Any other name,
            // including null, falls through to default.
            switch (modul)
            {
              
                case "MODUL_0":
                       // A new result object is built on every call, and SEN is the only member
                       // this method sets on it.
                       MODUL_DATA sensor0=new MODUL_DATA();
                    // A reading is accepted only when it has at least two semicolon fields and
                    // SABITLER.parsDouble returns a non-null result for each of the first two.
                    // Fields after the second are ignored. Null or empty input, a single field, or
                    // a non-numeric field takes the 999 branch.
                    if (!string.IsNullOrEmpty(_data) && _data.Split(';') != null && _data.Split(';').Length>=2 && SABITLER.parsDouble(_data.Split(';')[0]) != null && SABITLER.parsDouble(_data.Split(';')[1]) != null)
                    {
                        // Find returns the first row in list order whose REFERANS is at or above
                        // the reading, so the result depends on the order of _analogSensorTablo.
                        // The value shown is that row's DEGER, not the reading itself. A reading
                        // above every REFERANS matches no row, and l1 is then null.
                        ANALOG_SENSOR_TABLO l1 = _analogSensorTablo.Find(x => x.REFERANS >= Convert.ToDouble(_data.Split(';')[0]));
                        ANALOG_SENSOR_TABLO l2 = _analogSensorTablo.Find(x => x.REFERANS >= Convert.ToDouble(_data.Split(';')[1]));
                        List<string> l0 = new List<string>();
                        // When no table row matches, -50 is shown, which keeps an out-of-table
                        // reading apart from the 999 of a rejected frame.
                        l0.Add(string.Format("{0:0.00}", (l1 != null ? l1.DEGER : -50)));
                        l0.Add(string.Format("{0:0.00}", (l2 != null ? l2.DEGER : -50)));
                        sensor0.SEN = l0.ToArray();
                      
                        return sensor0;
                    }
                    else
                    {
                        // The rejected branch keeps the same two-value shape as the success path,
                        // so callers can index SEN[0] and SEN[1] whichever branch ran.
                        List<string> l0 = new List<string>();
                        l0.Add(string.Format("{0:0.00}",999));
                        l0.Add(string.Format("{0:0.00}", 999));
                       
                        sensor0.SEN = l0.ToArray();
                        return sensor0;
                    }


                case "MODUL_1":
                       MODUL_DATA sensor1=new MODUL_DATA();
                    // The frame must begin with the characters 24 and hold at least 28 characters,
                    // enough for the last word at offsets 24 to 27. Characters 2 to 11 are not
                    // read here.
                    if (!string.IsNullOrEmpty(_data) && _data.Length>=28 && _data.Substring(0,2)=="24")
                    {
                        // Each word is two hex pairs: the high byte times 256 plus the low byte.
                        // For example, 03 E8 gives 3*256 + 232 = 1000. The four words sit back to
                        // back at offsets 12, 16, 20 and 24.
                        double? HEX_TO_DEC_1_1=SABITLER.ConvertHexToInt(_data.Substring(12,2))*256;
                        double? HEX_TO_DEC_1_2=SABITLER.ConvertHexToInt(_data.Substring(14,2));
                        double? V_M_100=HEX_TO_DEC_1_1+HEX_TO_DEC_1_2;
                      
                        double? HEX_TO_DEC_2_1=SABITLER.ConvertHexToInt(_data.Substring(16,2))*256;
                        double? HEX_TO_DEC_2_2=SABITLER.ConvertHexToInt(_data.Substring(18,2));
                        double? M_SOL_100=HEX_TO_DEC_2_1+HEX_TO_DEC_2_2;
                      
                        double? HEX_TO_DEC_3_1=SABITLER.ConvertHexToInt(_data.Substring(20,2))*256;
                        double? HEX_TO_DEC_3_2=SABITLER.ConvertHexToInt(_data.Substring(22,2));
                        double? M_SAG_100=HEX_TO_DEC_3_1+HEX_TO_DEC_3_2;
                      
                        double? HEX_TO_DEC_4_1=SABITLER.ConvertHexToInt(_data.Substring(24,2))*256;
                        double? HEX_TO_DEC_4_2=SABITLER.ConvertHexToInt(_data.Substring(26,2));
                        double? M_JET_100=HEX_TO_DEC_4_1+HEX_TO_DEC_4_2;

                        // A raw word of 2000 or more, or the exact digit string 000F, decodes to
                        // 0. Without the 000F test that word would be 15 and would decode to
                        // (1000-15)/10 = 98.5, then be negated to -98.5.
                        if (V_M_100 >= 2000 || (_data.Substring(12, 2) + _data.Substring(14, 2)) == "000F")
                        {
                            V_M_100 = 0;
                        }
                        else
                        {
                            // Exactly the zero point reads as 0.
                            if (V_M_100 == 1000)
                            {
                                V_M_100 = 0;
                            }
                            else if (V_M_100 > 1000)
                            {
                                // Above the zero point the value is positive. For example, 1250
                                // gives (1250-1000)/10 = 25.
                                V_M_100 = (V_M_100 - 1000) / 10;
                            }
                            else if (V_M_100 < 1000)
                            {

                                // Below the zero point, the distance is taken first and then
                                // negated, because x - 2x = -x. For example, 800 gives
                                // (1000-800)/10 = 20, then 20 - 40 = -20.
                                V_M_100 = (1000 - V_M_100) / 10;
                                V_M_100 = V_M_100-(V_M_100*2);

                            }
                        }
                        // The second word, at offsets 16 to 19, gets the same decoding. Its tests
                        // use the recomputed sum of the two byte values, which still equals
                        // M_SOL_100 at this point.
                        if (HEX_TO_DEC_2_1+HEX_TO_DEC_2_2 >= 2000 || (_data.Substring(16, 2) + _data.Substring(18, 2)) == "000F")
                        {
                            M_SOL_100 = 0;
                        }
                        else
                        {
                            if (HEX_TO_DEC_2_1 + HEX_TO_DEC_2_2 == 1000)
                            {
                                M_SOL_100 = 0;
                            }
                            else if (HEX_TO_DEC_2_1 + HEX_TO_DEC_2_2 > 1000)
                            {
                                M_SOL_100 = (HEX_TO_DEC_2_1 + HEX_TO_DEC_2_2 - 1000)/10;
                            }
                            else if (HEX_TO_DEC_2_1 + HEX_TO_DEC_2_2 < 1000)
                            {
                                M_SOL_100 = (1000 - (HEX_TO_DEC_2_1 + HEX_TO_DEC_2_2))/10;
                                M_SOL_100 = M_SOL_100- (M_SOL_100 * 2);
                            }
                        }
                        // The third word is at offsets 20 to 23. Testing 000F before the range
                        // check gives the same result, since either test sets 0.
                        if (_data.Substring(20, 2) + _data.Substring(22, 2) == "000F" || HEX_TO_DEC_3_1 + HEX_TO_DEC_3_2 >= 2000)
                        {

                            M_SAG_100 = 0;
                        }
                        else
                        {
                            if (HEX_TO_DEC_3_1 + HEX_TO_DEC_3_2 == 1000)
                            {
                                M_SAG_100 = 0;
                            }
                            else if (HEX_TO_DEC_3_1 + HEX_TO_DEC_3_2 > 1000)
                            {
                                M_SAG_100 = (HEX_TO_DEC_3_1 + HEX_TO_DEC_3_2 - 1000)/10;
                            }
                            else if (HEX_TO_DEC_3_1 + HEX_TO_DEC_3_2 < 1000)
                            {
                                M_SAG_100 = (1000 - (HEX_TO_DEC_3_1 + HEX_TO_DEC_3_2))/10;
                                M_SAG_100 = M_SAG_100- (M_SAG_100 * 2);
                            }
                        }
                        // The fourth word is at offsets 24 to 27, the last characters that the
                        // 28-character minimum guarantees.
                        if (_data.Substring(24, 2) + _data.Substring(26, 2) == "000F" || HEX_TO_DEC_4_1 + HEX_TO_DEC_4_2 >= 2000)
                        {

                            M_JET_100 = 0;
                        }
                        else
                        {
                            if (HEX_TO_DEC_4_1 + HEX_TO_DEC_4_2 == 1000)
                            {
                                M_JET_100 = 0;
                            }
                            else if (HEX_TO_DEC_4_1 + HEX_TO_DEC_4_2 > 1000)
                            {
                                M_JET_100 = (HEX_TO_DEC_4_1 + HEX_TO_DEC_4_2 - 1000)/10;
                            }
                            else if (HEX_TO_DEC_4_1 + HEX_TO_DEC_4_2 < 1000)
                            {
                                M_JET_100 = (1000 - (HEX_TO_DEC_4_1 + HEX_TO_DEC_4_2))/10;
                                M_JET_100 = M_JET_100- (M_JET_100 * 2);
                            }
                            
                        }
                        
                        // The output order is fixed as V_M, M_SOL, M_SAG, M_JET. Each value is
                        // shown with two decimals in the current culture, so -20 becomes -20.00
                        // where the separator is a dot.
                        List<string> l1 = new List<string>();
                        l1.Add(string.Format("{0:0.00}",V_M_100));
                        l1.Add(string.Format("{0:0.00}", M_SOL_100));
                        l1.Add(string.Format("{0:0.00}", M_SAG_100));
                        l1.Add(string.Format("{0:0.00}", M_JET_100));
                       
                        sensor1.SEN = l1.ToArray();
                        return sensor1;
                    }
                    else
                    {
                        // A frame with the wrong header or too few characters yields four 999
                        // values, the same shape as a decoded frame.
                        List<string> l1 = new List<string>();
                        l1.Add(string.Format("{0:0.00}",999));
                        l1.Add(string.Format("{0:0.00}", 999));
                        l1.Add(string.Format("{0:0.00}", 999));
                        l1.Add(string.Format("{0:0.00}", 999));
                        sensor1.SEN = l1.ToArray();
                        return sensor1;
                    }

                case "MODUL_2":
                      MODUL_DATA sensor2 =new MODUL_DATA();
                    // MODUL_2 and MODUL_3 share the DD header and both start their words at offset
                    // 6, so a frame long enough for MODUL_3 also passes this check. Here only the
                    // first two words, at offsets 6 to 13, are read, and the length of 14 covers
                    // them.
                    if (!string.IsNullOrEmpty(_data) && _data.Length >= 14 && _data.Substring(0, 2) == "DD")
                    {
                        // Word layout and decoding match MODUL_1, shifted to start at offset 6.
                        double? HEX_TO_DEC_1_1_1 = SABITLER.ConvertHexToInt(_data.Substring(6, 2))*256;
                        double? HEX_TO_DEC_1_1_2 = SABITLER.ConvertHexToInt(_data.Substring(8, 2));
                        double? C_SOG_TP_100 = HEX_TO_DEC_1_1_1 + HEX_TO_DEC_1_1_2;

                        double? HEX_TO_DEC_2_1_1 = SABITLER.ConvertHexToInt(_data.Substring(10, 2))*256;
                        double? HEX_TO_DEC_2_1_2 = SABITLER.ConvertHexToInt(_data.Substring(12, 2));
                        double? C_SAG_TP_100 = HEX_TO_DEC_2_1_1 + HEX_TO_DEC_2_1_2;

                        // The same zero-point rule applies. For example, 03E9 is 1001 and gives
                        // 0.1, and 07D0 is 2000 and gives 0.
                        if (_data.Substring(6, 2) + _data.Substring(8, 2) == "000F" || C_SOG_TP_100 >= 2000)
                        {

                            C_SOG_TP_100 = 0;
                        }
                        else
                        {
                            if (C_SOG_TP_100 == 1000)
                            {
                                C_SOG_TP_100 = 0;
                            }
                            else if (C_SOG_TP_100 > 1000)
                            {
                                C_SOG_TP_100 = (C_SOG_TP_100 - 1000)/10;
                            }
                            else if (C_SOG_TP_100 < 1000)
                            {
                                C_SOG_TP_100 = (1000 - C_SOG_TP_100)/10;
                                C_SOG_TP_100 = C_SOG_TP_100 - (C_SOG_TP_100 * 2);
                            }
                        }
                        // The second word, at offsets 10 to 13, uses the identical rule.
                        if (_data.Substring(10, 2) + _data.Substring(12, 2) == "000F" || C_SAG_TP_100 >= 2000)
                        {

                            C_SAG_TP_100 = 0;
                        }
                        else
                        {
                            if (C_SAG_TP_100 == 1000)
                            {
                                C_SAG_TP_100 = 0;
                            }
                            else if (C_SAG_TP_100 > 1000)
                            {
                                C_SAG_TP_100 = (C_SAG_TP_100 - 1000)/10;
                            }
                            else if (C_SAG_TP_100 < 1000)
                            {
                                C_SAG_TP_100 = (1000 - C_SAG_TP_100)/10;
                                C_SAG_TP_100 = C_SAG_TP_100 - (C_SAG_TP_100 * 2);
                            }
                        }
                        // Values are returned in the order C_SOG_TP, C_SAG_TP.
                        List<string> l2 = new List<string>();
                        l2.Add(string.Format("{0:0.00}", C_SOG_TP_100));
                        l2.Add(string.Format("{0:0.00}", C_SAG_TP_100));
                        sensor2.SEN = l2.ToArray();
                        return sensor2;
                    }
                    else
                    {
                        // A rejected MODUL_2 frame yields two 999 values.
                        List<string> l2 = new List<string>();
                        l2.Add(string.Format("{0:0.00}",999));
                        l2.Add(string.Format("{0:0.00}", 999));
                        sensor2.SEN = l2.ToArray();
                        return sensor2;
                       
                    }
                
                case "MODUL_3":
                      MODUL_DATA sensor3 = new MODUL_DATA();
                    // There are four words, at offsets 6, 10, 14 and 18. The 22-character minimum
                    // covers the last word, which ends at offset 21.
                    if (!string.IsNullOrEmpty(_data) && _data.Length >= 22 && _data.Substring(0, 2) == "DD")
                    {
                      double? HEX_TO_DEC_B1_S1=SABITLER.ConvertHexToInt(_data.Substring(6,2))*256;
                      double? HEX_TO_DEC_B1_S2=SABITLER.ConvertHexToInt(_data.Substring(8,2));
                      double? BOYA_SOG_TP_100=HEX_TO_DEC_B1_S1+HEX_TO_DEC_B1_S2;

                      double? HEX_TO_DEC_B2_S1=SABITLER.ConvertHexToInt(_data.Substring(10,2))*256;
                      double? HEX_TO_DEC_B2_S2=SABITLER.ConvertHexToInt(_data.Substring(12,2));
                      double? BOYA_SAG_TP_100=HEX_TO_DEC_B2_S1+HEX_TO_DEC_B2_S2;

                      double? HEX_TO_DEC_B3_S1=SABITLER.ConvertHexToInt(_data.Substring(14,2))*256;
                      double? HEX_TO_DEC_B3_S2=SABITLER.ConvertHexToInt(_data.Substring(16,2));
                      double? BOYA_KEN_TP_100=HEX_TO_DEC_B3_S1+HEX_TO_DEC_B3_S2;

                      double? HEX_TO_DEC_B4_S1=SABITLER.ConvertHexToInt(_data.Substring(18,2))*256;
                      double? HEX_TO_DEC_B4_S2=SABITLER.ConvertHexToInt(_data.Substring(20,2));
                      double? BOYA_SARTER_100=HEX_TO_DEC_B4_S1+HEX_TO_DEC_B4_S2;

                        // Each of the four words gets the same zero-point decoding as the other
                        // hex modules: tenths around 1000, with 1000, 000F, and values of 2000 or
                        // more giving 0.
                        if (_data.Substring(6, 2) + _data.Substring(8, 2) == "000F" || BOYA_SOG_TP_100 >= 2000)
                        {

                            BOYA_SOG_TP_100 = 0;
                        }
                        else
                        {
                            if (BOYA_SOG_TP_100 == 1000)
                            {
                                BOYA_SOG_TP_100 = 0;
                            }
                            else if (BOYA_SOG_TP_100 > 1000)
                            {
                                BOYA_SOG_TP_100 = (BOYA_SOG_TP_100 - 1000)/10;
                            }
                            else if (BOYA_SOG_TP_100 < 1000)
                            {
                                BOYA_SOG_TP_100 = (1000 - BOYA_SOG_TP_100)/10;
                                BOYA_SOG_TP_100 = BOYA_SOG_TP_100 - (BOYA_SOG_TP_100 * 2);
                            }
                        }
                        if (_data.Substring(10, 2) + _data.Substring(12, 2) == "000F" || BOYA_SAG_TP_100 >= 2000)
                        {

                            BOYA_SAG_TP_100 = 0;
                        }
                        else
                        {
                            if (BOYA_SAG_TP_100 == 1000)
                            {
                                BOYA_SAG_TP_100 = 0;
                            }
                            else if (BOYA_SAG_TP_100 > 1000)
                            {
                                BOYA_SAG_TP_100 = (BOYA_SAG_TP_100 - 1000)/10;
                            }
                            else if (BOYA_SAG_TP_100 < 1000)
                            {
                                BOYA_SAG_TP_100 = (1000 - BOYA_SAG_TP_100)/10;
                                BOYA_SAG_TP_100 = BOYA_SAG_TP_100 - (BOYA_SAG_TP_100 * 2);
                            }
                        }
                        if (_data.Substring(14, 2) + _data.Substring(16, 2) == "000F" || BOYA_KEN_TP_100 >= 2000)
                        {

                            BOYA_KEN_TP_100 = 0;
                        }
                        else
                        {
                            if (BOYA_KEN_TP_100 == 1000)
                            {
                                BOYA_KEN_TP_100 = 0;
                            }
                            else if (BOYA_KEN_TP_100 > 1000)
                            {
                                BOYA_KEN_TP_100 = (BOYA_KEN_TP_100 - 1000)/10;
                            }
                            else if (BOYA_KEN_TP_100 < 1000)
                            {
                                BOYA_KEN_TP_100 = (1000 - BOYA_KEN_TP_100)/10;
                                BOYA_KEN_TP_100 = BOYA_KEN_TP_100 - (BOYA_KEN_TP_100 * 2);
                            }
                        }
                        // The last word, BOYA_SARTER, is at offsets 18 to 21. For example, 0384 is
                        // 900 and gives (1000-900)/10 = 10, then -10.
                        if (_data.Substring(18, 2) + _data.Substring(20, 2) == "000F" || BOYA_SARTER_100 >= 2000)
                        {

                            BOYA_SARTER_100 = 0;
                        }
                        else
                        {
                            if (BOYA_SARTER_100 == 1000)
                            {
                                BOYA_SARTER_100 = 0;
                            }
                            else if (BOYA_SARTER_100 > 1000)
                            {
                                BOYA_SARTER_100 = (BOYA_SARTER_100 - 1000)/10;
                            }
                            else if (BOYA_SARTER_100 < 1000)
                            {
                                BOYA_SARTER_100 = (1000 - BOYA_SARTER_100)/10;
                                BOYA_SARTER_100 = BOYA_SARTER_100 - (BOYA_SARTER_100 * 2);
                            }
                        }
                        
                        // Values are returned in the order BOYA_SOG_TP, BOYA_SAG_TP, BOYA_KEN_TP,
                        // BOYA_SARTER.
                        List<string> l3 = new List<string>();
                        l3.Add(string.Format("{0:0.00}", BOYA_SOG_TP_100));
                        l3.Add(string.Format("{0:0.00}",BOYA_SAG_TP_100));
                        l3.Add(string.Format("{0:0.00}",BOYA_KEN_TP_100));
                        l3.Add(string.Format("{0:0.00}",BOYA_SARTER_100));
                        sensor3.SEN = l3.ToArray();

                        return sensor3;
                    }
                    else
                    {
                        // A rejected MODUL_3 frame yields four 999 values.
                        List<string> l3 = new List<string>();
                        l3.Add(string.Format("{0:0.00}",999));
                        l3.Add(string.Format("{0:0.00}", 999));
                        l3.Add(string.Format("{0:0.00}",999));
                        l3.Add(string.Format("{0:0.00}", 999));
                        sensor3.SEN = l3.ToArray();
                        return sensor3;
                    }
                // An unknown module name gets null rather than a 999 array.
                default:
                    return null;
            }



        }
    }
}
