using System;
using System.Collections;
using System.Collections.Generic;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmServices.Update
{
    /// <summary>
    /// Description of UpdateGroup.
    /// </summary>
    public abstract class UpdateGroup
    {
        #region Fields

        /// <summary>
        /// Addresses array.
        /// </summary>
        protected short[] Addresses;
        /// <summary>
        /// Parameters array.
        /// </summary>
        protected IParameter[] Parameters;
        /// <summary>
        /// Address/Parameter dictionary.
        /// </summary>
        protected Dictionary<IParameter, short> dicoAddresses;
        /// <summary>
        /// Device currently running on a DTM.
        /// </summary>
        private readonly IDeviceBrick changeOwner;
        /// <summary>
        /// Protocols Manager Port used to communicate with server.
        /// </summary>
        protected IProtocolsManagerPort protocolsManager;
        /// <summary>
        /// Max number of items into the group.
        /// </summary>
        private readonly int _maxSize;
        #endregion

        #region Abstract functions

        /// <summary>
        /// Adds a parameter to group.
        /// </summary>
        public abstract bool AddOneParam(IParameter paramToAdd, short address);

        /// <summary>
        /// Clears group.
        /// </summary>
        public abstract void ClearAllParams();

        /// <summary>
        /// Removes a parameter from group.
        /// </summary>
        public abstract bool RemoveOneParam(IParameter paramToRemove);

        /// <summary>
        /// Performs next step of update.
        /// </summary>
        public abstract RefreshResult PerformOnUpdateStep();

        /// <summary>
        /// Connects to server.
        /// </summary>
        public abstract bool Connect();

        /// <summary>
        /// Disconnects from server.
        /// </summary>
        public abstract bool Disconnect();
        #endregion

        #region Public methods

        /// <summary>
        /// Inits parameters.
        /// </summary>
        protected UpdateGroup(int maxSize, IProtocolsManagerPort protocolsManager, IDeviceBrick owner)
        {
            try
            {
                // The arrays are pre-sized to maxSize but get replaced by exactly sized arrays on
                // the first rebuild.
                Addresses = new short[maxSize];
                Parameters = new IParameter[maxSize];
                dicoAddresses = new Dictionary<IParameter, short>(maxSize);
                _maxSize = maxSize;
                this.protocolsManager = protocolsManager;
                changeOwner = owner;

            }
            catch (Exception )
            {
            }
        }


        /// <summary>
        /// Clears group.
        /// </summary>
        protected void Clear()
        {
            try
            {
                dicoAddresses?.Clear();
                // After Clear the arrays are null, so PerformOnUpdateStep in a subclass will fail
                // on Addresses.Length until a parameter is added again.
                Parameters = null;
                Addresses = null;
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Removes a parameter from group if possible.
        /// </summary>
        protected bool RemoveOneParamIfPossible(IParameter paramToRemove)
        {
            bool res = false;
            try
            {
                // The arrays are rebuilt only when the parameter was actually present.
                res = dicoAddresses.Remove(paramToRemove);
                if (res)
                {
                    RebuildArrays();
                }
            }
            catch (Exception )
            {
            }
            return res;
        }

        /// <summary>
        /// Adds a parameter to group if possible.
        /// </summary>
        protected bool AddOneParameterIfPossible(IParameter paramToAdd, short address)
        {
            bool res = false;
            try
            {
                // A duplicate parameter makes Dictionary.Add throw; the exception is swallowed and
                // false is returned.
                if (Count != _maxSize)
                {
                    dicoAddresses.Add(paramToAdd, address);
                    RebuildArrays();
                    res = true;
                }
            }
            catch (Exception )
            {
            }
            return res;
        }

        /// <summary>
        /// Changes parameter value (unconsistent).
        /// If drive fails to change the parameter the modification will be lost after update cycle
        /// </summary>
        protected void ChangeParamValue(IParameter paramToChange, object newValue)
        {
            try
            {

                ((IAttribute)paramToChange.GetAttribute("Value")).ChangeFrom(changeOwner, newValue, true);
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Add items into the group based on the max size.
        /// If it is too small it will not take into account too long items.
        /// </summary>
        public int Fill(IEnumerator<IParameter> paramsToAdd)
        {
            int already = 0;
            try
            {
                UInt16Attribute paramAddressAttr;
                IParameter currentParameter = null;
                UInt32 currentSize = 0;
                // The lock is taken on this instance. Count takes the same lock, and since the
                // lock is reentrant it is safe to read Count within Fill.
                lock (this)
                {
                    do
                    {
                        if(paramsToAdd!=null)
                            currentParameter = paramsToAdd.Current;
                        if (currentParameter != null)
                        {
                            paramAddressAttr = currentParameter.GetAttribute("mbAddress") as UInt16Attribute;
                            if(paramAddressAttr!=null)
                            {
                                // The unsigned address is cast to short, so addresses above 32767
                                // become negative.
                                short address = (short) paramAddressAttr.Value;
                                IAttribute paramValueAttr = currentParameter.GetAttribute("Value");

                                if (paramValueAttr != null)
                                {
                                    UInt32 size = GetSize(paramValueAttr.DataType);
                                    currentSize += size;
                                }
                                else
                                {
                                    //could not get size -> defaulting to 2 bytes
                                    currentSize += 2;
                                }
                                dicoAddresses.Add(currentParameter, address);
                            }
                        }
                        ++already;
                    } while (paramsToAdd != null && ((currentSize < _maxSize) && paramsToAdd.MoveNext()));

                    // A duplicate parameter throws before this line runs, leaving the dictionary
                    // and the arrays out of step.
                    RebuildArrays();
                }
            }
            catch (Exception )
            {
            }
            return already;
        }

        /// <summary>
        /// Thread safe property to update Parameters and Addresses arrays
        /// </summary>
        private int Count
        {
            get
            {
                lock (this)
                {
                    return dicoAddresses.Count;
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds addresses and parameters arrays.
        /// </summary>
        private void RebuildArrays()
        {
            if (dicoAddresses != null)
            {
                // Parameters and Addresses are rebuilt together from the same enumeration, so
                // index i refers to the same entry in both arrays.
                int addrNum = dicoAddresses.Count;
                Parameters = new IParameter[addrNum];
                Addresses = new short[addrNum];
                int i = 0;
                foreach (KeyValuePair<IParameter, short> keyValue in dicoAddresses)
                {
                    Parameters[i] = keyValue.Key;
                    Addresses[i] = keyValue.Value;
                    i += 1;
                }
            }
        }
        /// <summary>
        /// Gets the size of an IDataType
        /// </summary>
        private uint GetSize(IDataType dataType)
        {
            // Types not listed in either branch default to 2 bytes.
            uint res = 2;
            if (dataType is UInt32Type || dataType is Int32Type || dataType is EnumType<uint> || dataType is EnumType<int> || dataType is MixedType<uint> || dataType is MixedType<int>
                || dataType is RegisterDataTypeTemplate<uint> || dataType is RegisterDataTypeTemplate<int>)
            {
                res = 4;
            }
            else if (dataType is UInt16Type || dataType is Int16Type || dataType is EnumType<ushort> || dataType is EnumType<short> || dataType is MixedType<ushort> ||
                dataType is MixedType<short> || dataType is RegisterDataTypeTemplate<ushort> || dataType is RegisterDataTypeTemplate<short>)
            {
                res = 2;
            }

            return res;
        }

        #endregion
    }
}
