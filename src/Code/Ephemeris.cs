using System;
using System.Linq;
using GPSData;
using System.Windows.Forms;

namespace Code
{
    #region GPSephemeris
    /// <summary>
    /// Holds one GPS broadcast ephemeris decoded from a receiver record. Angles are stored in
    /// radians, distances in metres and clock terms in seconds, as converted by the constructor.
    /// </summary>
    public class BroadcastEphemeris
    {
        #region 字段定义

        public int prn;
        public GPStime referenceTime;  // 星历参考时间
        public int index;              // 星历扇区

        public double clockBias;       // SV clock bias  钟差
        public double clockDrift;      // SV clock drift 钟偏
        public double driftRate;       // SV clock drift rate 钟漂

        public int IODE;               // Issue of Data (Ephemeris)
        public double crs;             // 最大振幅修正余项 -- sine 
        public double dn;              // Mean Motion Difference from computed
        public double m0;              // Mean Anomaly at ftreference time

        public double cuc;              //Latitude Cosine Correction Term               
        public double eccentricity;     //Eccentricity                  
        public double cus;              //Latitude Sine Correction Term                               
        public double sqrtA;            //Square Root of the Semi-Major Axis           
        public int    toe;              //Reference Time Ephemeris               
        public double cic;              //Inclination Cosine Correction Term             
        public double OMEGA;            //LOngitude of Ascending Node of Orbit Plane at IWeek Epoch                 
        public double cis;              //Inclination Sine Correction Term              
        public double i0;               //Inclination Angle at Reference Time
        public double crc;              //最大振幅修正余项 -- cosine
        public double omega;            //Argument of Perigee                 
        public double OMEGADot;         //Rate of Right Ascension  
        public double iDot;             //Rate of Inclination Angle    

        public int codesOnL2;           //Codes on L2
        public int week;                //GPS Week (to go woith toe)
        public int flagForP2;           //L2 P-Data flag

        public int health;              // breadcast ephemeris health
        public double TGD;              // SV total group delay
        public int IODC;                // Clock Issue of Data
        public int tow;                 //1.5s TOW in the subframe 1 from ephemeris
        public int fitInterval;         //Fit interval // 1: > 4h if IODC[7:0] = 0x00, 0x01, 0x02, 0x03, 0x04, 0xF1, 0xF2, 0xF3, 0xF4, or 0xF5 0: 4h
        public int toc;                 //Reference Time Clock 
        public double indexURA;         //Index to user rang accuracy

        public int flags;               //星历参数标志

        public int satelliteType;      //卫星类型
        public bool isValid;

        /// <summary>
        /// User range accuracy in metres, derived from the 4-bit indexURA (0..15). Indices 0..6
        /// give 2^(1+i/2) rounded to 0.1, so i=3 gives 2^2.5 = 5.7 and i=6 gives 16. Indices 7..14
        /// give 2^(i-2), so i=7 gives 32. Index 15 returns -1, which marks no accuracy prediction.
        /// </summary>
        public double URA
        {
            get
            {
                // indexURA is a double, so i/2 is a fractional division here, not an integer
                // division.
                if (indexURA < 7)
                    return Math.Round(Math.Pow(2, 1 + indexURA / 2), 1);
                else if (indexURA < 15)
                    return Math.Round(Math.Pow(2, indexURA - 2), 1);
                else
                    return -1;

            }
        }

        #endregion

