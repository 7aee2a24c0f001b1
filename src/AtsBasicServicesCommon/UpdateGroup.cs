using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Descriptors.DataTypes.Enums;

using DriveTransportServices.DriveTransportTypes;

using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicServicesCommon
{
    /**
      * class used to refresh the value of parameters on the device
      */
    public abstract class UpdateGroup 
    {
        //--------------------------------------------------
        //CONSTANTS
        //--------------------------------------------------
        /// <summary>
        /// attribute name used to write/read the value of a parameter
        /// </summary>
        private const string ValueAttribute             = "Value";

        /// <summary>
        /// Array of Addresses of Parameters to be refresh
        /// </summary>
        protected short[]               Addresses;

        /// <summary>
        /// array of parameters of same array index than addresses
        /// </summary>
        protected IParameter[]           Parameters; 

        /// <summary>
        /// Dictionnary of Addresses of the only Parameters  
        /// to refresh/send to the device
        /// </summary>
        protected Dictionary<IParameter, short> dicoAddresses;

        /// <summary>
        /// the owner of the update group
        /// </summary>
        private IDeviceBrick changeOwner;

        /// <summary>
        /// the protocol manager
        /// </summary>
        protected IProtocolsManagerPort protocolsManager;

        /// <summary>
        /// maximum of parameters authorized
        /// </summary>
        private readonly int _maxSize;

        /// <summary>
        /// Number of parameters i.e. addresses
        /// </summary>
        private int Count
        {
            get
            {
                // Fill holds this same instance lock, so Count waits until a running fill has
                // finished.
                lock (this)
                {
                    return dicoAddresses.Count;
                }
            }
        }       

        /// <summary>
        /// add one parameter to the updateGroup and 
        /// initialize its value to 0
        /// return true if succeed
        /// </summary>
        /// <param name="paramToAdd">the parameter to add to the group</param>
        /// <param name="address">the modbus address of the parameter</param>
        /// <returns>true if succeed, false otherwise</returns>
        public abstract bool AddOneParam(IParameter paramToAdd, short address);


        /// <summary>
        /// remove all parameters from the updateGroup
        /// </summary>
        public abstract void ClearAllParams();

        /// <summary>
        /// remove one parameter from the updateGroup
        /// round robbin update, aka circular updating of 
        /// the value of the parameters
        /// </summary>
        /// <param name="paramToRemove">the parameter to remove</param>
        /// <returns>true if succeed, false otherwise</returns>
        public abstract bool RemoveOneParam(IParameter paramToRemove);


        /// <summary>
        /// call for performing one update step of the refresh 
        /// </summary>
        public abstract RefreshResult PerformOnUpdateStep();
        
        /// <summary>
        /// Connect to the drive controller card
        /// </summary>
        /// <returns>true if succeed, false otherwise</returns>
        public abstract bool Connect();

        /// <summary>
        /// Disconnect to the drive controller card
        /// </summary>
        /// <returns>true if succeed, false otherwise</returns>
        public abstract bool Disconnect();

        /// <summary>
        /// rebuild the internal data structure(array)
        /// from the data which are in the dictionnary
        /// </summary>
        private void RebuildArrays()
        {
            // With a null dictionary, for example after a constructor that failed, both arrays are
            // left as they were.
            if (dicoAddresses != null)
            {
                int cnt = dicoAddresses.Count;
                // After a rebuild the arrays have exactly one slot per entry, not maxSize slots.
                Parameters = new IParameter[cnt];
                Addresses = new Int16[cnt];

                int i = 0;
                // Parameters[i] and Addresses[i] always describe the same entry, and
                // ReadParameters relies on this pairing to route each result. The order is
                // whatever the dictionary enumerates.
                foreach(KeyValuePair<IParameter,short> entry in dicoAddresses)
                {
                    Parameters[i] = entry.Key;
                    Addresses[i] = entry.Value;
                    i++;
                }
            }
        }

        /// <summary>
        /// Get the size upon communication depending on the ipar datatype
        /// </summary>
        /// <param name="dataType">the ipar datatype</param>
        /// <returns>2 or 4, 2 by default</returns>
        private uint GetSize(IDataType dataType)
        {
            // This is the size in bytes on the link. It is 4 for the 32-bit types, including the
            // enum, mixed and register types over int or uint. Every other type, known or not,
            // counts as 2.
            uint retVal = 2; //#2..Inf32
            if (dataType is UInt32Type || dataType is Int32Type || dataType is EnumType<uint> || dataType is EnumType<int>
    || dataType is MixedType<uint> || dataType is MixedType<int> || dataType is RegisterDataTypeTemplate<uint> || dataType is RegisterDataTypeTemplate<int>)
            {
                retVal = 4;
            }
            else if(dataType is UInt16Type || dataType is Int16Type || dataType is EnumType<ushort> || dataType is EnumType<short>
    || dataType is MixedType<ushort> || dataType is MixedType<short> || dataType is RegisterDataTypeTemplate<ushort> || dataType is RegisterDataTypeTemplate<short>)
            {
                retVal = 2;
            }
            return retVal;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxSize">the maximum of parameters i.e. addresses</param>
        /// <param name="protocolsManager">the protocol manager</param>
        /// <param name="owner">the owner of the function</param>
        protected UpdateGroup(int maxSize, IProtocolsManagerPort protocolsManager, IDeviceBrick owner)
        {
            // never throw, since it's called during Initialize
            try
            {
                // A negative maxSize makes these allocations throw. The catch then leaves every
                // field unset and _maxSize at 0.
                Addresses = new Int16[maxSize];
                Parameters = new IParameter[maxSize];
                dicoAddresses = new Dictionary<IParameter,short>(maxSize);
                this._maxSize = maxSize;
                this.protocolsManager = protocolsManager;
                changeOwner = owner;
            }
            catch (Exception)
            {
                // nothing to do
            }
        }

        /// <summary>
        /// clear the updateGroup
        /// clear internal structure i.e
        /// erase all Parameters and Addresses
        /// </summary>
        protected void Clear()
        {
            try
            {
                // tolerate dicoAddress not.null
                dicoAddresses?.Clear();
                // The arrays are nulled, not emptied. PerformOnUpdateStep treats null as nothing
                // to read, and the next add or fill rebuilds them.
                Parameters = null;
                Addresses = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// remove one parameter from the in memory updateGroup
        /// round robbin update, aka circular updating of 
        /// the value of the parameters
        /// </summary>
        /// <param name="paramToRemove">the parameter to remove</param>
        /// <returns>true if succeed, false otherwise</returns>
        protected bool RemoveOneParamIfPossible(IParameter paramToRemove)
        {
            bool retVal = false;
            try
            {
                // Remove returns false for a parameter not in the group. A null parameter throws,
                // and the catch turns that into false. The arrays are rebuilt only when an entry
                // was removed.
                retVal = dicoAddresses.Remove(paramToRemove);
                if (retVal)
                {
                    // rebuild internal data structure for faster read/write
                    RebuildArrays();
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// add parameter and its address to the in memory structure
        /// </summary>
        /// <param name="paramToAdd">the parameter to add</param>
        /// <param name="address">the modbus address of the parameter</param>
        /// <returns>true if succeed, false otherwise</returns>
        protected bool AddOneParameterIfPossible(IParameter paramToAdd, short address)
        {
            bool retVal = false;
            try
            {
                //updateGroup can contain only MAX_PARAM parameters
                if (Count != _maxSize)
                {
                    retVal = true;
                    dicoAddresses.Add(paramToAdd, address);

                    // rebuild internal data structure for faster read/write
                    RebuildArrays();
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Change the parameter value
        /// </summary>
        /// <param name="paramToChange">the parameter to change</param>
        /// <param name="newValue">the new value</param>
        protected void ChangeParamValue(IParameter paramToChange, int newValue)
        {
            // The value goes through the Value attribute with changeOwner as the source of the
            // change. Any exception is swallowed, so the caller gets no sign of a failed change.
            try
            {
                ((IAttribute)paramToChange.GetAttribute(ValueAttribute)).ChangeFrom(changeOwner, newValue, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same as the int overload. The read group always passes uint values.
        /// </summary>
        protected void ChangeParamValue(IParameter paramToChange, uint newValue)
        {
            try
            {
                ((IAttribute)paramToChange.GetAttribute(ValueAttribute)).ChangeFrom(changeOwner, newValue, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///  Fill in the in-memory structure with input values
        /// </summary>
        /// <param name="paramsToAdd">enumerator of IParams</param>
        /// <returns>the number of enumerated parameters</returns>
        public int Fill(IEnumerator<IParameter> paramsToAdd)
        {
            // The count includes every enumerated element: those skipped for lacking an mbAddress
            // attribute, and the one that pushes the total size over the limit.
            int count=0;
            try
            {
                IParameter _currentParam = null;
                uint totalDataSize = 0;
                lock (this)
                {
                    do
                    {
                        // With a null enumerator the loop runs once, adds nothing and returns 1.
                        if (paramsToAdd != null)
                        {
                            // Current is read before any MoveNext, so the caller must already have
                            // moved the enumerator onto its first element.
                            _currentParam = paramsToAdd.Current;
                        }

                        if (_currentParam != null)
                        {
                            var attribute = _currentParam.GetAttribute("mbAddress") as UInt16Attribute;
                            if (attribute != null)
                            {
                                // An address above 32767 turns negative in the short but keeps the
                                // same 16 bits: 40000 becomes -25536.
                                short _address = (short)((UInt16Attribute)attribute).Value;

                                var valueAttribute = _currentParam.GetAttribute(ValueAttribute);
                                if (valueAttribute != null)
                                {
                                    uint dataSize = GetSize(valueAttribute.DataType);
                                    totalDataSize += dataSize;
                                }
                                else
                                {
                                    // this parameter is empty
                                    // consider it's a UInt16
                                    totalDataSize += 2;
                                }

                                // Add throws for a parameter already in the group. The catch then
                                // ends the fill before the arrays are rebuilt.
                                dicoAddresses.Add(_currentParam, _address);
                            }
                        }
                        // The loop stops once the summed sizes reach _maxSize, used here as a byte
                        // budget. With 90, forty-five 2-byte parameters reach it exactly. 4-byte
                        // parameters stop after 23 (92 bytes), so the total can pass the budget by
                        // one parameter.
                        count++;
                    } while ((paramsToAdd != null && (totalDataSize < _maxSize) && paramsToAdd.MoveNext()));

                    // The arrays are rebuilt once after the loop, not once per parameter.
                    RebuildArrays();
                }

            }
            catch (Exception)
            {
            }
            return count;
        }
    }
}
