/*
 * Groups device parameters with their bus addresses so they can be read in one batch and written
 * back into each parameter's Value attribute. UpdateGroup keeps a dictionary from parameter to
 * address as the master list and rebuilds two parallel arrays from it, so after each rebuild
 * Parameters[i] matches Addresses[i]. Fill loads entries from an enumerator up to a byte budget,
 * while AddOneParam caps the number of entries. UpdateReadGroup sends all addresses in one
 * ReadParamsNonCons request per PerformOnUpdateStep and writes each successful reply into the
 * parameter at the same index.
 */
using System;
using System.Collections.Generic;
using RENLAVO.ProtMgr.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace ATS48PlusServicesCommon
{
    public abstract class UpdateGroup
    {
        private const string ValueAttribute = "Value";

        /// <summary>
        /// Parallel arrays rebuilt from dicoAddresses: the same index holds a parameter and its
        /// address, and a read pass walks them in this order.
        /// </summary>
        protected short[] Addresses;
        protected IParameter[] Parameters;
        protected Dictionary<IParameter, short> dicoAddresses;

        /// <summary>
        /// Passed as the owner of every value change made through ChangeParamValue.
        /// </summary>
        IDeviceBrick changeOwner;
        protected IProtocolsManagerPort protocolsManager;

        /// <summary>
        /// Used two ways: AddOneParameterIfPossible compares it with the entry count, while Fill
        /// compares it with the summed value sizes in bytes.
        /// </summary>
        private readonly int _maxSize;
        private int Count
        {
            get
            {
                lock (this)
                {
                    return this.dicoAddresses.Count;
                }
            }
        }

        public abstract bool AddOneParam(IParameter paramToAdd, short address);
        public abstract void ClearAllParams();
        public abstract bool RemoveOneParam(IParameter paramToRemove);
        public abstract RefreshResult PerformOnUpdateStep();

        public abstract bool Connect();

        public abstract bool Disconnect();

        /// <summary>
        /// The arrays start at maxSize length with null parameters and zero addresses; the first
        /// rebuild shrinks them to the actual entry count.
        /// </summary>
        protected UpdateGroup(int maxSize, IProtocolsManagerPort protocolsManager, IDeviceBrick owner) : base()
        {
            this.Addresses = new short[maxSize];
            this.Parameters = new IParameter[maxSize];
            this.dicoAddresses = new Dictionary<IParameter, short>(maxSize);
            this._maxSize  = maxSize;
            this.protocolsManager = protocolsManager;
            this.changeOwner = owner;
        }

        /// <summary>
        /// Leaves both arrays null rather than empty; PerformOnUpdateStep then skips the read, and
        /// the next add or fill recreates them.
        /// </summary>
        protected void Clear()
        {
            this.dicoAddresses?.Clear();
            this.Parameters = null;
            this.Addresses = null;
        }
        /// <summary>
        /// Reallocates both arrays to the dictionary size and fills them in its enumeration order,
        /// so three entries give two arrays of length 3 with each key and value at the same index.
        /// </summary>
        private void RebuildArrays()
        {
            if (dicoAddresses != null)
            {
                int nbElement = dicoAddresses.Count;

                this.Parameters = new IParameter[nbElement];
                this.Addresses = new short[nbElement];
            }

            int index = 0;
            if (dicoAddresses != null)
            {
                foreach (KeyValuePair<IParameter, short> item in dicoAddresses)
                {
                    this.Parameters[index] = item.Key;
                    this.Addresses[index] = item.Value;
                    index++;
                }
            }
        }

        protected bool RemoveOneParamIfPossible(IParameter paramToRemove)
        {
            // Remove returns false for a parameter not in the group, and the arrays are then left
            // untouched.
            bool result = this.dicoAddresses.Remove(paramToRemove);
            if (result)
            {
                this.RebuildArrays();
            }
            return result;
        }

        protected bool AddOneParameterIfPossible(IParameter paramToAdd, short address)
        {
            bool result = false;
            // The limit here is the number of entries, not bytes; a parameter already present
            // makes Dictionary.Add throw ArgumentException.
            if (this.Count != this._maxSize)
            {
                result = true;
                this.dicoAddresses.Add(paramToAdd, address);
                this.RebuildArrays();
            }

            return result;
        }

        /// <summary>
        /// The three overloads differ only in the value type handed to ChangeFrom on the Value
        /// attribute; the read pass uses the uint one.
        /// </summary>
        protected void ChangeParamValue(IParameter paramToChange, short newValue)
        {
            ((IAttribute)paramToChange.GetAttribute(ValueAttribute)).ChangeFrom(changeOwner, newValue, true);
        }
        protected void ChangeParamValue(IParameter paramToChange, int newValue)
        {
            ((IAttribute)paramToChange.GetAttribute(ValueAttribute)).ChangeFrom(changeOwner, newValue, true);
        }
        protected void ChangeParamValue(IParameter paramToChange, uint newValue)
        {
            ((IAttribute)paramToChange.GetAttribute(ValueAttribute)).ChangeFrom(changeOwner, newValue, true);
        }

        /// <summary>
        /// Returns 4 bytes for 32-bit integer, enum, mixed and register types and 2 for 16-bit
        /// ones; any other type also falls back to 2.
        /// </summary>
        private uint GetSize(IDataType dataType)
        {
            uint result = 2;
            if (dataType is UInt32Type || dataType is Int32Type || dataType is EnumType<uint> || dataType is EnumType<int> || dataType is MixedType<uint> || dataType is MixedType<int> || dataType is RegisterDataTypeTemplate<uint> || dataType is RegisterDataTypeTemplate<int>)
            {
                result = 4;   
            }
                else if (dataType is UInt16Type || dataType is Int16Type || dataType is EnumType<ushort> || dataType is EnumType<short> || dataType is MixedType<ushort> || dataType is MixedType<short> || dataType is RegisterDataTypeTemplate<ushort> || dataType is RegisterDataTypeTemplate<short>)
                {
                result = 2;
            }
            return result;
        }

        /// <summary>
        /// The do-while reads Current before its first MoveNext, so the caller must already have
        /// moved the enumerator onto the first parameter. Parameters without a UInt16Attribute
        /// named mbAddress are skipped but still counted in the returned i. With the 90 budget and
        /// only 32-bit values, 22 parameters reach 88 bytes, the 23rd brings the total to 92, and
        /// Fill returns 23.
        /// </summary>
        public int Fill(IEnumerator<IParameter> paramsToAdd)
        {
            UInt16Attribute addressAttribute;
            IParameter param = null;
            int i = 0;
            uint totalSize = 0;
            lock (this)
            {
                do
                {
                    if (paramsToAdd != null)
                    {
                        param = paramsToAdd.Current;
                    }

                    if (param != null)
                    {
                        addressAttribute = param.GetAttribute("mbAddress") as UInt16Attribute;
                        if (addressAttribute != null)
                        {
                            short mbAdress = (short)addressAttribute.Value;
                            IAttribute valueAttribute = param.GetAttribute(ValueAttribute);
                            if (valueAttribute != null)
                            {
                                uint typeSize = GetSize(valueAttribute.DataType);
                                totalSize += typeSize;
                            }
                            else
                            {
                                totalSize += 2;//la valeur par défaut basées sur le 2 pour les excepetion button...
                            }
                            // Only the byte budget limits this loop, not the entry count; a
                            // parameter already in the group makes Dictionary.Add throw.
                            dicoAddresses.Add(param, mbAdress);
                        }
                    }
                    // When the byte budget ends the loop, MoveNext is not called, so the
                    // enumerator stays on the last parameter consumed; with a null enumerator the
                    // body runs once and Fill returns 1.
                    i++;
                }
                while (paramsToAdd != null && totalSize < this._maxSize && paramsToAdd.MoveNext());
                RebuildArrays();
            }

            return i;
        }
    }

    public class UpdateReadGroup : UpdateGroup
    {
        /// <summary>
        /// The same limit serves as 90 entries for AddOneParam and as 90 bytes of value size for
        /// Fill.
        /// </summary>
        private const int MaxParamInGroup = 90;

        public UpdateReadGroup(IProtocolsManagerPort protocolsManager, IDeviceBrick changeOwner) : base(MaxParamInGroup, protocolsManager, changeOwner)
        { }

        public override bool AddOneParam(IParameter paramToAdd, short address)
        {
            return this.AddOneParameterIfPossible(paramToAdd, address);
        }
        public override bool RemoveOneParam(IParameter paramToRemove)
        {
            return this.RemoveOneParamIfPossible(paramToRemove);
        }

        public override void ClearAllParams()
        {
            this.Clear();
        }
        public override RefreshResult PerformOnUpdateStep()
        {
            RefreshResult result = RefreshResult.Success;

            // Null arrays after ClearAllParams, or empty arrays after the last removal, skip the
            // request and report Success.
            if (Addresses != null && Addresses.Length > 0)
            {
                result = ReadParameters();
            }
            return result;
        }

        public override bool Connect()
        {
            return true;
        }

        public override bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// The reply must be [bool success, ReadParamResult[]]. Any other shape, or false, returns
        /// Success with nothing updated. Any exception ends the pass with TimeOut, leaving earlier
        /// entries already updated.
        /// </summary>
        private RefreshResult ReadParameters()
        {
            RefreshResult result = RefreshResult.Success;
            object[] resultFromExecution = null;
            try
            {
                // The addresses are boxed into the argument array in the same order as Parameters,
                // which lets reply i be matched to Parameters[i].
                object[] data = Array.ConvertAll<short, object>(Addresses, (obj) => (object)obj);
                // If the manager is missing or already in timeout, no request is sent,
                // resultFromExecution stays null and the pass reports TimeOut.
                if (protocolsManager != null && !protocolsManager.IsInTimeout())
                {
                     resultFromExecution = protocolsManager.ExecuteCommunicationService(Ats480PlusServiceConstants.ReadParamsNonConsService, data);
                }
                if (resultFromExecution != null)
                {
                    if (resultFromExecution.Length == 2 && (bool)resultFromExecution[0])
                    {
                        ReadParamResult[] paramResult = (ReadParamResult[])resultFromExecution[1];
                        if (paramResult != null)
                        {
                            for (int i = 0; i < paramResult.Length; i++)
                            {
                                // If the reply count differs from the number of addresses, the
                                // loop stops at its first iteration, so no parameter is updated
                                // and the result stays Success.
                                if (paramResult.Length != data.Length)
                                {
                                    break;
                                }
                                else
                                {
                                    IParameter paramToUpdate = this.Parameters[i];
                                    // Entries not reported ok keep their previous value; ok values
                                    // go through Convert.ToUInt32 and the uint overload.
                                    if (paramResult[i].result == eReadWriteParam.eReadWriteParam_ok)
                                    {
                                        uint value = Convert.ToUInt32(paramResult[i].value);
                                        ChangeParamValue(paramToUpdate, value);
                                    }

                                }

                            }
                        }
                    }
                }
                else
                {
                    result = RefreshResult.TimeOut;
                }

            }
            catch (Exception)
            {
                result = RefreshResult.TimeOut;
            }
            return result;
        }
    }
}