        #region 函数
        /// <summary>
        /// Copies N bytes ending at source[end] into dest in reverse order. This turns a big-endian
        /// field stored at source[end-N+1..end] into the byte order BitConverter reads on a
        /// little-endian host. For example, end=3 and N=2 take data[2..3].
        /// </summary>
        public void MyCopy(byte[] soure, byte[] dest, int N, int end)
        {
            for (int i = 0; i < N; i++)
            {
                dest[i] = soure[end - i];
            }
        }
        /// <summary>
        /// The record is read at fixed offsets up to data[178], so data must hold at least 179
        /// bytes or an IndexOutOfRangeException is thrown. The scratch buffers are reused, and each
        /// MyCopy overwrites every byte of its buffer before it is read.
        /// </summary>
        public BroadcastEphemeris(byte[] data)
        {
            byte[] arrByte8 = new byte[8];
            byte[] arrByte4 = new byte[4];
            byte[] arrByte2 = new byte[2];

            // The first byte selects the record format. With any other value prn keeps its default
            // of 0.
            if (data[0] == 0x01)
            {
                prn = data[1] % 33;
            }
            else if (data[0] == 0x15)
            {// 判断数据体的格式
                prn = data[1] % 64;
            }

            //GPS周
            MyCopy(data, arrByte2, 2, 3);
            // The week is read as a signed 16-bit value, so a raw value above 32767 comes out
            // negative.
            week = BitConverter.ToInt16(arrByte2, 0);

            //卫星星历参考时间
            MyCopy(data, arrByte4, 4, 19);
            toe = BitConverter.ToInt32(arrByte4, 0);
            referenceTime = new GPStime(week, toe);
            //（该历元所在的的星历扇区）
            index = (int)Math.Round((toe % 86400 / 7200.0), 0) % 12;
            //IODC
            MyCopy(data, arrByte2, 2, 5);
            IODC = BitConverter.ToInt16(arrByte2,0);
            IODE = (int)data[7];
            //1.5S TOW in the subframe1
            MyCopy(data, arrByte4, 4, 11);
            tow = BitConverter.ToInt32(arrByte4,0);

            //卫星钟数据
            MyCopy(data, arrByte4, 4, 15);
            toc = BitConverter.ToInt32(arrByte4, 0);

            ////Group Delay Diiferential,  to correct the error due to the Effect of SV L1 P code Channel group delay on SPS
            MyCopy(data, arrByte8, 8, 27);
            TGD = BitConverter.ToDouble(arrByte8, 0);

            //DriftRate
            MyCopy(data, arrByte8, 8, 35);
            driftRate = BitConverter.ToDouble(arrByte8, 0);

            //ClockDrit
            MyCopy(data, arrByte8, 8, 43);
            clockDrift = BitConverter.ToDouble(arrByte8, 0);

            //ClockBias
            MyCopy(data, arrByte8, 8, 51);
            clockBias = BitConverter.ToDouble(arrByte8, 0);

            //crs sine 
            MyCopy(data, arrByte8, 8, 59);
            crs = BitConverter.ToDouble(arrByte8, 0);

            //Mean Motion difference from computed valsue
            MyCopy(data, arrByte8, 8, 67);
            // The angular terms are stored in semicircles, and multiplying by PI gives radians.
            // crs, crc, eccentricity and sqrtA are not angles and are left unscaled.
            dn = BitConverter.ToDouble(arrByte8, 0)*Math.PI;

            //M0
            MyCopy(data, arrByte8, 8, 75);
            m0 = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //CUC
            MyCopy(data, arrByte8, 8, 83);
            cuc = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //EC
            MyCopy(data, arrByte8, 8, 91);
            eccentricity = BitConverter.ToDouble(arrByte8, 0);

            //CUS
            MyCopy(data, arrByte8, 8, 99);
            cus = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Root of the semi-major
            MyCopy(data, arrByte8, 8, 107);
            sqrtA = BitConverter.ToDouble(arrByte8, 0);

            //CIC
            MyCopy(data, arrByte8, 8, 115);
            cic = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //longitude at the week ephemeris
            MyCopy(data, arrByte8, 8, 123);
            OMEGA = BitConverter.ToDouble(arrByte8, 0) * Math.PI;
        
            //CIS
            MyCopy(data, arrByte8, 8, 131);
            cis = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //inclination angle at the reference time
            MyCopy(data, arrByte8, 8, 139);
            i0 = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //crc cosine
            MyCopy(data, arrByte8, 8, 147);
            // crc is a radius correction in metres, so it is not scaled by PI.
            crc = BitConverter.ToDouble(arrByte8, 0);

            //argument of perigee
            MyCopy(data, arrByte8, 8, 155);
            omega = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //rate of right ascesion
            MyCopy(data, arrByte8, 8, 163);
            OMEGADot = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Inclination anhgle rate of change
            MyCopy(data, arrByte8, 8, 171);
            iDot = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //标记4-Byte
            MyCopy(data, arrByte4, 4, 175);
            // The flags word packs several fields. indexURA sits in bits 11-14, health in bits
            // 4-9, fitInterval in bit 10, codesOnL2 in bits 1-2, flagForP2 in bit 0, and
            // satelliteType in bits 16-18.
            flags = BitConverter.ToInt32(arrByte4, 0);

            // 卫星精度指数、卫星健康、l2码、广播星历拟合间隔、卫星类型
            indexURA = (flags & 0x00007800) >> 11;

            health = (flags & 0x000003f0) >> 4;

            codesOnL2 = (flags & 0x00000006) >> 1;

            fitInterval = (flags & 0x00000400) >> 10;

            satelliteType = (flags & 0x00070000) >> 16;

            flagForP2 = (flags & 0x00000001);

            // This is set only after every field has been read. If a short record throws, no
            // object is returned.
            isValid = true;
        }
        #endregion
    }
    #endregion

