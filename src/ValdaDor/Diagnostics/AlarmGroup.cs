/*
 * Holds one alarm-group table row: code, label, five group values, a row path, and per-group
 * related parameters with bit and column numbers.
 */
namespace ValdaDor.Diagnostics
{
    public class AlarmGroup
    {
        public string Code ;
        public string LongLabel ;
        public bool Group1Value ;
        public bool Group2Value;
        public bool Group3Value;
        public bool Group4Value;
        public bool Group5Value;
        public string RowPathIdentifier;
        public string Group1RelatedParam;
        public string Group2RelatedParam;
        public string Group3RelatedParam;
        public string Group4RelatedParam;
        public string Group5RelatedParam;
        public string BitNo;
        public int Columnno;
        public object[] CreateAlarmRow()
        {
            // Eight columns, starting with Code before LongLabel; the related parameters, BitNo
            // and Columnno are left out.
            var alarmRow = new object[] { Code, LongLabel, Group1Value, Group2Value, 
                                          Group3Value, Group4Value, Group5Value,RowPathIdentifier};
            return alarmRow;
        }
    }
}
