/*
 * Editing state for a drive topology: for six settings it keeps the available values, the current
 * choice and the previous one, while voltage and power unit keep only current and previous, beside
 * device name, search text and the last rule context. Previous members hold the earlier value next
 * to the current one after a change.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace K2Dtm.Common.TopologyDataModel
{
    [Serializable]
    public class TopologyModel
    {
        /// <summary>
        /// All six Available lists start empty so items can be added at once; the remaining string
        /// properties start null.
        /// </summary>
        public TopologyModel()
        {
            AvailableFirmwareVersions = new List<string>();
            AvailableMaxCurrent = new List<string>();
            AvailableOptionCards = new List<string>();
            AvailableReferenceList = new List<string>();
            AvailableIpRatingList = new List<string>();
            AvailablePowerRating = new List<string>();
        }

        public string CurrentVoltage { get; set; }
        public List<string> AvailableReferenceList { get; set; }
        public string CurrentReference { get; set; }
        /// <summary>
        /// Previous and current reference are independent strings; nothing here copies one into the
        /// other.
        /// </summary>
        public string PreviousReference { get; set; }
        public List<string> AvailableFirmwareVersions { get; set; }
        public string CurrentFirmwareVersion { get; set; }
        public string PreviousFirmwareVersion { get; set; }
        public List<string> AvailableMaxCurrent { get; set; }
        public string CurrentMaxCurrent { get; set; }
        public string PreviousMaxCurrent { get; set; }
        public List<string> AvailableIpRatingList { get; set; }
        public string CurrentIpRating { get; set; }
        public List<string> AvailablePowerRating { get; set; }
        public string PowerRatingUnitType { get; set; }
        public string CurrentPowerRating { get; set; }
        public string PowerRatingInHp { get; set; }
        public string PreviousPowerRating { get; set; }
        public List<string> AvailableOptionCards { get; set; }
        public string CurrentOptionCard { get; set; }
        public string PreviousOptionCard { get; set; }
        public string SearchedText { get; set; } 
        /// <summary>
        /// A public field rather than a property, created inline as an empty list.
        /// </summary>
        public List<string> PreviousValue=new List<string>();
        public string DeviceName{ get; set; }
        public string PreviousRuleContext{get;set;}
        public string PowerRating { get; set; }
        public string ThreePhaseCurrentVoltage { get; set; }
        public string PreviousIpRating { get; set; }
        public string PreviousVoltage { get; set; }
        public string PreviousPowerUnitType { get; set; }
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        public bool IsVoltageIPUpdateReq { get; set; }
    }
}