    #region Galileo
    /// <summary>
    /// Holds one Galileo broadcast ephemeris. It uses the same big-endian field decoding as the GPS
    /// record but a different layout, and the clock terms come after the orbit terms.
    /// </summary>
    public class GalBroadcastEphemeris
    {
        #region 字段属性
        public int prn;
        public GPStime referenceTime;
        public double clockBias;       // SV clock bias
        public double clockDrift;      // SV clock drift
        public double driftRate;       // SV clock drift rate
        public int IODnav;               // Issue of Data (Ephemeris)
        public double crs;             // 最大振幅修正余项 -- sine 
        public double dn;              // Mean Motion Difference from computed
        public double MSUB0;              // Mean Anomaly at ftreference time
        public double cuc;              //Latitude Cosine Correction Term               
        public double eccentricity;     //Eccentricity                  
        public double cus;              //Latitude Sine Correction Term                               
        public double sqrtA;            //Square Root of the Semi-Major Axis           
        public int toe;              //Reference Time Ephemeris               
        public double cic;              //Inclination Cosine Correction Term             
        public double OMEGA;            //LOngitude of Ascending Node of Orbit Plane at IWeek Epoch                 
        public double cis;              //Inclination Sine Correction Term              
        public double i0;               //Inclination Angle at Reference Time
        public double crc;              //最大振幅修正余项 -- cosine
        public double omega;            //Argument of Perigee                 
        public double OMEGADot;         //Rate of Right Ascension  
        public double iDot;             //Rate of Inclination Angle   

        public int DataSources;        //E1-B and E5b signal validity status
        public int GALweek;           //Galileo “week number” to which toe refers
        public double SISA;            //Signal-In-Space Accuracy
        public int SVHealth;           // 15 bits for E5b  15 bits for E1B
        public double BGD1;            // account for the Group Delay Differential
        public double BGD2;

        public int TranstimeofMessage;  //messages in the subframe
        public int tow;                 //1.5s TOW in the subframe 1 from ephemeris

        public int toc;                 //Reference Time Clock

        public int Model1; //I/NAV/ F/NAV 
        public int Model2;


