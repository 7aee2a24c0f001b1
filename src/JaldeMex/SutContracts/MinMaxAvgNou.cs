/*
 * Keeps a running minimum, maximum, mean and sample count without storing the samples,
 * serializable both as a data contract and through [Serializable]. TakeNewValue seeds all three
 * statistics from the first sample and updates them incrementally afterwards.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace JaldeMex.SutContracts
{
    [System.Serializable, DataContract]
    public class MinMaxAvgNou
    {
        #region DataMembers

        [DataMember]
        public double Min { get; set; }

        [DataMember]
        public double Max { get; set; }

        [DataMember]
        public double Avg { get; set; }

        [DataMember]
        public long NumberOfUpdates { get; set; }

        #endregion DataMembers

        #region ctor

        public MinMaxAvgNou()
        {
        }

        public MinMaxAvgNou(double value)
        {
            TakeNewValue(value);
        }

        #endregion ctor

        #region Methods

        public void TakeNewValue(double value)
        {
            // A zero count marks an empty accumulator, as left by the parameterless constructor,
            // so the first sample becomes min, max and average at once.
            if (NumberOfUpdates == 0)
            {
                Min = Max = Avg = value;
                NumberOfUpdates = 1;
                return;
            }

            if (value > this.Max)
            {
                Max = value;
            }
            if (value < this.Min)
            {
                Min = value;
            }

            // The old count weights the previous mean, so the increment must follow; e.g. Avg 4
            // over 2 updates plus 10 gives (4*2+10)/3 = 6.
            Avg = (Avg * NumberOfUpdates + value) / (NumberOfUpdates + 1);
            NumberOfUpdates++;
        }

        #endregion Methods

    }
}
