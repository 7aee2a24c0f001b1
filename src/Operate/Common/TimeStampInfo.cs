/*
 * Serializable holder for a single timestamp kept as text.
 */
using System;

namespace Operate.Common
{
    [Serializable]
    public class TimeStampInfo
    {
        public TimeStampInfo()
        {
        }

        public String TimeStamp { get; set; }
    }
}
