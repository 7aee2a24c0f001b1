using System;
using System.Runtime.Serialization;

namespace JaldeMex.SutContracts
{
    [DataContract]
    public class GroupSelector
    {
        #region DataMembers

        [DataMember]
        public Guid ProductCode { get; set; }

        [DataMember]
        public string ProductVersion { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        #endregion DataMembers

        #region Methods

        /// <summary>
        /// Parameterless construction is not offered; a selector always names product, version and
        /// group.
        /// </summary>
        public GroupSelector(Guid productCode, string productVersion, string groupName)
        {
            ProductCode = productCode;
            ProductVersion = productVersion;
            GroupName = groupName;
        }

        /// <summary>
        /// Check if object is initialized well enough, so that it can be used to identify a group in the set methods of <see cref="ISutService"/>.
        /// </summary>
        public bool IsValidForSetMethods()
        {
            // Setting data needs an exact version, so a null version is rejected here.
            return ProductCode != Guid.Empty && ProductVersion != null && GroupName != null;
        }

        /// <summary>
        /// Reads accept a null version, unlike the set check, so a selector can target a group
        /// without naming a version.
        /// </summary>
        public bool IsValidForGetMethods()
        {
            return ProductCode != Guid.Empty && GroupName != null;
        }
        #endregion Methods
    }
}
