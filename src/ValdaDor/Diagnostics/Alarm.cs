/*
 * Holds one alarm's code, label, active flag and membership in five groups, plus one attribute
 * path per group. GetGroupName turns an attribute path into an internal group name.
 * GetGroupsToBeUpdated uses that name to report the resource label of a group whose flag would
 * change. CreateAlarmRow builds object arrays for a table row, either from the raw flags or masked
 * by a five-element bool array. The count helpers derive from GetAssignedGroups.
 */
using System.Collections.Generic;

namespace ValdaDor.Diagnostics
{
    //There are 5 active alarm groups
    public class Alarm
    {
        /// <summary>
        /// Internal names returned by GetGroupName and matched in GetGroupsToBeUpdated; they are
        /// separate from the resource labels added to result lists.
        /// </summary>
        private const string ALARM_GROUP_1_NAME = "Group1";
        private const string ALARM_GROUP_2_NAME = "Group2";
        private const string ALARM_GROUP_3_NAME = "Group3";
        private const string ALARM_GROUP_4_NAME = "Group4";
        private const string ALARM_GROUP_5_NAME = "Group5";
        public string code;
        public string longLabel;
        public bool active;
        public bool group1Active;
        public bool group2Active;
        public bool group3Active;
        public bool group4Active;
        public bool group5Active;
        public string rowPathIdentifier;
        public string group1AttributePath;
        public string group2AttributePath;
        public string group3AttributePath;
        public string group4AttributePath;
        public string group5AttributePath;
        /// <summary>
        /// Returns at most one label because groupName equals at most one constant, and the flags
        /// are not changed. With group2Active false, ("Group2", true) gives the GROUP_2 resource,
        /// while ("Group2", false) or an unknown name gives an empty list.
        /// </summary>
        public List<string> GetGroupsToBeUpdated (string groupName,bool newValue)
        {
            List<string> groupNamesToUpdate = new List<string>();
            if (group1Active != newValue && groupName == ALARM_GROUP_1_NAME)
            {
                groupNamesToUpdate.Add(Properties.Resources.GROUP_1);
            }
            if (group2Active != newValue && groupName == ALARM_GROUP_2_NAME)
            {
                groupNamesToUpdate.Add(Properties.Resources.GROUP_2);
            }
            if (group3Active != newValue && groupName == ALARM_GROUP_3_NAME)
            {
                groupNamesToUpdate.Add(Properties.Resources.GROUP_3);
            }
            if (group4Active != newValue && groupName == ALARM_GROUP_4_NAME)
            {
                groupNamesToUpdate.Add(Properties.Resources.GROUP_4);
            }
            if (group5Active != newValue && groupName == ALARM_GROUP_5_NAME)
            {
                groupNamesToUpdate.Add(Properties.Resources.GROUP_5);
            }
            return groupNamesToUpdate;
        }

        /// <summary>
        /// Labels are added in group order 1 to 5 for each flag that is set.
        /// </summary>
        public List<string> GetAssignedGroups()
        {
            List<string> assignedGroups = new List<string>();
            if (group1Active)
            {
                assignedGroups.Add(Properties.Resources.GROUP_1);
            }
            if (group2Active)
            {
                assignedGroups.Add(Properties.Resources.GROUP_2);
            }
            if (group3Active)
            {
                assignedGroups.Add(Properties.Resources.GROUP_3);
            }
            if (group4Active)
            {
                assignedGroups.Add(Properties.Resources.GROUP_4);
            }
            if (group5Active)
            {
                assignedGroups.Add(Properties.Resources.GROUP_5);
            }
            return assignedGroups;
        }

        public int GetAssignedGroupsCount()
        {
            return GetAssignedGroups().Count;
        }

        public int GetUnAssignedGroupsCount()
        {
            // Assumes exactly five groups: with groups 1 and 4 active, 2 are assigned and 3
            // unassigned.
            return 5 - GetAssignedGroups().Count;
        }

        public string GetGroupName(string attribKey)
        {
            // Paths are checked in group order, so a path shared by two groups resolves to the
            // lower group. Two null values also compare equal here.
            if(group1AttributePath == attribKey)
            {
                return ALARM_GROUP_1_NAME;
            }
            else if(group2AttributePath == attribKey)
            {
                return ALARM_GROUP_2_NAME;
            }
            else if (group3AttributePath == attribKey)
            {
                return ALARM_GROUP_3_NAME;
            }
            else if (group4AttributePath == attribKey)
            {
                return ALARM_GROUP_4_NAME;
            }
            else if (group5AttributePath == attribKey)
            {
                return ALARM_GROUP_5_NAME;
            }
            // An empty string means no group path matched; GetGroupsToBeUpdated then returns an
            // empty list.
            return "";
        }
        public object[] CreateAlarmRow()
        {
            // Seven columns: label, the five group flags in order, then rowPathIdentifier; code
            // and active are not included.
            var alarmRow = new object[] { longLabel, group1Active,
                                          group2Active,group3Active,
                                          group4Active,group5Active,
                                          rowPathIdentifier };
            return alarmRow;
        }

        public object[] CreateAlarmRow(bool[] agsBits)
        {
            // agsBits must be non-null with at least five elements, or indexing throws. A flag
            // shows only when both it and its bit are true; group1Active true with agsBits[0]
            // false shows false.
            var alarmRow = new object[] { longLabel,
                                          group1Active && agsBits[0],
                                          group2Active && agsBits[1],
                                          group3Active && agsBits[2],
                                          group4Active && agsBits[3],
                                          group5Active && agsBits[4],
                                          rowPathIdentifier };
            return alarmRow;
        }
    }
}
