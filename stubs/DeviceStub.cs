// Stand-in for the measuring device, which is outside this product: the caller sets up its channels and
// feeds them values and statuses; each channel works out its own alarm bits and alarm hold from its
// settings. The screens reach it only through IDataProvider and IChannel.
using System.Collections.Generic;
using MelviRix.Data.Core;

namespace DeviceStub
{
    public class StubDevice : IDataProvider
    {
        private readonly List<TagInfo> tags = new List<TagInfo>();
        private readonly List<StubChannel> channels = new List<StubChannel>();

        public int TagNum
        {
            get { return tags.Count; }
        }

        public IList<TagInfo> Tags
        {
            get { return tags; }
        }

        public IChannel GetChannel(int index)
        {
            return index >= 0 && index < channels.Count ? channels[index] : null;
        }

        /// <summary>
        /// Adds a channel; alarms holds up to four levels, each a type (0 for not in use) and a limit.
        /// </summary>
        public StubChannel AddChannel(long no, string name, string unit, int deciPos, params AlarmSetting[] alarms)
        {
            TagInfo tag = new TagInfo
            {
                index = tags.Count,
                channelInfo = new ChannelInfo { no = no, name = name, unit = unit }
            };
            StubChannel channel = new StubChannel(tag, deciPos, alarms);
            tags.Add(tag);
            channels.Add(channel);
            return channel;
        }
    }

    public class StubChannel : IChannel
    {
        private const int levelNum = 4;

        private readonly TagInfo tag;
        private readonly int deciPos;
        private readonly AlarmSetting[] alarms = new AlarmSetting[levelNum];
        private double value;
        private DataStatus status = DataStatus.DataStatus_Invalid;
        private byte alarmBits;
        private bool hold;
        private bool hasValue;

        public StubChannel(TagInfo tag, int deciPos, AlarmSetting[] alarms)
        {
            this.tag = tag;
            this.deciPos = deciPos;
            for (int i = 0; i < alarms.Length && i < levelNum; i++)
            {
                this.alarms[i] = alarms[i];
            }
        }

        /// <summary>
        /// Takes a new value: bit n comes on while level n's condition holds, and a bit coming on latches the hold.
        /// </summary>
        public void Feed(double newValue, DataStatus newStatus)
        {
            byte bits = 0;
            for (int i = 0; i < levelNum; i++)
            {
                if (IsAlarm(alarms[i], newValue, newStatus))
                {
                    bits |= (byte)(1 << i);
                }
            }
            if ((bits & ~alarmBits) != 0)
            {
                hold = true;
            }
            alarmBits = bits;
            value = newValue;
            status = newStatus;
            hasValue = true;
        }

        public void Acknowledge()
        {
            hold = false;
        }

        private bool IsAlarm(AlarmSetting setting, double newValue, DataStatus newStatus)
        {
            switch ((AlarmType)setting.type)
            {
                case AlarmType.HighLevel:
                    return newValue > setting.value;
                case AlarmType.LowLevel:
                    return newValue < setting.value;
                case AlarmType.PositiveChangeRate:
                    return hasValue && newValue - value > setting.value;
                case AlarmType.NegativeChangeRate:
                    return hasValue && value - newValue > setting.value;
                case AlarmType.Open:
                    return newStatus == DataStatus.Open;
                case AlarmType.Close:
                    return newStatus == DataStatus.Close;
                default:
                    return false;
            }
        }

        public void GetData(ref double value, ref DataStatus status, ref byte alarmBits)
        {
            value = this.value;
            status = this.status;
            alarmBits = this.alarmBits;
        }

        public bool GetAlarmHold()
        {
            return hold;
        }

        public void GetAlarmSetting(int level, ref AlarmSetting setting)
        {
            setting = alarms[level];
        }

        public TagInfo GetTagInfo()
        {
            return tag;
        }

        public int GetDeciPos()
        {
            return deciPos;
        }

        public string GetUnit()
        {
            return tag.channelInfo.unit;
        }
    }
}
