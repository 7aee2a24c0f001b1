/*
 * Builds the product asset hierarchy body: a root node of installation type Product, identified by
 * the device's parent serial number and reference. It has Equipment children for each brick, for
 * each brick's AfeModule in the low-harmonic family, and for the BU module when one is required.
 * The hierarchy stays in the protected _assetHierarchy field, so ApmFactoryHierarchyRequestHandler
 * can nest it under a panel after calling PrepareRequest. CreateBrickDetails appends to that
 * field, so PrepareRequest must create it first.
 */
using CommonDtmShared.PanelBuilder;
using CommonWebApiLibrary.Model.RequestInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonWebApiLibrary.Helper
{
    public class HierarchyRequestHandler : ApmBaseRequestHandler
    {
        private ApmInfoModel _apmModel;
        protected AssetHierarchy _assetHierarchy;
        
        public HierarchyRequestHandler(ApmInfoModel model)
        {
            _apmModel = model;
        }

        public override string PrepareRequest()
        {
            string requestString = string.Empty;

            try
            {
                // A fresh hierarchy on each call, so repeated calls do not accumulate children.
                _assetHierarchy = new AssetHierarchy();
                _assetHierarchy.children = new List<Child>();
                var identification = CreateBrickIdentification(_apmModel?.RegistrationInfo?.DeviceInfo?.ParentSerialNo, _apmModel?.RegistrationInfo?.DeviceInfo?.ParentReference);

                // A null brick list, or a null link in the chain leading to it, throws here
                // because foreach cannot enumerate null; the catch then returns an empty string.
                foreach (var item in _apmModel?.RegistrationInfo?.DeviceInfo?.BrickInfoList)
                {
                    CreateBrickDetails(item?.BrickSerialNo, item?.BrickReference);
                }

                // The family match ignores case, and a null Family throws and ends in an empty
                // result. For APMLOWHARMONIC each brick also adds a child for its AfeModule after
                // all the brick children, so 3 bricks give 6 Equipment children.
                if (_apmModel?.RegistrationInfo?.DeviceInfo?.Family.ToUpperInvariant() == "APMLOWHARMONIC")
                {
                    // Every brick must have a non-null AfeModule; otherwise the Select throws and
                    // the whole body is empty.
                    var serialnumbercollection = _apmModel?.RegistrationInfo?.DeviceInfo?.BrickInfoList?.Select(x => x.AfeModule.SerialNo).ToList();
                    var referencecollection = _apmModel?.RegistrationInfo?.DeviceInfo?.BrickInfoList?.Select(x => x.AfeModule.Reference).ToList();

                    for (int i = 0; i < serialnumbercollection.Count; i++)
                    { 
                        CreateBrickDetails(serialnumbercollection[i], referencecollection[i]);
                    }
                }

                //Add Child For BU

                if (_apmModel.RegistrationInfo.DeviceInfo.IsBURequired)
                {
                    // The BU child is added last, and only when both its serial number and
                    // reference are non-empty; otherwise it is left out without error.
                    if (_apmModel?.RegistrationInfo?.DeviceInfo?.BuModuleInfo != null)
                    {
                        var BuModuleInfo = _apmModel?.RegistrationInfo.DeviceInfo.BuModuleInfo;
                        if (!string.IsNullOrEmpty(BuModuleInfo?.SerialNo))
                        {
                            if (!string.IsNullOrEmpty(BuModuleInfo?.Reference))
                            {
                                // With at least one power-module serial number the BU child gets
                                // Digital Module sub-children; otherwise it is a plain Equipment
                                // child.
                                if (BuModuleInfo?.BuPowerModuleSerialNo != null && BuModuleInfo?.BuPowerModuleSerialNo.Count > 0)
                                {
                                    CreateBrickDetails(BuModuleInfo?.SerialNo, BuModuleInfo?.Reference, BuModuleInfo);
                                }
                                else
                                {
                                    CreateBrickDetails(BuModuleInfo?.SerialNo, BuModuleInfo?.Reference);
                                }
                            }
                        }
                    }
                }

                if (_assetHierarchy != null)
                {
                    _assetHierarchy.identification = identification;
                    _assetHierarchy.installationType = "Product";
                    requestString = JsonConvert.SerializeObject(_assetHierarchy, Formatting.None, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                    });
                }
            }
            catch (Exception)
            {
            }
            return requestString;
        }

        /// <summary>
        /// Always appends a child, even when the serial or reference is null; such nulls are
        /// dropped from the JSON. Each non-null power-module serial becomes a Digital Module
        /// sub-child, and all of them share BuPowerModuleReference.
        /// </summary>
        private void CreateBrickDetails(string serialNumber, string commReference, BUModuleInfo buModuleInfo = null)
        {
            var Child = new Child();
            var Identification = CreateBrickIdentification(serialNumber, commReference);
            if (Identification != null)
            {
                Child.installationType = "Equipment";
                Child.identification = Identification;
            }

            if (buModuleInfo != null)
            {
                foreach (var item in buModuleInfo?.BuPowerModuleSerialNo)
                {
                    if (item != null)
                    {
                        var subidentification = CreateBrickIdentification(item, buModuleInfo?.BuPowerModuleReference);
                        if (subidentification != null)
                        {
                            var subchild = new SubChild();
                            subchild.installationType = "Digital Module";
                            subchild.identification = subidentification;
                            Child.children.Add(subchild);
                        }

                    }
                }    
            }

            _assetHierarchy?.children.Add(Child);
        }
    }
}
