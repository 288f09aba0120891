using MelviRix.Platform;

namespace MelviRix.Data.Core
{
    /// <summary>
    /// Settings of the monitor screens: groups of waves, each wave naming one channel.
    /// </summary>
    public class DisplaySetting
    {
        public bool showAlarm;
        public GroupSetting[] groups;
        public LabelMode labelMode;
        /// <summary>Whether values are shown with an SI prefix before the unit.</summary>
        public bool dimensionAutoConvert;
    }

    public class GroupSetting
    {
        public WaveSetting[] waves;
    }

    public struct AxisSetting
    {
        /// <summary>Index of the wave whose scale this axis uses.</summary>
        public int no;
    }

    public class WaveSetting
    {
        /// <summary>Channel number; below 0 when the wave names none.</summary>
        public long logicalChNo;
        public PColor color;
        public DigitFormat format;
        public AxisSetting yAxis;
        public double scaleMin;
        public double scaleMax;
        public bool use;
    }
}
