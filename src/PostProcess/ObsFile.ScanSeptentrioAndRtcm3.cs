/*
 * Two private scanners read a binary static observation file through a BinaryReader and fill the
 * shared obsfileheader, plus the caller's epoch and ephemeris lists, which are appended to and
 * never cleared. Each first reads a fixed-size header block at fixed byte offsets to get the date,
 * station, antenna and receiver details. It then rewinds the stream and feeds it in chunks to a
 * stream decoder, pulling out finished epochs, ephemerides and other records after every chunk.
 * Ephemerides are merged by reference time and PRN, so a later duplicate replaces the earlier one.
 * After the pass, each derives interval, time span, approximate position and leap seconds, writing
 * leap seconds into ProDoc.ProInfo.UTCLeap and OFileHeader.UTCLeap, and returns a list of integer
 * status codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

using System.Runtime.Serialization;

using AntennaAndReceiver;
using Position;
using GPSData;
using Code;

namespace PostProcess
{
  /// <summary>
  /// <c>ObsFile</c>类,用来描述后处理软件里所要操作的观测文件。
  /// </summary>
  public partial class ObsFile : ISerializable
  {
    /// <summary>
    ///  扫描星网数据格式的静态观测文件。
    /// </summary>
    /// <returns>是否成功(0成功,负1没有点名,1没有天线偏心高,2没有平面坐标,</returns>
    /// <returns>3,数据长度小于10分钟,</returns>
    /// <returns>负11测站时间与GPS周时间冲突,负６接收机ID非数字,２本机信息源错误以及错误信息数量</returns>
    private List<int> iScanSeptentrio(BinaryReader BReader, ref List<EpochObserv> GNSSOdatas,
        ref List<NavData> broadcastEphemeris, ref List<GLONav> GLOEphemeris,
        ref List<CMPNav> CMPEphemeris,ref List<GALNav> GALEphemeris,ref List<NavData> QZSSEphemeris)
    {
      // Status codes pile up here and are all returned together. Only a missing date ends the scan
      // early. The 2048-byte buffer holds the 256-byte header first and later each 2000-byte chunk
      // of the stream.
      List<int> errCode = new List<int>();
      byte[] tempBBuff = new byte[2048];

      // The header is read from the very start of the stream. The full stream is read again later
      // from offset 0, so the decoder also sees these header bytes.
      BReader.BaseStream.Seek(0, SeekOrigin.Begin);
      //文件头256字节
      BReader.Read(tempBBuff, 0, 256);

      // Byte 23 holds one ASCII digit. Only "2" selects encoding 2, which widens the station-ID
      // field read later from 10 to 11 characters. Anything else, including a non-digit, keeps
      // encoding 1.
      int encodeType = 1;
      string stemp = System.Text.Encoding.ASCII.GetString(tempBBuff, 23, 1);
      int itemp = 0;
      if (Int32.TryParse(stemp, out itemp) && itemp == 2)
        encodeType = 2;

      // 静态文件扫描开始
      string strFileRInfo = Encoding.ASCII.GetString(tempBBuff, 49, 15);
      // The 15-character field at offset 49 must contain "Date:". The date is then parsed from the
      // 10 characters after the 5-character prefix, which assumes the prefix starts the field.
      // Without it the method returns code -4 right away, and nothing after this point runs.
      int indexOfFileInfo = strFileRInfo.IndexOf("Date:");
      if (indexOfFileInfo >= 0)
        obsfileheader.quadatiaTime = new GPStime(DateTime.Parse(strFileRInfo.Substring(5, 10)));
      else
      {
        errCode.Add(-4);
        return errCode;
      }

      string ssttnn = Encoding.ASCII.GetString(tempBBuff, 75, 11);
      // The marker name is taken only when "Pt:" starts the 11-byte field. It is the next 8
      // characters, trimmed and with NULs removed.
      if (ssttnn.IndexOf("Pt:") == 0)
        obsfileheader.MarkerName = ssttnn.Substring(3, 8).Trim().Replace("\0", "");
      if (obsfileheader.MarkerName == "")
        errCode.Add(-1);   // 没有点名

      //初始天线的近似坐标
      double Lat = BitConverter.ToDouble(tempBBuff, 90);
      // Latitude and longitude are 8-byte doubles at offsets 90 and 98, and height is a 4-byte
      // float at 106. The range checks treat latitude and longitude as radians. A value outside
      // ±π/2, ±π or ±20000, or all three values near zero, rejects the header position.
      double Long = BitConverter.ToDouble(tempBBuff, 98);
      double H = (double)BitConverter.ToSingle(tempBBuff, 106);
      bool bInitPos = true;
      if (Math.Abs(Lat) > Math.PI / 2 ||
          Math.Abs(Long) > Math.PI ||
          Math.Abs(H) > 20000.00)
        bInitPos = false;
      else if (Math.Abs(Lat) < 1e-20 && Math.Abs(Long) < 1e-20 && Math.Abs(H) < 1e-20)
        bInitPos = false;

      if (bInitPos)
        obsfileheader.ApproxPos = new GeoPosition(Lat, Long, H).ConvertToSpatialPosition();

      //测站处理间隔
      obsfileheader.Internal = BitConverter.ToUInt16(tempBBuff, 110) / 1000;

      // Only leap-second values above 8 overwrite the project-wide value. A zero or small byte
      // leaves whatever ProDoc.ProInfo.UTCLeap already held.
      int iGPSUTCLeap = tempBBuff[112];

      if (iGPSUTCLeap > 8)
        ProDoc.ProInfo.UTCLeap = iGPSUTCLeap;

      //用户提取HP/SV配置状态
      if (tempBBuff[129] == (byte)0)
        obsfileheader.AntHType = 1;
      else
        obsfileheader.AntHType = 0;

      //天线高 129 130 131(padding)
      obsfileheader.AntiHeight = (double)BitConverter.ToUInt16(tempBBuff, 130);
      // The height is stored as unsigned millimetres at offset 130. For example, 1523 becomes
      // 1.523 m. The AntHType set just above is 1 when byte 129 is zero and 0 otherwise.
      obsfileheader.AntiHeight /= 1000.0;


      //天线偏心量
      obsfileheader.deltaE = (double)BitConverter.ToInt32(tempBBuff, 132) / 1000.0;//134
      // Both eccentricities are signed 32-bit millimetre counts, so negative offsets survive. For
      // example, -250 becomes -0.25 m.
      obsfileheader.deltaN = (double)BitConverter.ToInt32(tempBBuff, 136) / 1000.0;//138

      //天线型号
      string tempstrAntName = Encoding.ASCII.GetString(tempBBuff, 140, 20).Trim().Replace("\0", "");
      // An antenna is built only from a non-blank 20-byte model name. A blank or "unknown" name is
      // replaced below by an antenna built from the rover comment, so the comment must be read
      // first.
      if (tempstrAntName != "")
        obsfileheader.ant = new Antenna(tempstrAntName);

      //string *用户提取测站按类型（接收机型号）
      string strReceiverType = Encoding.ASCII.GetString(tempBBuff, 160, 12);
      // Known bracketed receiver codes in the 12-byte field are mapped to fixed Receiver names.
      // The order of tests matters only if a field held two codes.
      if (strReceiverType.Contains("[HD188S]"))
      {
        obsfileheader.rover = new Receiver("HD5800", "", "HD5800");
      }
      else if (strReceiverType.Contains("[HDV8SS]"))
      {
        obsfileheader.rover = new Receiver("HD-V8", "", "V8");
      }
      else if (strReceiverType.Contains("[HDV9SS]"))
      {
        obsfileheader.rover = new Receiver("HD-V9", "", "V9");
      }
      else if (strReceiverType.Contains("[HDV30S]") || strReceiverType.Contains("[HDV31S]"))
      {
        obsfileheader.rover = new Receiver("HD-V30", "", "V30");
      }
      else if (strReceiverType.Contains("[iRTK]"))
      {
        obsfileheader.rover = new Receiver("iRTK", "", "iRTK");
      }
      else if (strReceiverType.Contains("[HDH32G]") || strReceiverType.Contains("[HDH32S]"))
      {
        obsfileheader.rover = new Receiver("HDH32", "", "HDH32");
      }
      else
      {
        // For unmapped codes, the text between the first '[' and the first ']' is used. For
        // example, "[XYZ1]" gives "XYZ1". A missing or empty pair such as "[]" leaves "unknown".
        string strrov = "unknown";
        int rovInd = strReceiverType.IndexOf('[');
        int rovInd2 = strReceiverType.IndexOf(']');
        if (rovInd >= 0 && rovInd2 > rovInd + 1)
          strrov = strReceiverType.Substring(rovInd + 1, rovInd2 - rovInd - 1);

        obsfileheader.rover = new Receiver(strrov, "", strrov);
      }

      //接收机用户自定义注释
      string Strcomments;
      // A first byte of 0xFF marks the 8-byte comment as absent. The comment is kept only up to
      // the first NUL. A NUL at index 0, or no NUL within the 8 bytes, leaves Comment unchanged.
      if (tempBBuff[224] != 255)//0xFF
      {
        Strcomments = Encoding.ASCII.GetString(tempBBuff, 224, 8);
        int iCommentDex = Strcomments.IndexOf('\0');
        if (iCommentDex > 0)
          obsfileheader.rover.Comment = Strcomments.Substring(0, iCommentDex);
      }

      //文件创建机构
      string strAgency;
      // The agency field follows the same rules as the comment over 20 bytes. It needs a 0xFF-free
      // first byte and a NUL after at least one character.
      if (tempBBuff[232] != 255)//0xFF
      {
        strAgency = Encoding.ASCII.GetString(tempBBuff, 232, 20);
        int itemp00 = strAgency.IndexOf('\0');
        if (itemp00 > 0)
          obsfileheader.agency = strAgency.Substring(0, itemp00);
      }

      //天线配置文件不存在
      if (tempstrAntName == "" || tempstrAntName.ToLower() == "unknown")
        obsfileheader.ant = new Antenna(obsfileheader.rover.Comment);

      BReader.BaseStream.Seek(150L, SeekOrigin.Begin);
      int istatID = 0;
      // The ID text after "ID" skips three characters, and its spaces become zeros before parsing.
      // For example, "ID:   1234" gives "0001234", which is 1234. On a parse failure a fixed
      // fallback ID is used and code -6 is recorded.
      if (encodeType == 1)
      {
        string tempstr2 = Encoding.ASCII.GetString(tempBBuff, 179, 10);
        if (!Int32.TryParse(tempstr2.Substring(tempstr2.IndexOf("ID") + 3, tempstr2.Length - (tempstr2.IndexOf("ID") + 3)).Replace(' ', '0')
            , out istatID))
        {
          istatID = 1234567;
          errCode.Add(-6);
        }
      }
      else if (encodeType == 2)
      {
        string tempstr2 = Encoding.ASCII.GetString(tempBBuff, 179, 11);
        if (!Int32.TryParse(tempstr2.Substring(tempstr2.IndexOf("ID") + 3, tempstr2.Length - (tempstr2.IndexOf("ID") + 3)).Replace(' ', '0')
            , out istatID))
        {
          istatID = 12345678;
          errCode.Add(-6);
        }
      }

      obsfileheader.RoverID = istatID.ToString();

      //扫描时计算这些量
      double trueHeight;
      // Antennas without their own data use GetTruePRPHeight, and the others use GetBottomHeight,
      // both fed the raw height and AntHType. A false result adds code 1, but trueHeight is still
      // stored below.
      if (obsfileheader.ant.isHaveAntaData == false)
      {
        if (!obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out trueHeight))
          errCode.Add( 1);
      }
      else
      {
        if (!obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out trueHeight))
          errCode.Add( 1);
      }

      obsfileheader.trueAntiHeight = trueHeight;

      //给GPS观测值类型列表赋值
      obsfileheader.GPSObsType[0] = 1; //C1
      // These are presence flags in the header's observation-type table. The L5 flags at 6, 9 and
      // 12 are set only after the scan finds BDS P5 or L5 data.
      obsfileheader.GPSObsType[4] = 1; //C2
      obsfileheader.GPSObsType[2] = 1; //P1
      obsfileheader.GPSObsType[5] = 1; //P2
      obsfileheader.GPSObsType[7] = 1; //L1
      obsfileheader.GPSObsType[8] = 1; //L2
      obsfileheader.GPSObsType[10] = 1;  //D1
      obsfileheader.GPSObsType[11] = 1;  //D2

      //官方星网格式
      SeptentrioDecoder pbStream = new SeptentrioDecoder();

      // LastTime holds the last accepted epoch. minInternal starts at MaxValue and is lowered to
      // the smallest positive gap seen. spNum and the spX, spY and spZ sums feed the fallback
      // position averaged after the loop.
      int iReadBytes = 0;
      bool Isfirst = true;
      obsfileheader.EpochNum = 0;
      double minInternal = double.MaxValue;
      GPStime LastTime = new GPStime();
      int spNum = 0;
      double spX = 0, spY = 0, spZ = 0;

      BReader.BaseStream.Seek(0, SeekOrigin.Begin);
      try
      {
        do
        {
          // The loop reads up to 2000 bytes per pass and stops after a read returns 0. That final
          // pass still hands a zero-length chunk to the decoder and checks its flags once more.
          iReadBytes = BReader.Read(tempBBuff, 0, 2000);
          pbStream.DecodeStream(tempBBuff, 0, iReadBytes);

          //处理GNSS观测值
          if (pbStream._bIs_1004Finished)
          {
            // The first epoch sets both start and end. Each later epoch must be strictly after the
            // last accepted one, or it is skipped without updating LastTime. For example, epochs
            // at 0, 1, 1 and 2 s keep 0, 1 and 2, giving minInternal = 1.
            EpochObserv[] newEpochs = pbStream.GetGNSSEpochdatas();

            for (int i = 0; i < newEpochs.Length; i++)
            {
              if (Isfirst)
              {
                obsfileheader.startTime = newEpochs[i].EpochTime.Clone();
                obsfileheader.endTime = newEpochs[i].EpochTime.Clone();

                Isfirst = false;
              }
              else
              {
                double interVal = newEpochs[i].EpochTime - LastTime;
                if (interVal <= 0)
                  continue;
                obsfileheader.endTime = newEpochs[i].EpochTime.Clone();
                if (interVal < minInternal)
                  minInternal = interVal;
              }

              GNSSOdatas.Add(newEpochs[i]);
              LastTime = newEpochs[i].EpochTime.Clone();
            }

          }

          //GPS星历
          if (pbStream._bIs_1019Finished)
          {
            // This is a linear search on reference time and PRN, so a repeat replaces the stored
            // record in place. Only records not seen before touch NavStartWeek, which is set once,
            // and NavEndWeek, which tracks the last new record.
            NavData[] newNavDatas = pbStream.GetGPSNdatas();
            for (int i = 0; i < newNavDatas.Length; i++)
            {
              bool bContained = false;
              for (int j = 0; j < broadcastEphemeris.Count; j++)
              {
                if (broadcastEphemeris[j].referenceTime.Equals(newNavDatas[i].referenceTime)
                    && broadcastEphemeris[j].ulPRN == newNavDatas[i].ulPRN)
                {
                  bContained = true;
                  broadcastEphemeris[j] = newNavDatas[i];
                  break;
                }
              }

              if (!bContained)
              {
                broadcastEphemeris.Add(newNavDatas[i]);

                if (obsfileheader.NavStartWeek == 0)
                  obsfileheader.NavStartWeek = newNavDatas[i].referenceTime.Week;
                obsfileheader.NavEndWeek = newNavDatas[i].referenceTime.Week;
              }

            }
          }

          //GLONASS星历
          if (pbStream._bIs_1020Finished)
          {
            // GLONASS records use the same merge rule. A new record carrying leapseconds above 8
            // overrides the project leap seconds, so the last such record decoded wins.
            GLONav[] newGLONavDatas = pbStream.GetGLONdatas();
            for (int i = 0; i < newGLONavDatas.Length; i++)
            {
              bool bContained = false;
              for (int j = 0; j < GLOEphemeris.Count; j++)
              {
                if (GLOEphemeris[j].referenceTime.Equals(newGLONavDatas[i].referenceTime)
                    && GLOEphemeris[j].prn == newGLONavDatas[i].prn)
                {
                  bContained = true;
                  GLOEphemeris[j] = newGLONavDatas[i];
                  break;
                }
              }
              if (!bContained)
              {
                GLOEphemeris.Add(newGLONavDatas[i]);

                if (newGLONavDatas[i].leapseconds > 8)
                  ProDoc.ProInfo.UTCLeap = newGLONavDatas[i].leapseconds;
              }
            }
          }

          //北斗星历
          if (pbStream._bIs_1021Finished)
          {
            // BDS records share NavStartWeek and NavEndWeek with GPS, Galileo and QZSS. The start
            // week comes from whichever system yields a new record first.
            CMPNav[] newCMPNavDatas = pbStream.GetCMPNdatas();
            for (int i = 0; i < newCMPNavDatas.Length; i++)
            {
              bool bContained = false;
              for (int j = 0; j < CMPEphemeris.Count; j++)
              {
                if (CMPEphemeris[j].referenceTime.Equals(newCMPNavDatas[i].referenceTime)
                    && CMPEphemeris[j].ulPRN == newCMPNavDatas[i].ulPRN)
                {
                  bContained = true;
                  CMPEphemeris[j] = newCMPNavDatas[i];
                  break;
                }
              }

              if (!bContained)
              {
                CMPEphemeris.Add(newCMPNavDatas[i]);

                if (obsfileheader.NavStartWeek == 0)
                  obsfileheader.NavStartWeek = newCMPNavDatas[i].referenceTime.Week;
                obsfileheader.NavEndWeek = newCMPNavDatas[i].referenceTime.Week;
              }

            }
          }

          //GAL星历
          if (pbStream._bIs_1122Finished)
          {
            // Galileo records follow the same merge rule and also update the shared navigation
            // week range.
            GALNav[] newGALNavDatas = pbStream.GetGALNdatas();
            for (int i = 0; i < newGALNavDatas.Length; i++)
            {
              bool bContained = false;
              for (int j = 0; j < GALEphemeris.Count; j++)
              {
                if (GALEphemeris[j].referenceTime.Equals(newGALNavDatas[i].referenceTime)
                    && GALEphemeris[j].ulPRN == newGALNavDatas[i].ulPRN)
                {
                  bContained = true;
                  GALEphemeris[j] = newGALNavDatas[i];
                  break;
                }
              }

              if (!bContained)
              {
                GALEphemeris.Add(newGALNavDatas[i]);

                if (obsfileheader.NavStartWeek == 0)
                  obsfileheader.NavStartWeek = newGALNavDatas[i].referenceTime.Week;
                obsfileheader.NavEndWeek = newGALNavDatas[i].referenceTime.Week;

              }

            }
          }

          //QZSS星历
          if (pbStream._bIs_1023Finished)
          {
            // QZSS records merge into their own list with the same key and update the same week
            // range.
            NavData[] newNavDatas = pbStream.GetQZSSNdatas();
            for (int i = 0; i < newNavDatas.Length; i++)
            {
              bool bContained = false;
              for (int j = 0; j < QZSSEphemeris.Count; j++)
              {
                if (QZSSEphemeris[j].referenceTime.Equals(newNavDatas[i].referenceTime)
                    && QZSSEphemeris[j].ulPRN == newNavDatas[i].ulPRN)
                {
                  bContained = true;
                  QZSSEphemeris[j] = newNavDatas[i];
                  break;
                }
              }

              if (!bContained)
              {
                QZSSEphemeris.Add(newNavDatas[i]);

                if (obsfileheader.NavStartWeek == 0)
                  obsfileheader.NavStartWeek = newNavDatas[i].referenceTime.Week;
                obsfileheader.NavEndWeek = newNavDatas[i].referenceTime.Week;
              }

            }
          }
          //电离层参数
          if (pbStream._bIs_ION_Finished)
          {
            // Only the first ionosphere set in the batch is copied into the eight alpha and beta
            // coefficients. A later batch overwrites them. Its leap seconds are taken only when
            // above 8.
            NFileHeader[] ionIn = pbStream.GetIONdatas();

            if (ionIn.Length > 0)
            {
              obsfileheader.IsHaveIonParameters = true;
              NFileHeader ion = ionIn[0];
              obsfileheader.IonoAlpha[0] = ion.A0;
              obsfileheader.IonoAlpha[1] = ion.A1;
              obsfileheader.IonoAlpha[2] = ion.A2;
              obsfileheader.IonoAlpha[3] = ion.A3;
              obsfileheader.IonoBeta[0] = ion.B0;
              obsfileheader.IonoBeta[1] = ion.B1;
              obsfileheader.IonoBeta[2] = ion.B2;
              obsfileheader.IonoBeta[3] = ion.B3;
              if (ionIn[0].LeapSeconds > 8)
                ProDoc.ProInfo.UTCLeap = (int)ionIn[0].LeapSeconds;
            }
          }

        } while (iReadBytes > 0);

      }
      catch (Exception se)
      {
        // Any exception while reading or decoding is shown to the user and swallowed. The
        // post-processing below then runs on whatever epochs and ephemerides were collected before
        // the failure.
        MessageBox.Show(se.ToString());
      }

      double x = 0, y = 0, z = 0;
      if (spNum != 0)
      {
        x = spX / spNum;
        y = spY / spNum;
        z = spZ / spNum;
      }

      //GPS_GLO_BDS时间系统
      int tempObs00 = 0, tempObs01 = 0;
      // The scan checks every BDS observation of every epoch. A single non-zero P5 or L5 value
      // anywhere, with 1e-20 as the zero tolerance, enables the C5, L5 and D5 flags.
      for (int i = 0; i < GNSSOdatas.Count; i++)
      {
        CmpOneObserv tempCmpObs = GNSSOdatas[i].Cmp;
        for (int j = 0; j < tempCmpObs.CmpObsevN.Length; j++)
        {
          if (Math.Abs(tempCmpObs.CmpObsevN[j].P5) > 1e-20)
            tempObs00 |= 1;

          if (Math.Abs(tempCmpObs.CmpObsevN[j].L5) > 1e-20)
            tempObs01 |= 1;
        }
      }
      if (tempObs00 == 1 || tempObs01 == 1)
      {
        obsfileheader.GPSObsType[6] = 1;  //C5
        obsfileheader.GPSObsType[9] = 1;  //L5
        obsfileheader.GPSObsType[12] = 1; //D5
      }

      // The averaged station sums are checked against the same bounds as the header position only
      // when the header position was rejected. Failing both adds code 2.
      if (!bInitPos)
      {
        bInitPos = true;
        if (Math.Abs(x) > Math.PI / 2 ||
            Math.Abs(y) > Math.PI ||
            Math.Abs(z) > 20000.00)
          bInitPos = false;
        else if (Math.Abs(x) < 1e-20 && Math.Abs(y) < 1e-20 && Math.Abs(z) < 1e-20)
          bInitPos = false;
        if (bInitPos)
          obsfileheader.ApproxPos = new GeoPosition(x, y, z).ConvertToSpatialPosition();
      }

      if (!bInitPos)
        errCode.Add(2);
      OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;

      //GPS_GLO时间系统
      for (int i = 0; i < GNSSOdatas.Count; i++)
      {
        // The final leap value must exceed 8 before each epoch's Glo.tk is derived from its epoch
        // time. In that case Cmp.Gpstime is also set to a copy of the epoch time, and otherwise
        // both are left as decoded.
        if (ProDoc.ProInfo.UTCLeap > 8)
        {
          GNSSOdatas[i].Glo.tk = Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, ProDoc.ProInfo.UTCLeap);
          GNSSOdatas[i].Cmp.Gpstime = GNSSOdatas[i].EpochTime.Clone();
        }
      }

      //小数取2位
      obsfileheader.Internal = Math.Round(minInternal * 100f) / 100;
      //store updated header info in _header variable
      obsfileheader.EpochNum = GNSSOdatas.Count;
      // Rounding keeps two decimals, so 0.99999 s becomes 1.0. Fewer than two epochs adds code 3.
      // A span above 129600 times the interval adds code 11. For example, at 1 s the limit is 36
      // hours, and at 5 s it is 180 hours.
      if (obsfileheader.EpochNum < 2)
        errCode.Add(3);

      //数据持续时间
      if (obsfileheader.endTime - obsfileheader.startTime > 36 * 3600 * obsfileheader.Internal)
        errCode.Add(11);
      return errCode;
    }

    /// <summary>
    /// 扫描超图RTK格式的静态观测文件。
    /// </summary>
    /// <returns>是否成功(0成功,负1没有点名,1没有天线偏心高,2没有平面坐标,</returns>
    /// <returns>3,数据长度小于10分钟,</returns>
    /// <returns>负11测站时间与GPS周时间冲突，负６接收机ID非数字,2本机信息源错误以及错误信息数量</returns>
    private List<int> iScanRTCM3(BinaryReader BReader, ref List<EpochObserv> GNSSOdatas,
        ref List<NavData> broadcastEphemeris, ref List<GLONav> GLOEphemeris)
    {
      // The RTCM 3 scanner uses a 512-byte buffer for both the header and the 200-byte stream
      // chunks.
      List<int> errCode = new List<int>();
      byte[] tempBBuff = new byte[512];

      // The header block is 512 bytes, but fields are read at the same offsets as the first
      // scanner. The stream is read again from offset 0 afterwards.
      BReader.BaseStream.Seek(0, SeekOrigin.Begin);
      // 文件头512字节
      BReader.Read(tempBBuff, 0, 512);

      // Byte 23 chooses between the 10- and 11-character station-ID widths in the same way as the
      // first scanner.
      int encodeType = 1;
      string stemp = System.Text.Encoding.ASCII.GetString(tempBBuff, 23, 1);
      int itemp = 0;
      if (Int32.TryParse(stemp, out itemp) && itemp == 2)
        encodeType = 2;

      // 静态文件扫描开始
      string strFileRInfo = Encoding.ASCII.GetString(tempBBuff, 49, 15);
      // A missing "Date:" marker returns code -4 at once. The parsed date later fixes the
      // leap-second count and the decoder's UTC date.
      int indexOfFileInfo = strFileRInfo.IndexOf("Date:");
      if (indexOfFileInfo >= 0)
        obsfileheader.quadatiaTime = new GPStime(DateTime.Parse(strFileRInfo.Substring(5, 10)));
      else
      {
        errCode.Add(-4);
        return errCode;
      }
      // This header has no name field read here, so the check tests whatever MarkerName
      // obsfileheader already holds.
      if (obsfileheader.MarkerName == "")
        errCode.Add(-1);   // 没有点名

      //天线高参数,需要根据接受机类型及测量方法做处理
      obsfileheader.AntiHeight = (double)BitConverter.ToUInt16(tempBBuff, 130);
      // The height comes from the same unsigned millimetre field at offset 130. The height type is
      // fixed at 1 instead of being read from byte 129.
      obsfileheader.AntiHeight /= 1000.0;

      //用户提取HP/SV配置状态
      obsfileheader.AntHType = 1;

      //string *用户提取测站按类型（接收机型号）
      string strReceiverType = Encoding.ASCII.GetString(tempBBuff, 160, 12);
      // These receiver codes map to shorter Receiver names than in the first scanner, so the same
      // header can give a different rover name here.
      if (strReceiverType.Contains("[HD188S]"))
      {
        obsfileheader.rover = new Receiver("HD5800", "", "HD5800");
      }
      else if (strReceiverType.Contains("[HDV8SS]"))
      {
        obsfileheader.rover = new Receiver("V8", "", "V8");
      }
      else if (strReceiverType.Contains("[HDV9SS]"))
      {
        obsfileheader.rover = new Receiver("V9", "", "V9");
      }
      else if (strReceiverType.Contains("[HDV30S]") || strReceiverType.Contains("[HDV31S]"))
      {
        obsfileheader.rover = new Receiver("V30", "", "V30");
      }
      else if (strReceiverType.Contains("[iRTK]"))
      {
        obsfileheader.rover = new Receiver("iRTK", "", "iRTK");
      }
      else if (strReceiverType.Contains("[HDH32G]") || strReceiverType.Contains("[HDH32S]"))
      {
        obsfileheader.rover = new Receiver("H32", "", "H32");
      }
      else
      {
        string strrov = "unknown";
        int rovInd = strReceiverType.IndexOf('[');
        int rovInd2 = strReceiverType.IndexOf(']');
        if (rovInd >= 0 && rovInd2 > rovInd + 1)
          strrov = strReceiverType.Substring(rovInd + 1, rovInd2 - rovInd - 1);

        obsfileheader.rover = new Receiver(strrov, "", strrov);
      }

      //接收机用户自定义注释
      string Strcomments;
      // The comment and agency fields use the same 0xFF and first-NUL rules as the first scanner.
      if (tempBBuff[224] != 255)//0xFF
      {
        Strcomments = Encoding.ASCII.GetString(tempBBuff, 224, 8);
        int iCommentDex = Strcomments.IndexOf('\0');
        if (iCommentDex > 0)
          obsfileheader.rover.Comment = Strcomments.Substring(0, iCommentDex);
      }

      //文件创建机构
      string strAgency;
      if (tempBBuff[232] != 255)//0xFF
      {
        strAgency = Encoding.ASCII.GetString(tempBBuff, 232, 20);
        int itemp00 = strAgency.IndexOf('\0');
        if (itemp00 > 0)
          obsfileheader.agency = strAgency.Substring(0, itemp00);
      }

      // The antenna is always built from the rover comment, because this header's model-name field
      // is not read. The comment must therefore be parsed first.
      obsfileheader.ant = new Antenna(obsfileheader.rover.Comment);

      BReader.BaseStream.Seek(150L, SeekOrigin.Begin);

      // A failed station-ID parse here also falls back to a fixed ID and adds code -6.
      int istatID = 0;
      if (encodeType == 1)
      {
        string tempstr2 = Encoding.ASCII.GetString(tempBBuff, 179, 10);
        if (!Int32.TryParse(tempstr2.Substring(tempstr2.IndexOf("ID") + 3, tempstr2.Length - (tempstr2.IndexOf("ID") + 3)).Replace(' ', '0')
            , out istatID))
        {
          istatID = 1234567;
          errCode.Add(-6);
        }
      }
      else if (encodeType == 2)
      {
        string tempstr2 = Encoding.ASCII.GetString(tempBBuff, 179, 11);
        if (!Int32.TryParse(tempstr2.Substring(tempstr2.IndexOf("ID") + 3, tempstr2.Length - (tempstr2.IndexOf("ID") + 3)).Replace(' ', '0')
            , out istatID))
        {
          istatID = 12345678;
          errCode.Add(-6);
        }
      }

      obsfileheader.RoverID = istatID.ToString();

      //扫描时计算这些量
      double trueHeight;
      // The true height comes from the same choice between GetTruePRPHeight and GetBottomHeight. A
      // failure adds code 1.
      if (obsfileheader.ant.isHaveAntaData == false)
      {
        if (!obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out trueHeight))
          errCode.Add( 1);
      }
      else
      {
        if (!obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out trueHeight))
          errCode.Add( 1);
      }

      obsfileheader.trueAntiHeight = trueHeight;

      //给GPS观测值类型列表赋值
      obsfileheader.GPSObsType[0] = 1; //C1
      // Unlike the first scanner, no Doppler or L5 flags are set for this format.
      obsfileheader.GPSObsType[4] = 1; //C2
      obsfileheader.GPSObsType[2] = 1; //P1
      obsfileheader.GPSObsType[5] = 1; //P2
      obsfileheader.GPSObsType[7] = 1; //L1
      obsfileheader.GPSObsType[8] = 1; //L2

      //超图RTCM格式
      int leaps = 17;
      // The leap seconds start at 17, and Constant.GetLeapSecond may replace that value for the
      // observation date.
      Constant.GetLeapSecond(obsfileheader.quadatiaTime, ref leaps);
      // The decoder receives the leap count and the header date because it is not reading live
      // data.
      CRTCM3Decode pbStream = new CRTCM3Decode(leaps);
      pbStream.isReal = false;
      pbStream.utcDataTime = obsfileheader.quadatiaTime.datetime;
      // UtLeap and UtLNum build an average leap-second estimate from epochs with both GPS and
      // GLONASS data. lastEpochSec holds seconds of week only.
      int iReadBytes = 0;
      bool Isfirst = true;
      obsfileheader.EpochNum = 0;
      double UtLeap = 0;
      long UtLNum = 0;
      double minInternal = double.MaxValue;
      double lastEpochSec = 0.0;
      int spNum = 0;
      double spX = 0, spY = 0, spZ = 0;

      // The loop feeds 200-byte chunks until a read returns 0. Records are pulled out after each
      // chunk as their finished flags come up.
      do
      {
        iReadBytes = BReader.Read(tempBBuff, 0, 200);
        pbStream.ParseByteArray(tempBBuff, 0, iReadBytes);

        //处理GNSS观测值
        if (pbStream._bIs_1004Finished)
        {
          // The first epoch is always kept. Start and end times are filled in after the loop, not
          // here.
          EpochObserv[] newEpochs = pbStream.GetGNSSEpochdatas();

          for (int i = 0; i < newEpochs.Length; i++)
          {
            if (Isfirst)
            {
              Isfirst = false;
            }
            else
            {
              double currEpochSec = newEpochs[i].EpochTime.Second;
              double interVal = currEpochSec - lastEpochSec;
              // Gaps are measured in seconds of week, so a rollover is fixed by adding one week.
              // For example, 604799 followed by 0 gives -604799, which is below -302400, so 604800
              // is added and the gap becomes 1. Non-positive gaps drop the epoch.
              if (interVal < -302400.0)
                interVal += 604800.0;
              if (interVal <= 0)
                continue;

              if (interVal < minInternal)
                minInternal = interVal;
            }

            GNSSOdatas.Add(newEpochs[i]);
            lastEpochSec = newEpochs[i].EpochTime.Second;
            if (newEpochs[i].Gps.obsnum > 0 && newEpochs[i].Glo.obsnum > 0)
            {
              // Only epochs with both GPS and GLONASS observations add a leap estimate. A tk of
              // exactly 0 counts as having no value, and only estimates above 8 are summed.
              double dleap = Constant.GetUTCSecond(newEpochs[i].Gps.Gpstime, newEpochs[i].Glo.tk);
              if (newEpochs[i].Glo.tk == 0.0)
                dleap = 0.0;
              if (dleap > 8)
              {
                UtLeap += dleap;
                UtLNum++;
              }
            }
          }

        }

        //GPS星历
        if (pbStream._bIs_1019Finished)
        {
          NavData[] newNavDatas = pbStream.GetGPSNdatas();
          for (int i = 0; i < newNavDatas.Length; i++)
          {
            // Unlike the first scanner, the week range is updated for every decoded GPS record,
            // including duplicates that only replace a stored one.
            if (obsfileheader.NavStartWeek == 0)
              obsfileheader.NavStartWeek = newNavDatas[i].referenceTime.Week;
            obsfileheader.NavEndWeek = newNavDatas[i].referenceTime.Week;

            bool bContained = false;
            for (int j = 0; j < broadcastEphemeris.Count; j++)
            {
              if (broadcastEphemeris[j].referenceTime.Equals(newNavDatas[i].referenceTime)
                  && broadcastEphemeris[j].ulPRN == newNavDatas[i].ulPRN)
              {
                bContained = true;
                broadcastEphemeris[j] = newNavDatas[i];
                break;
              }
            }

            if (!bContained)
            {
              broadcastEphemeris.Add(newNavDatas[i]);
            }
          }
        }

        //GLONASS星历
        if (pbStream._bIs_1020Finished)
        {
          GLONav[] newGLONavDatas = pbStream.GetGLONdatas();
          for (int i = 0; i < newGLONavDatas.Length; i++)
          {
            bool bContained = false;
            for (int j = 0; j < GLOEphemeris.Count; j++)
            {
              // GLONASS records are matched on Tb and prn here instead of on reference time. A
              // newly added record with leapseconds above 8 overrides the project value.
              if (GLOEphemeris[j].Tb.Equals(newGLONavDatas[i].Tb)
                  && GLOEphemeris[j].prn == newGLONavDatas[i].prn)
              {
                bContained = true;
                GLOEphemeris[j] = newGLONavDatas[i];
                break;
              }
            }
            if (!bContained)
            {
              GLOEphemeris.Add(newGLONavDatas[i]);

              if (newGLONavDatas[i].leapseconds > 8)
                ProDoc.ProInfo.UTCLeap = newGLONavDatas[i].leapseconds;
            }
          }
        }

        //测站坐标
        if (pbStream._bIs_1005Finished)
        {
          // Every reported station position is summed. The result is averaged after the loop, and
          // these values are Cartesian, not geodetic.
          List<double[]> newStationPos = pbStream.GetStationPosList();
          for (int i = 0; i < newStationPos.Count; i++)
          {
            spX += newStationPos[i][0];
            spY += newStationPos[i][1];
            spZ += newStationPos[i][2];
            spNum++;
          }
        }

      } while (iReadBytes > 0);

      // Without any station-position record the averages stay zero, and the zero check below then
      // records code 2.
      double x = 0, y = 0, z = 0;
      if (spNum != 0)
      {
        x = spX / spNum;
        y = spY / spNum;
        z = spZ / spNum;
      }

      bool bInitPos = true;
      if (Math.Abs(x) < 1e-20 && Math.Abs(y) < 1e-20 && Math.Abs(z) < 1e-20)
        bInitPos = false;

      if (bInitPos)
        obsfileheader.ApproxPos = new SpatialPosition(x, y, z);
      else
        errCode.Add(2);//没有近似坐标

      //GLO时间系统
      if (UtLNum > 0)
      {
        // The average GLONASS-derived leap is accepted only if it lies within 0.1 s of an integer
        // and between 8 and 25. For example, 18.03 becomes 18, while 17.5 adds code -7.
        double dleap = UtLeap / UtLNum;
        // 允许误差0.1秒
        if (Math.Abs(dleap - Math.Round(dleap)) < 1e-1 && Math.Abs(dleap) < 25 && Math.Abs(dleap) > 8)
        {
          // An accepted average is written only when no earlier source has already set a leap
          // value above 8.
          if (ProDoc.ProInfo.UTCLeap <= 8)
            ProDoc.ProInfo.UTCLeap = (int)(Math.Round(dleap));
        }
        else
        {
          errCode.Add(-7);  //时间系统异常
        }
      }

      OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;
      // Every GLONASS record is given the final project leap seconds, whatever value it was
      // decoded with.
      for (int i = 0; i < GLOEphemeris.Count; i++)
      {
        GLOEphemeris[i].leapseconds = ProDoc.ProInfo.UTCLeap;
      }

      // Start and end are set from the first and last kept epochs before the week fix. The fix
      // reads their seconds of week to detect a rollover.
      if (GNSSOdatas.Count > 0)
      {
        obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
        obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
      }

      //没有周信息的观测历元需要加上周信息
      for (int i = 0; i < GNSSOdatas.Count; i++)
      {
        // Only epochs decoded with week 0 or below are changed. EpochTime and Gps.Gpstime carry
        // separate week fields, so both are set together.
        double currentEpochSec = GNSSOdatas[i].EpochTime.Second;
        //修改周信息
        if (GNSSOdatas[i].EpochTime.Week <= 0)
        {
          if (obsfileheader.NavStartWeek > 0)
          {
            // When the start second is greater than the end second, the data crossed a week
            // boundary. Seconds after the end second belong to the week before NavEndWeek. For
            // example, with start 604000, end 1000 and NavEndWeek 2200, 604500 gets week 2199 and
            // 500 gets 2200.
            if (currentEpochSec > obsfileheader.endTime.Second
                && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
            {
              GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek - 1;
              GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek - 1;
            }
            else if (currentEpochSec <= obsfileheader.endTime.Second
                && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
            {
              GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek;
              GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek;
            }
            else
            {
              GNSSOdatas[i].EpochTime.Week = obsfileheader.NavStartWeek;
              GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavStartWeek;
            }
          }
          else
          {
            // Without navigation weeks, the week of the header date is used. Epochs after a
            // rollover take the following week.
            int iweekOfYear = obsfileheader.quadatiaTime.Week;
            if (currentEpochSec <= obsfileheader.endTime.Second
                && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
            {
              GNSSOdatas[i].EpochTime.Week = iweekOfYear + 1;
              GNSSOdatas[i].Gps.Gpstime.Week = iweekOfYear + 1;
            }
            else
            {
              GNSSOdatas[i].EpochTime.Week = iweekOfYear;
              GNSSOdatas[i].Gps.Gpstime.Week = iweekOfYear;
            }
          }
        }

        //GPS_GLO时间系统,需要去除GLONASS时间系统与GPS时间系统不一致的观测数据
        //或者极个别卫星的时间系统不一致(广播时间系统变化，故导致部分观测值时间系统错误)
        if (GNSSOdatas[i].Gps.obsnum > 0 && GNSSOdatas[i].Glo.obsnum > 0)
        {
          // Mixed GPS and GLONASS epochs with a non-zero tk are dropped when their derived leap
          // differs from the project value by more than 0.05 s. The i-- keeps the loop from
          // skipping the next epoch.
          if (GNSSOdatas[i].Glo.tk != 0.0)
          {
            double tempLeap = Constant.GetUTCSecond(GNSSOdatas[i].Gps.Gpstime, GNSSOdatas[i].Glo.tk);
            if (Math.Abs(ProDoc.ProInfo.UTCLeap - tempLeap) > 0.05)
            {
              GNSSOdatas.RemoveAt(i);
              i--;
            }
          }
        }
      }

      //校正GLO的闰秒
      if (GLOEphemeris.Count > 0 && ProDoc.ProInfo.UTCLeap > 8)
      {
        // GLONASS records still below 8 are given the project leap seconds, which by this point is
        // above 8.
        for (int i = 0; i < GLOEphemeris.Count; i++)
        {
          if (GLOEphemeris[i].leapseconds < 8)
            GLOEphemeris[i].leapseconds = ProDoc.ProInfo.UTCLeap;
        }
      }

      // Start and end are reset after the week fix and removals, so they carry the corrected weeks
      // and the surviving epochs.
      if (GNSSOdatas.Count > 0)
      {
        obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
        obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
      }

      //小数取2位int
      obsfileheader.Internal = Math.Round(minInternal * 100f) / 100;
      //store updated header info in _header variable
      obsfileheader.EpochNum = GNSSOdatas.Count;
      // The epoch-count and span checks match the first scanner: fewer than two epochs adds 3, and
      // a span beyond 129600 times the interval adds 11.
      if (obsfileheader.EpochNum < 2)
        errCode.Add(3);
      //数据持续时间
      if (obsfileheader.endTime - obsfileheader.startTime > 36 * 3600 * obsfileheader.Internal)
        errCode.Add(11);

      // The list may hold several codes, and an empty list means no check raised a code.
      return errCode;
    }

  }
}
