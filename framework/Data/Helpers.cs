using System;

namespace MelviRix.Data.Core
{
    /// <summary>
    /// Formats a measured value: writes the text for the value into valueStr and the widest text this
    /// formatter gives for the decimals and unit into maxLenValueStr.
    /// </summary>
    public delegate void MeasValueFormatHandler(double value, DataStatus status, int deciPos, string unit, ref string maxLenValueStr, ref string valueStr);

    /// <summary>
    /// Formats a value in the caller's own notation for its unit, such as seconds as a time.
    /// </summary>
    public delegate string ValueFormatHandler(double value, int deciPos, string unit);

    public static class DataHelper
    {
        public const int NUM_WavePerGroup = 50;

        private static readonly string[] prefixes = { "p", "n", "µ", "m", "", "k", "M", "G", "T" };

        /// <summary>Null until a caller installs one.</summary>
        public static MeasValueFormatHandler MeasValueFormater;

        /// <summary>Null until a caller installs one.</summary>
        public static ValueFormatHandler ValueFormater;

        /// <summary>
        /// Text of a value with an SI prefix for the unit (1234 V with 2 decimals gives "1.23" and "k"), made by
        /// an installed formatter instead where there is one, or the status label for data that is not normal.
        /// </summary>
        public static void ConvertValueToString(double value, DataStatus status, int deciPos, string unit, out string valueStr, out string prefix)
        {
            valueStr = "";
            prefix = "";
            if (status != DataStatus.DataStatus_Normal)
            {
                valueStr = DataStatusHelper.GetStatusLabel(status);
            }
            else if (MeasValueFormater != null)
            {
                string maxLenValueStr = "";
                MeasValueFormater(value, status, deciPos, unit, ref maxLenValueStr, ref valueStr);
            }
            else if (ValueFormater != null)
            {
                valueStr = ValueFormater(value, deciPos, unit);
            }
            else
            {
                int exponent = 0;
                if (value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
                {
                    exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3) * 3;
                    exponent = Math.Max(-12, Math.Min(12, exponent));
                }
                valueStr = (value / Math.Pow(10, exponent)).ToString("F" + deciPos);
                prefix = prefixes[exponent / 3 + 4];
            }
        }
    }

    public static class DataStatusHelper
    {
        /// <summary>
        /// Text shown in place of a value; empty for normal data.
        /// </summary>
        public static string GetStatusLabel(DataStatus status)
        {
            switch (status)
            {
                case DataStatus.DataStatus_Invalid:
                    return "Invalid";
                case DataStatus.DataStatus_Bigger:
                    return "+Over";
                case DataStatus.DataStatus_Smaller:
                    return "-Over";
                case DataStatus.Open:
                    return "Open";
                case DataStatus.Close:
                    return "Close";
                default:
                    return "";
            }
        }
    }

    public static class AlarmHelper
    {
        /// <summary>
        /// Short lamp text of an alarm type; empty for a level not in use.
        /// </summary>
        public static string GetAlarmTypeLable(AlarmType type)
        {
            switch (type)
            {
                case AlarmType.LowLevel:
                    return "L";
                case AlarmType.HighLevel:
                    return "H";
                case AlarmType.PositiveChangeRate:
                    return "R+";
                case AlarmType.NegativeChangeRate:
                    return "R-";
                case AlarmType.Open:
                    return "OP";
                case AlarmType.Close:
                    return "CL";
                default:
                    return "";
            }
        }
    }

    public static class TagInfoUtility
    {
        /// <summary>
        /// Title of a channel: its name, or "CH" and its number.
        /// </summary>
        public static string GetTagDisplayTitle(TagInfo tag, LabelMode mode)
        {
            return mode == LabelMode.ChannelNo ? "CH" + tag.channelInfo.no : tag.channelInfo.name;
        }
    }
}
