using System.Collections.Generic;

namespace MelviRix.Data.Core
{
    /// <summary>
    /// State of a measured value.
    /// </summary>
    public enum DataStatus
    {
        DataStatus_Normal,
        /// <summary>No valid data.</summary>
        DataStatus_Invalid,
        /// <summary>Above the measuring range.</summary>
        DataStatus_Bigger,
        /// <summary>Below the measuring range.</summary>
        DataStatus_Smaller,
        Open,
        Close
    }

    public enum DigitFormat
    {
        FFormat,
        EFormat
    }

    /// <summary>
    /// What a channel's title shows.
    /// </summary>
    public enum LabelMode
    {
        ChannelName,
        ChannelNo
    }

    /// <summary>
    /// Condition of an alarm level; an AlarmSetting type of 0 means the level is not in use.
    /// </summary>
    public enum AlarmType
    {
        LowLevel = 1,
        HighLevel,
        PositiveChangeRate,
        NegativeChangeRate,
        Open,
        Close
    }

    /// <summary>
    /// One alarm level of a channel: its AlarmType (0 when not in use) and its limit.
    /// </summary>
    public struct AlarmSetting
    {
        public int type;
        public double value;
    }

    public class ChannelInfo
    {
        public long no;
        public string name = "";
        public string unit = "";
    }

    /// <summary>
    /// A channel as the data provider lists it: its index in the provider and its information.
    /// </summary>
    public class TagInfo
    {
        public long index;
        public ChannelInfo channelInfo;
    }

    /// <summary>
    /// One measuring channel. GetData gives the latest value, its status and the alarm bits (bit n on while
    /// alarm level n is on); the alarm hold stays on from an alarm's start until it is acknowledged.
    /// </summary>
    public interface IChannel
    {
        void GetData(ref double value, ref DataStatus status, ref byte alarmBits);
        bool GetAlarmHold();
        void GetAlarmSetting(int level, ref AlarmSetting setting);
        TagInfo GetTagInfo();
        int GetDeciPos();
        string GetUnit();
    }

    /// <summary>
    /// The source of channels, handed in by the caller.
    /// </summary>
    public interface IDataProvider
    {
        int TagNum { get; }
        IList<TagInfo> Tags { get; }
        IChannel GetChannel(int index);
    }
}
