/*
 * Two plain data structs with public fields and no behaviour. structure_1021 holds source and
 * target names with their counters, indicator words, an area given by ΦV/ΛV and ΔφV/ΔλV, shifts
 * dX/dY/dZ, rotations R1–R3, a dS term and add_ values. structure_1023 holds an origin φ0/λ0,
 * spacings Δφ/Δλ, three mean offsets and an array of Grid_Points_16.
 */
using System;

namespace Code
{
    public struct structure_1021
    {
        public UInt32 Source_Name_Counter;
        /// <summary>
        /// Nothing ties Source_Name_Counter to Source_Name.Length, so whoever fills the struct must
        /// keep the two in step, and the same holds for the Target pair; in a default instance both
        /// arrays are null.
        /// </summary>
        public char[] Source_Name;
        public UInt32 Target_Name_Counter;
        public char[] Target_Name;
        public UInt32 System_Identification_Number;
        public UInt32 Utilized_Transformation_Message_Indicator;
        public UInt32 Plate_Number;
        public UInt32 Computation_Indicator;
        public UInt32 Height_Indicator;
        public double ΦV;
        public double ΛV;
        public UInt32 ΔφV;
        public UInt32 ΔλV;
        public double dX;
        public double dY;
        public double dZ;
        public double R1;
        public double R2;
        public double R3;
        public double dS;
        public double add_aS;
        public double add_bS;
        public double add_aT;
        public double add_bT;
        public UInt32 Horizontal_Helmert;
        public UInt32 Vertical_Helmert;
    }
    public struct structure_1023
    {
        public UInt32 System_Identification_Number;
        public byte Horizontal_Shift_Indicator;
        public byte Vertical_Shift_Indicator;
        public double φ0;
        public double λ0;
        public double Δφ;
        public double Δλ;
        public double Mean_Δφ;
        public double Mean_Δλ;
        public double Mean_ΔH;
        public Grid_Points_16[] Grid_Points_16;
        public byte Horizontal_Interpolation_Method_Indicator;
        public byte Vertical_Interpolation_Method_Indicator;
        public byte Horizontal_Grid_Quality_Indicator;
        public byte Vertical_Grid_Quality_Indicator;
        public UInt32 MJD_Number;
    }
    
}
