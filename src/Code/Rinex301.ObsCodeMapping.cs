/*
 * Picks measurement values for one satellite out of an epoch's value array, using a list of
 * three-character observation codes (measurement letter, band digit, attribute letter) to find
 * each value's position. obstype and val are index-aligned: IndexOf in the list gives the position
 * in val, so val must be at least as long as any matching index. The overloads that take an
 * observation object fill the pseudorange, phase, strength and Doppler fields of one band, and for
 * GLONASS and BeiDou they also fill a second set of fields ending in A, then return 0.0. The
 * overloads that take a Channel return a single value for a two-character request such as "C1" or
 * "P2". They search attributes in a fixed preference order and report the tracking channel through
 * GetChannel, GetCMPChannel or GetGALChannel, which key on an attribute letter and sometimes the
 * band digit. A value of exactly 0.0 counts as missing throughout, and StrToGPStime separately
 * parses a six-field time string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GPSData;

namespace Code
{
    public  partial class Rinex301
    {
        /// <summary>
        /// type[0] selects the band: '1' and '2' try attributes C then P, '3' tries I, Q, X, and
        /// any other first character leaves gloobs untouched. An attribute is taken as soon as its
        /// pseudorange code is listed, whatever its value. A listed code whose value is 0.0
        /// therefore still uses up its slot and leaves those fields as they were.
        /// </summary>
        public static double GetGLOObs(string type, List<string> obstype, double[] val, ref GlonassObsev gloobs)
        {
            int ind = 0;
            // flag counts the attributes already taken: while it is 0 the next listed attribute
            // fills the primary fields, and afterwards it fills the A fields, after which the loop
            // stops.
            int flag = 0;
            int i = 0;
            String str;
            string[] code2 = { "C", "P" };
            string[] code1 = { "C", "P" };
            string[] code5 = { "I", "Q", "X" };
            // Only the first character of type is read, so an empty type throws here.
            if (type[0] == '1')
            {
                for (i = 0; i < 2; i++)
                {
                    str = "C1" + code1[i];
                    // Example: with C1C and C1P both listed, i=0 fills C1, L1, S1 and D1 from the
                    // C attribute with Ch1 = GetChannel("C1") = CA. Then i=1 fills P1, L1A, S1A
                    // and D1A with Ch1A = GetChannel("P1") = P. With only C1P listed, its values
                    // land in the primary C1 fields instead.
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C1" + code1[i]);
                        // A value of exactly 0.0 counts as not observed, and the field keeps
                        // whatever it held before the call.
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.C1 = val[ind];
                            gloobs.Ch1 = GetChannel(code1[i] + "1");
                        }
                        // The phase, strength and Doppler codes reuse the attribute of the
                        // pseudorange code; each is looked up on its own and may be absent
                        // independently.
                        ind = obstype.IndexOf("L1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.L1 = val[ind];
                        }
                        ind = obstype.IndexOf("S1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.S1 = val[ind];
                        }
                        ind = obstype.IndexOf("D1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.D1 = val[ind];
                        }
                        flag += 1;
                    }
                    else if (obstype.Contains(str) && flag != 0)
                    {
                        ind = obstype.IndexOf("C1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.P1 = val[ind];
                            gloobs.Ch1A = GetChannel(code1[i] + "1");
                        }
                        ind = obstype.IndexOf("L1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.L1A = val[ind];
                        }
                        ind = obstype.IndexOf("S1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.S1A = val[ind];
                        }
                        ind = obstype.IndexOf("D1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.D1A = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '2')
            {
                for (i = 0; i < 2; i++)
                {
                    str = "C2" + code2[i];
                    // Band 2 follows the same pattern, but the first attribute found goes to P2
                    // and the second to C2A. With both C2C and C2P listed, C2C's values therefore
                    // sit in P2 and C2P's in C2A.
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.P2 = val[ind];
                            gloobs.Ch2 = GetChannel(code2[i] + "2");
                        }
                        ind = obstype.IndexOf("L2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.L2 = val[ind];
                        }
                        ind = obstype.IndexOf("S2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.S2 = val[ind];
                        }
                        ind = obstype.IndexOf("D2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.D2 = val[ind];
                        }
                        flag += 1;
                    }
                    else if (obstype.Contains(str) && flag != 0)
                    {
                        ind = obstype.IndexOf("C2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.C2A = val[ind];
                            gloobs.Ch2A = GetChannel(code2[i] + "2");
                        }
                        ind = obstype.IndexOf("L2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.L2A = val[ind];
                        }
                        ind = obstype.IndexOf("S2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.S2A = val[ind];
                        }
                        ind = obstype.IndexOf("D2" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.D2A = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '3')
            {
                // Band 3 tries I, Q and X in that order; because the loop breaks after the second
                // hit, at most two of them are stored.
                for (i = 0; i < 3; i++)
                {
                    str = "C3" + code5[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.P5 = val[ind];
                            // GetChannel receives "I3", "Q3" or "X3" here, giving CMPI, CMPQ or
                            // CMPX, since X followed by a digit other than 1 or 2 maps to CMPX.
                            gloobs.Ch5 = GetChannel(code5[i] + "3");
                        }
                        ind = obstype.IndexOf("L3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.L5 = val[ind];
                        }
                        ind = obstype.IndexOf("S3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.S5 = val[ind];
                        }
                        ind = obstype.IndexOf("D3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.D5 = val[ind];
                        }
                        flag += 1;
                    }
                    else if (obstype.Contains(str) && flag != 0)
                    {
                        ind = obstype.IndexOf("C3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.P5A = val[ind];
                            gloobs.Ch5A = GetChannel(code5[i] + "3");
                        }
                        ind = obstype.IndexOf("L3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.L5A = val[ind];
                        }
                        ind = obstype.IndexOf("S3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.S5A = val[ind];
                        }
                        ind = obstype.IndexOf("D3" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            gloobs.D5A = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            return 0.0;
        }
        /// <summary>
        /// Applies the same two-slot scheme to BeiDou: type[0] '1' reads band digits 2 and 1, '2'
        /// reads band 7 and '3' reads band 6, each over attributes I, Q, X. The first attribute
        /// found fills the primary fields and the second fills the A fields, after which the loop
        /// stops.
        /// </summary>
        public static double GetCMPObs(string type, List<string> obstype, double[] val, ref CmpObsev cmpobs)
        {
            int ind = 0;
            int flag = 0;
            int i = 0;
            String str, str2;
            string[] code1 = { "I", "Q", "X" };
            string[] code2 = { "I", "Q", "X" };
            string[] code5 = { "I", "Q", "X" };
            if (type[0] == '1')
            {
                for (i = 0; i < 3; i++)
                {
                    str = "C1" + code1[i];
                    str2 = "C2" + code1[i];
                    // The first attribute is accepted when either its band-2 or its band-1
                    // pseudorange code is listed. A later attribute reaches the A fields only when
                    // its band-1 pseudorange code is listed.
                    if ((obstype.Contains(str) || obstype.Contains(str2)) && flag == 0)
                    {
                        // The short-circuit || takes the band-2 code first and looks at band 1
                        // only when band 2 is absent; if band 2 is listed with 0.0, band 1 is not
                        // consulted. When both are absent, ind ends at -1 and nothing is assigned.
                        // Example: with C2I and C1I listed, C1 takes C2I's value.
                        if ((ind = obstype.IndexOf("C2" + code1[i])) >= 0 || (ind = obstype.IndexOf("C1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.C1 = val[ind];
                                // GetCMPChannel reads only the first character, so the appended
                                // digit has no effect: "I1" gives CMPI.
                                cmpobs.Ch1 = GetCMPChannel(code1[i] + "1");
                            }
                        }
                        if ((ind = obstype.IndexOf("L2" + code1[i])) >= 0 || (ind = obstype.IndexOf("L1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.L1 = val[ind];
                            }
                        }
                        if ((ind = obstype.IndexOf("S2" + code1[i])) >= 0 || (ind = obstype.IndexOf("S1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.S1 = val[ind];
                            }
                        }
                        if ((ind = obstype.IndexOf("D2" + code1[i])) >= 0 || (ind = obstype.IndexOf("D1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.D1 = val[ind];
                            }
                        }
                        flag += 1;
                    }
                    else if (obstype.Contains(str) && flag != 0)
                    {
                        if ((ind = obstype.IndexOf("C2" + code1[i])) >= 0 || (ind = obstype.IndexOf("C1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.P1 = val[ind];
                                cmpobs.Ch1A = GetCMPChannel(code1[i] + "1");
                            }
                        }
                        if ((ind = obstype.IndexOf("L2" + code1[i])) >= 0 || (ind = obstype.IndexOf("L1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.L1A = val[ind];
                            }
                        }
                        if ((ind = obstype.IndexOf("S2" + code1[i])) >= 0 || (ind = obstype.IndexOf("S1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.S1A = val[ind];
                            }
                        }
                        if ((ind = obstype.IndexOf("D2" + code1[i])) >= 0 || (ind = obstype.IndexOf("D1" + code1[i])) >= 0)
                        {
                            if (!(val[ind] == 0.0))
                            {
                                cmpobs.D1A = val[ind];
                            }
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '2')
            {
                // Band 2 reads band 7 codes only (C7, L7, S7, D7), with no fallback to another
                // band digit.
                for (i = 0; i < 3; i++)
                {
                    str = "C7" + code2[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.P2 = val[ind];
                            cmpobs.Ch2 = GetCMPChannel(code2[i] + "7");
                        }
                        ind = obstype.IndexOf("L7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.L2 = val[ind];
                        }
                        ind = obstype.IndexOf("S7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.S2 = val[ind];
                        }
                        ind = obstype.IndexOf("D7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.D2 = val[ind];
                        }
                        flag += 1;
                    }
                    else if (obstype.Contains(str) && flag != 0)
                    {
                        ind = obstype.IndexOf("C7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.C2A = val[ind];
                            cmpobs.Ch2A = GetCMPChannel(code2[i] + "7");
                        }
                        ind = obstype.IndexOf("L7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.L2A = val[ind];
                        }
                        ind = obstype.IndexOf("S7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.S2A = val[ind];
                        }
                        ind = obstype.IndexOf("D7" + code2[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.D2A = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '3')
            {
                // Band 3 reads band 6 codes, filling the primary fields from the first listed
                // attribute and the A fields from the second.
                for (i = 0; i < 3; i++)
                {
                    str = "C6" + code5[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.P5 = val[ind];
                            cmpobs.Ch5 = GetCMPChannel(code5[i] + "6");
                        }
                        ind = obstype.IndexOf("L6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.L5 = val[ind];
                        }
                        ind = obstype.IndexOf("S6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.S5 = val[ind];
                        }
                        ind = obstype.IndexOf("D6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.D5 = val[ind];
                        }
                        flag += 1;
                    }
                    else if (obstype.Contains(str) && flag != 0)
                    {
                        ind = obstype.IndexOf("C6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.P5A = val[ind];
                            cmpobs.Ch5A = GetCMPChannel(code5[i] + "6");
                        }
                        ind = obstype.IndexOf("L6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.L5A = val[ind];
                        }
                        ind = obstype.IndexOf("S6" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            cmpobs.S5A = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            return 0.0;
        }
        /// <summary>
        /// Galileo bands are chosen by type[0]: '1' tries attributes C, A, B, X, Z, and '5', '7'
        /// and '8' try I, Q, X. Only one attribute is stored per band, because the loop breaks on
        /// the first attribute whose pseudorange code is listed, even if all its values are 0.0.
        /// Any other first character leaves galobs untouched.
        /// </summary>
        public static double GetGALObs(string type, List<string> obstype, double[] val, ref GALObsev galobs)
        {
            int ind = 0;
            int flag = 0;
            int i = 0;
            string str;
            string[] code1 = { "C", "A", "B", "X", "Z" };
            string[] code5 = { "I", "Q", "X" };
            string[] code7 = { "I", "Q", "X" };
            string[] code8 = { "I", "Q", "X" };
            if (type[0] == '1')
            {
                for (i = 0; i < 5; i++)
                {
                    str = "C1" + code1[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.C1 = val[ind];
                            // GetGALChannel maps "C1" to GALC, "A1" to GALA, "B1" to GALB, "X1" to
                            // GALXL1 and "Z1" to GALZ.
                            galobs.Ch1 = GetGALChannel(code1[i] + "1");
                        }
                        ind = obstype.IndexOf("L1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.L1 = val[ind];
                        }
                        ind = obstype.IndexOf("S1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.S1 = val[ind];
                        }
                        ind = obstype.IndexOf("D1" + code1[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.D1 = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '5')
            {
                for (i = 0; i < 3; i++)
                {
                    str = "C5" + code5[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C5" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.C5 = val[ind];
                            // The bands other than 1 use GetChannel instead, so "I5", "Q5" and
                            // "X5" give CMPI, CMPQ and CMPX; the same holds for bands 7 and 8.
                            galobs.Ch5 = GetChannel(code5[i] + "5");
                        }
                        ind = obstype.IndexOf("L5" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.L5 = val[ind];
                        }
                        ind = obstype.IndexOf("S5" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.S5 = val[ind];
                        }
                        ind = obstype.IndexOf("D5" + code5[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.D5 = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '7')
            {
                for (i = 0; i < 3; i++)
                {
                    str = "C7" + code7[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C7" + code7[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.C7 = val[ind];
                            galobs.Ch7 = GetChannel(code7[i] + "7");
                        }
                        ind = obstype.IndexOf("L7" + code7[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.L7 = val[ind];
                        }
                        ind = obstype.IndexOf("S7" + code7[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.S7 = val[ind];
                        }
                        ind = obstype.IndexOf("D7" + code7[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.D7 = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            else if (type[0] == '8')
            {
                for (i = 0; i < 3; i++)
                {
                    str = "C8" + code8[i];
                    if (obstype.Contains(str) && flag == 0)
                    {
                        ind = obstype.IndexOf("C8" + code8[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.C8 = val[ind];
                            galobs.Ch8 = GetChannel(code8[i] + "8");
                        }
                        ind = obstype.IndexOf("L8" + code8[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.L8 = val[ind];
                        }
                        ind = obstype.IndexOf("S8" + code8[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.S8 = val[ind];
                        }
                        ind = obstype.IndexOf("D8" + code8[i]);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            galobs.D8 = val[ind];
                        }
                        flag += 1;
                        break;
                    }
                }
            }
            return 0.0;
        }
        /// <summary>
        /// Returns one GPS value for a two-character request such as "C1", "L2" or "P5"; the first
        /// candidate code that is listed with a nonzero value wins and sets ch. A band digit other
        /// than 1, 2 or 5 leaves the loop empty, so the result is 0.0 with ch set to NOCHANNEL. A
        /// type shorter than two characters throws.
        /// </summary>
        public static double GetGPSObs(string type, List<string> obstype, double[] val, ref Channel ch)
        {
            int ind = 0;
            int flag = 0;
            string str;
            string[] code1 = { "C", "P", "Y", "W", "X", "S", "L", "M" };
            string[] code2 = { "" };
            string[] code2p = { "P", "Y", "W", "X", "C", "S", "L", "M", "D" };
            string[] code5 = { "I", "Q", "X" };
            int k;
            // flag holds the length of the chosen attribute list (8, 9 or 3) and bounds k; it is
            // not a counter here.
            if (type[1] == '1')
            {
                flag = 8;
                code2 = code1.ToArray();
            }
            else if (type[1] == '2')
            {
                flag = 9;
                code2 = code2p.ToArray();
            }
            else if (type[1] == '5')
            {
                flag = 3;
                code2 = code5.ToArray();
            }
            // Example: "L2" runs k from 0 to 8 over L2P, L2Y, L2W, L2X, L2C, L2S, L2L, L2M and
            // L2D. A hit on L2X gives ch = GetChannel("X2") = RL2.
            for (k = 0; k < flag; k++)
            {
                // A request starting with C skips attribute index 0. "C1" therefore searches C1P,
                // C1Y, C1W, C1X, C1S, C1L and C1M, and "C5" searches C5Q then C5X.
                if (type[0] != 'C' || k != 0)
                {
                    // "P5" is rewritten to "C5" on its first pass, and from then on type starts
                    // with C. "P5" thus searches C5I, C5Q and C5X, one more code than "C5".
                    // Reassigning the parameter does not change the caller's string.
                    if (type == "P5")
                    {
                        type = "C5";
                    }
                    str = type + code2[k];
                    // Other P requests read pseudorange codes. "P1" tries only C1P and breaks on
                    // the next pass, while "P2" walks C2P, C2Y, C2W, C2X, C2C, C2S, C2L, C2M and
                    // C2D.
                    if (type[0] == 'P' && type[1] != '5')
                    {
                        if (type[1] == '1')
                        {
                            str = "C1P";
                            if (k > 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            str = "C2" + code2[k];
                        }
                    }
                    ind = obstype.IndexOf(str);
                    // Example: for "C1", if C1P is listed with 0.0, C1Y is absent and C1W is
                    // nonzero, the C1W value is returned with ch = GetChannel("W1") = AS.
                    if (ind >= 0 && (!(val[ind] == 0.0)))
                    {
                        // The channel is derived from the attribute letter of the observation
                        // code, passed first and followed by the band digit.
                        ch = GetChannel(str.Substring(2) + str[1]);
                        return val[ind];
                    }
                }
            }
            // Reached only when no candidate code is listed with a nonzero value.
            ch = Channel.NOCHANNEL;
            return 0.0;
        }
        /// <summary>
        /// Returns one BeiDou value for a request such as "C1", "L2" or "P5", trying attributes I,
        /// Q, X in order. Band 1 looks at band-2 codes first and then band-1 codes, band 2 reads
        /// band-7 codes, and band 5 reads band-6 codes. On success ch is set from the attribute
        /// letter; when nothing matches, the result is 0.0 and ch keeps whatever it held.
        /// </summary>
        public static double GetCMPObs(string orgtype, List<string> obstype, double[] val, ref Channel ch)
        {
            int ind = 0;
            int flag = 0;
            string str, str2;
            string[] code1 = { "I", "Q", "X" };
            flag = 3;
            var k = 0;
            string type = null, type2 = null;
            for (k = 0; k < flag; k++)
            {
                // type and type2 are reset from orgtype on every pass, because the Replace calls
                // below rewrite them.
                type = orgtype;
                type2 = orgtype;
                if (type[0] != 'P' || k != 0)
                {
                    if (type[0] == 'P')
                    {
                        type = type.Replace('P', 'C');
                    }
                    if (type[1] == '1')
                    {
                        // type2 keeps the band-1 form so it can serve as the fallback below. For
                        // other bands it stays equal to orgtype and is not read.
                        type2 = type;
                        type = type.Replace('1', '2');
                    }
                    else if (type[1] == '2')
                    {
                        // Example: "L2" becomes "L7" and "P2" becomes "C2" and then "C7", so "P2"
                        // searches C7Q and C7X.
                        type = type.Replace('2', '7');
                    }
                    else if (type[1] == '5')
                    {
                        type = type.Replace('5', '6');
                    }
                    str = type + code1[k];
                    str2 = type2 + code1[k];
                    ind = obstype.IndexOf(str);
                    if (ind >= 0 && (!(val[ind] == 0.0)))
                    {
                        ch = GetCMPChannel(code1[k]);
                        return val[ind];
                    }
                    else if (orgtype[1] == '1')
                    {
                        ind = obstype.IndexOf(str2);
                        if (ind >= 0 && (!(val[ind] == 0.0)))
                        {
                            ch = GetCMPChannel(code1[k]);
                            return val[ind];
                        }
                    }
                }

            }
            return 0.0;
        }
        /// <summary>
        /// Serves as the GLONASS counterpart of the GPS lookup: bands 1 and 2 try attributes P then
        /// C, and band 3 tries I, Q, X. A failed search leaves ch as it was, and a band digit other
        /// than 1, 2 or 3 returns 0.0 at once.
        /// </summary>
        public static double GetGLOObs(string type, List<string> obstype, double[] val, ref Channel ch)
        {
            int ind = 0;
            int flag = 0;
            string str;
            string[] code2 = { "P", "C" };
            string[] code1 = { "" };
            string[] code5 = { "I", "Q", "X" };
            int k;
            if (type[1] == '1' || type[1] == '2')
            {
                flag = 2;
                code1 = code2.ToArray();
            }
            else if (type[1] == '3')
            {
                flag = 3;
                code1 = code5.ToArray();
            }
            for (k = 0; k < flag; k++)
            {
                // Skipping index 0 for C requests means "C1" and "C2" look only at C1C and C2C,
                // and "C3" looks at C3Q then C3X. "L1" tries L1P then L1C.
                if (type[0] != 'C' || k != 0)
                {
                    if (type == "P3")
                    {
                        type = "C3";
                    }
                    str = type + code1[k];
                    // "P1" reads only C1P and "P2" reads C2P then C2C. "P3" is already rewritten
                    // to "C3", so it takes the general path through C3I, C3Q and C3X.
                    if (type[0] == 'P' && type[1] != '3')
                    {
                        if (type[1] == '1')
                        {
                            str = "C1P";
                            if (k > 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            str = "C2" + code1[k];
                        }
                    }
                    ind = obstype.IndexOf(str);
                    if (ind >= 0 && (!(val[ind] == 0.0)))
                    {
                        // Example: a hit on C1P gives GetChannel("P1") = P, on C1C gives CA, and
                        // on C3I gives CMPI.
                        ch = GetChannel(str.Substring(2) + str[1]);
                        return val[ind];
                    }
                }
            }
            return 0.0;
        }
        /// <summary>
        /// Reads only the first character, so band digits that callers append are ignored. A letter
        /// other than I, Q or X gives NOCHANNEL, and an empty string throws.
        /// </summary>
        public static Channel GetCMPChannel(string obstype)
        {
            switch (obstype[0])
            {
                case 'I':
                    return Channel.CMPI;
                case 'Q':
                    return Channel.CMPQ;
                case 'X':
                    return Channel.CMPX;
                default:
                    return Channel.NOCHANNEL;
            }
        }
        /// <summary>
        /// Extends the mapping of GetCMPChannel with D, P, Z and A, which give band-specific
        /// channels. Like GetCMPChannel, it reads only the first character.
        /// </summary>
        public static Channel GetCMPChannel_(string obstype)
        {
            switch (obstype[0])
            {
                case 'I':
                    return Channel.CMPI;
                case 'Q':
                    return Channel.CMPQ;
                case 'X':
                    return Channel.CMPX;
                case 'D':
                    return Channel.CMP7D;
                case 'P':
                    return Channel.CMP7P;
                case 'Z':
                    return Channel.CMP7XZ;
                case 'A':
                    return Channel.CMP6A;
                default:
                    return Channel.NOCHANNEL;
            }
        }
        /// <summary>
        /// Maps a code to a channel by its first character. The second character is consulted only
        /// for S, L and X, and must then be present. Callers pass the attribute first, as in "P1".
        /// </summary>
        public static Channel GetChannel(string obstype)
        {
            // An empty string throws IndexOutOfRangeException here.
            switch (obstype[0])
            {
                case 'P':
                    return Channel.P;
                case 'C':
                    return Channel.CA;
                // Example: the GPS lookup passes "W1" for a C1W hit, which lands here on AS.
                case 'W':
                    return Channel.AS;
                case 'S':
                    if (obstype[1] == '1')
                    {
                        return Channel.SL1;
                    }
                    else if (obstype[1] == '2')
                    {
                        return Channel.SL2;
                    }
                    else
                    {
                        return Channel.NOCHANNEL;
                    }
                case 'L':
                    if (obstype[1] == '1')
                    {
                        return Channel.CL1;
                    }
                    else if (obstype[1] == '2')
                    {
                        return Channel.CL2;
                    }
                    else
                    {
                        return Channel.NOCHANNEL;
                    }
                // X followed by a digit other than 1 or 2, such as "X3" or "X5", gives CMPX rather
                // than NOCHANNEL.
                case 'X':
                    if (obstype[1] == '1')
                    {
                        return Channel.RL1;
                    }
                    else if (obstype[1] == '2')
                    {
                        return Channel.RL2;
                    }
                    else
                    {
                        return Channel.CMPX;
                    }
                case 'Y':
                    return Channel.Y;
                case 'M':
                    return Channel.M;
                case 'N':
                    return Channel.CODELESS;
                case 'I':
                    return Channel.CMPI;
                case 'Q':
                    return Channel.CMPQ;
                default:
                    return Channel.NOCHANNEL;
            }
        }
        public static Channel GetGALChannel(string obstype)
        {

            switch (obstype[0])
            {
                case 'A':
                    return Channel.GALA;
                case 'B':
                    return Channel.GALB;
                case 'C':
                    return Channel.GALC;
                case 'I':
                    return Channel.CMPI;

                case 'X':
                    if (obstype[1] == '1')
                    {
                        return Channel.GALXL1;
                    }
                    else if (obstype[1] == '5' || obstype[1] == '7' || obstype[1] == '8')
                    {
                        return Channel.CMPX;
                    }
                    else if (obstype[1] == '6')
                    {
                        return Channel.GALXL1;
                    }
                    else
                    {
                        return Channel.NOCHANNEL;
                    }
                case 'Z':
                    return Channel.GALZ;
                case 'Q':
                    return Channel.CMPQ;
                default:
                    return Channel.NOCHANNEL;
            }
        }

        //对时间字符串对象进行解析
        public static bool StrToGPStime(string str, ref GPStime time)
        {
            // Fields are split on the space character only, and RemoveEmptyEntries collapses runs
            // of spaces. Tabs are not separators, so a tab-separated line fails the count check.
            string[] strs = { " " };
            string[] temp;
            try
            {
                temp = str.Split(strs, StringSplitOptions.RemoveEmptyEntries);
                // Exactly six fields are required: year, month, day, hour, minute and a possibly
                // fractional second. Extra trailing fields make the whole parse fail rather than
                // being ignored.
                if (temp.Length != 6)
                {
                    return false;
                }
                // The seconds field is parsed with the invariant culture, so its decimal separator
                // is always a dot whatever the machine's locale.
                int year = int.Parse(temp[0]), month = int.Parse(temp[1]), day = int.Parse(temp[2]);
                int hour = int.Parse(temp[3]), minute = int.Parse(temp[4]);
                double second = double.Parse(temp[5], CultureInfo.InvariantCulture);
                // time is assigned only after all six parses and the GPStime construction succeed,
                // so a false result leaves the caller's value unchanged.
                time = new GPStime(year, month, day, hour, minute, second);
            }
            catch
            {
                // Any exception becomes false, including one from a null str, a non-numeric field
                // or an integer out of int range.
                return false;
            }
            return true;
        }
    }
}