        public bool isValid;
        #endregion
        #region 函数
        public void MyCopy(byte[] soure, byte[] dest, int N, int end)
        {
            for (int i = 0; i < N; i++)
            {
                dest[i] = soure[end - i];
            }
        }
        /// <summary>
        /// The record is read at fixed offsets up to data[183], so data must hold at least 184
        /// bytes.
        /// </summary>
        public GalBroadcastEphemeris(byte[] data)
        {
            //数据是从表尾读过来，但是后面的是赋值给高字节
            byte[] arrByte8 = new byte[8];
            byte[] arrByte4 = new byte[4];
            byte[] arrByte2 = new byte[2];

            // The satellite number is always reduced modulo 33, whatever the format byte says.
            prn = data[1] % 33;
            DataSources = (int)data[2];

            //GPS周
            MyCopy(data, arrByte2, 2, 4);
            // The week is read as a signed 16-bit value from data[3..4].
            GALweek = BitConverter.ToInt16(arrByte2, 0);

            //1.5S TOW in the subframe1
            MyCopy(data, arrByte4, 4, 8);
            tow = BitConverter.ToInt32(arrByte4, 0);

            //IODNAV
            MyCopy(data, arrByte2, 2, 10);
            IODnav = BitConverter.ToInt16(arrByte2, 0);

            //卫星星历参考时间
            MyCopy(data, arrByte4, 4, 14);
            toe = BitConverter.ToInt32(arrByte4, 0);
            // The Galileo week is passed to GPStime unchanged, together with toe.
            referenceTime = new GPStime(GALweek, toe);

            //Crs
            MyCopy(data, arrByte8, 8, 22);
            crs = BitConverter.ToDouble(arrByte8, 0);

            //Mean Motion difference from computed
            MyCopy(data, arrByte8, 8, 30);
            // The angular terms are converted from semicircles to radians, while crs and crc stay
            // in metres.
            dn = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //M0
            MyCopy(data, arrByte8, 8, 38);
            MSUB0 = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Cuc
            MyCopy(data, arrByte8, 8, 46);
            cuc = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //EC
            MyCopy(data, arrByte8, 8, 54);
            eccentricity = BitConverter.ToDouble(arrByte8, 0);

            //Cus
            MyCopy(data, arrByte8, 8, 62);
            cus = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Root of the semi-major
            MyCopy(data, arrByte8, 8, 70);
            sqrtA = BitConverter.ToDouble(arrByte8, 0);

            //CIC
            MyCopy(data, arrByte8, 8, 78);
            cic = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //longitude at the week ephemeris
            MyCopy(data, arrByte8, 8, 86);
            OMEGA = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //CIS
            MyCopy(data, arrByte8, 8, 94);
            cis = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //inclination angle at the reference time
            MyCopy(data, arrByte8, 8, 102);
            i0 = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //crc cosine
            MyCopy(data, arrByte8, 8, 110);
            crc = BitConverter.ToDouble(arrByte8, 0);

            //argument of perigee
            MyCopy(data, arrByte8, 8, 118);
            omega = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //rate of right ascesion
            MyCopy(data, arrByte8, 8, 126);
            OMEGADot = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Inclination anhgle rate of change
            MyCopy(data, arrByte8, 8, 134);
            iDot = BitConverter.ToDouble(arrByte8, 0) * Math.PI;


            //SISA
            SISA = (int)data[135];

            MyCopy(data, arrByte2, 2, 137);
            // Both 16-bit health words are read as one signed short, so a set top bit gives a
            // negative value.
            SVHealth = BitConverter.ToInt16(arrByte2, 0);

            //卫星钟修正参考时间
            MyCopy(data, arrByte4, 4, 141);
            toc = BitConverter.ToInt32(arrByte4, 0);

            //SV Clock correction Parameter
            //af0
            MyCopy(data, arrByte8, 8, 149);
            clockBias = BitConverter.ToDouble(arrByte8, 0);

            //af1
            MyCopy(data, arrByte8, 8, 157);
            clockDrift = BitConverter.ToDouble(arrByte8, 0);

            //af2
            MyCopy(data, arrByte8, 8, 165);
            driftRate = BitConverter.ToDouble(arrByte8, 0);

            //BGD1
            MyCopy(data, arrByte8, 8, 173);
            BGD1 = BitConverter.ToDouble(arrByte8, 0);

            // The byte right after the BGD1 field, which ends at data[173], tags which message
            // BGD1 came from.
            Model1 = (int)data[174];

            ////BGD2
            MyCopy(data, arrByte8, 8, 182);
            BGD2 = BitConverter.ToDouble(arrByte8, 0);

            // The byte right after the BGD2 field, which ends at data[182], tags which message
            // BGD2 came from.
            Model2 = (int)data[183];

            isValid = true;
        }
        #endregion
    }
    #endregion

