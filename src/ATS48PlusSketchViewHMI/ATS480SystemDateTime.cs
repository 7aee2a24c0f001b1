/*
 * Date/time sync panel that builds the inherited layout first and then applies the fixed minimum
 * date held in its field.
 */
using System;
using CommonDtmPanels.AdminTab;

namespace ATS48PlusSketchViewHMI
{
    public class ATS480SystemDateTime : SystemDateTimeSync
    {

        private readonly DateTime _miniDateTime = new DateTime(2021, 1, 1, 0, 0, 0, 0);

        
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            SetMinimumDate(_miniDateTime);
        }
    }
}