    #region QZSS 
    /// <summary>
    /// Holds one QZSS broadcast ephemeris. It has the same fields and URA rule as the GPS record,
    /// but every offset is shifted by one byte and toe is read after toc.
    /// </summary>
    public class QzsBroadcastEphemeris
   {
        #region 属性字段

        public int prn;
        public GPStime referenceTime;  // 时间
        public int index;              // 星历扇区

        public double clockBias;       // SV clock bias
        public double clockDrift;      // SV clock drift
        public double driftRate;       // SV clock drift rate

        public int IODE;               // Issue of Data (Ephemeris)
        public double crs;             // 最大振幅修正余项 -- sine 
        public double dn;              // Mean Motion Difference from computed
        public double m0;              // Mean Anomaly at ftreference time

        public double cuc;              //Latitude Cosine Correction Term               
        public double eccentricity;     //Eccentricity                  
        public double cus;              //Latitude Sine Correction Term                               
        public double sqrtA;            //Square Root of the Semi-Major Axis           
        public int toe;              //Reference Time Ephemeris               
        public double cic;              //Inclination Cosine Correction Term             
        public double OMEGA;            //LOngitude of Ascending Node of Orbit Plane at IWeek Epoch                 
        public double cis;              //Inclination Sine Correction Term              
        public double i0;               //Inclination Angle at Reference Time
        public double crc;              //最大振幅修正余项 -- cosine
        public double omega;            //Argument of Perigee                 
        public double OMEGADot;         //Rate of Right Ascension  
        public double iDot;             //Rate of Inclination Angle    

        public int codesOnL2;
        public int week;               
        public int flagForP2;

        public int health;              // breadcast ephemeris health
        public double TGD;              // account for the Group Delay Differential
        public int IODC;                // Clock Issue of Data
        public int tow;                 //1.5s TOW in the subframe 1 from ephemeris
        public int fitInterval;         //Fit interval // 1: > 4h if IODC[7:0] = 0x00, 0x01, 0x02, 0x03, 0x04, 0xF1, 0xF2, 0xF3, 0xF4, or 0xF5 0: 4h
        public int toc;                 //Reference Time Clock 
        public double indexURA;         //Index to user rang accuracy

        public int flags;

        public int satelliteType;
        public bool isValid;

        /// <summary>
        /// This uses the same index-to-metres mapping as the GPS record: i=3 gives 5.7, i=7 gives
        /// 32, and 15 gives -1.
        /// </summary>
        public double URA
        {
            get {
                if (indexURA < 7)
                    return Math.Round(Math.Pow(2, 1 + indexURA / 2), 1);
                else if (indexURA < 15)
                    return Math.Round(Math.Pow(2, indexURA - 2), 1);
                else
                    return -1;
                
            }
        }

        #endregion

        #region 函数
        public void MyCopy(byte[] soure, byte[] dest, int N, int end)
        {
            for (int i = 0; i < N; i++)
            {
                dest[i] = soure[end - i];
            }
        }
        /// <summary>
        /// The record is read at fixed offsets up to data[179], so data must hold at least 180
        /// bytes.
        /// </summary>
        public QzsBroadcastEphemeris(byte[] data)
        {
            byte[] arrByte8 = new byte[8];
            byte[] arrByte4 = new byte[4];
            byte[] arrByte2 = new byte[2];

            // The PRN is the second byte minus 0xC0, so 0xC1 gives 1. There is no modulo reduction
            // here, unlike the GPS record.
            prn = data[1]-0xC0;

            //GPS周
            MyCopy(data, arrByte2, 2, 4);
            // The week is read as a signed 16-bit value from data[3..4].
            week = BitConverter.ToInt16(arrByte2, 0);

            //IODC
            MyCopy(data, arrByte2, 2, 6);
            IODC = BitConverter.ToInt16(arrByte2, 0);
            // IODE is the single byte that follows the two IODC bytes.
            IODE = (int)data[8];

            //1.5S TOW in the subframe1
            MyCopy(data, arrByte4, 4, 12);
            tow = BitConverter.ToInt32(arrByte4, 0);

            //卫星钟改数据参考
            MyCopy(data, arrByte4, 4, 16);
            toc = BitConverter.ToInt32(arrByte4, 0);

            //卫星星历参考时间
            MyCopy(data, arrByte4, 4, 20);
            toe = BitConverter.ToInt32(arrByte4, 0);

            //Group Delay Diiferential,  to correct the error due to the Effect of SV L1 P code Channel group delay on SPS
            MyCopy(data, arrByte8, 8, 28);
            TGD = BitConverter.ToDouble(arrByte8, 0);

            //DriftRate
            MyCopy(data, arrByte8, 8, 36);
            driftRate = BitConverter.ToDouble(arrByte8, 0);

            //ClockDrit
            MyCopy(data, arrByte8, 8, 44);
            clockDrift = BitConverter.ToDouble(arrByte8, 0);

            //ClockBias
            MyCopy(data, arrByte8, 8, 52);
            clockBias = BitConverter.ToDouble(arrByte8, 0);

            //crs sine 
            MyCopy(data, arrByte8, 8, 60);
            crs = BitConverter.ToDouble(arrByte8, 0);

            //Mean Motion difference from computed valsue
            MyCopy(data, arrByte8, 8, 68);
            // The angular terms are converted from semicircles to radians, while crs, crc,
            // eccentricity and sqrtA are left unscaled.
            dn = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //M0
            MyCopy(data, arrByte8, 8, 76);
            m0 = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //CUC
            MyCopy(data, arrByte8, 8, 84);
            cuc = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //EC
            MyCopy(data, arrByte8, 8, 92);
            eccentricity = BitConverter.ToDouble(arrByte8, 0);

            //CUS
            MyCopy(data, arrByte8, 8, 100);
            cus = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Root of the semi-major
            MyCopy(data, arrByte8, 8, 108);
            sqrtA = BitConverter.ToDouble(arrByte8, 0);

            //CIC
            MyCopy(data, arrByte8, 8, 116);
            cic = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //longitude at the week ephemeris
            MyCopy(data, arrByte8, 8, 124);
            OMEGA = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //CIS
            MyCopy(data, arrByte8, 8, 132);
            cis = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //inclination angle at the reference time
            MyCopy(data, arrByte8, 8, 140);
            i0 = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //crc cosine
            MyCopy(data, arrByte8, 8, 148);
            crc = BitConverter.ToDouble(arrByte8, 0);

            //argument of perigee
            MyCopy(data, arrByte8, 8, 156);
            omega = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //rate of right ascesion
            MyCopy(data, arrByte8, 8, 164);
            OMEGADot = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //Inclination anhgle rate of change
            MyCopy(data, arrByte8, 8, 172);
            iDot = BitConverter.ToDouble(arrByte8, 0) * Math.PI;

            //标记4-Byte
            MyCopy(data, arrByte4, 4,176);
            // The flags word uses the same bit layout as the GPS record: URA index in bits 11-14,
            // health in bits 4-9, fitInterval in bit 10, L2 codes in bits 1-2, P flag in bit 0,
            // and type in bits 16-18.
            flags = BitConverter.ToInt32(arrByte4,0);

            // 卫星精度指数、卫星健康、l2码、广播星历拟合间隔、卫星类型
            indexURA = (flags & 0x00007800) >> 11;

            // This needs only week and toe, which are both already read, so it could move anywhere
            // after the toe read without changing the result.
            referenceTime = new GPStime(week, toe);
            //（该历元所在的的星历扇区）
            index = (int)Math.Round((toe % 86400 / 7200.0), 0) % 12;

            health = (flags & 0x000003f0) >> 4;

            codesOnL2 = (flags & 0x00000006) >> 1;

           fitInterval = (flags & 0x00000400) >> 10;

            satelliteType = (flags & 0x00070000) >> 16;

            flagForP2 = (flags & 0x00000001);

           // This is reached only if every read above succeeded.
           isValid = true;
        }
        #endregion
    }
    #endregion
}
