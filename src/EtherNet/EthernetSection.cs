/*
 * This base section moves one fixed-length byte block between a whole configuration image and its
 * own buffer, and writes decoded values into a parameter model. EncodeData copies Data into the
 * image at DataIndex; DecodeData and ValidateDecodeData copy the same span back, and DecodeData
 * also records the use case. When that use case is "OnlineCompare", the attribute update helpers
 * leave the attribute alone and fill sibling compare-value and is-different attributes instead.
 * Otherwise they change the attribute and refresh its ModifiedFS flag against the parameter's
 * FactoryValue. Base offsets are 0, derived sections override the virtual offset, size and buffer
 * properties, and most methods discard any exception, so a failed step raises no error.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using KernelInterfaces.Techno;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace EtherNet
{
	[ExcludeFromCodeCoverage]
	public class EtherNetSection : IEtherNetSection
	{
		private const string MODIFIED_FS_ATTR = "ModifiedFS";
		/// <summary>
		/// Base offsets are 0; derived sections override HeaderIndex and DataIndex rather than
		/// these constants.
		/// </summary>
		protected const ushort headerIndex = 0x00;
		protected const ushort dataIndex = 0;

		protected IModel deviceParametersModel;
		protected byte[] _data;
		/// <summary>
		/// 34 bytes, the same as EtherNetConfConstants.HeaderSize.
		/// </summary>
		protected const short headerSize = 0x22;
		/// <summary>
		/// Set only through GetSelectedProtocol; it stays null until that is called.
		/// </summary>
		protected string SelectedProtocol;

		/// <summary>
		/// _data starts null here. Data must hold a buffer before encoding or decoding, because
		/// those use Data.Length, and a null buffer ends them in the swallowed exception.
		/// </summary>
		public EtherNetSection(IModel deviceParametersModel, EtherNetConfConstants etherNetConfConstants)
		{
			this.deviceParametersModel = deviceParametersModel;
			EtherNetConfConstants = etherNetConfConstants;
		}

		public EtherNetConfConstants EtherNetConfConstants { get; private set; }

		/// <summary>
		/// Written by DecodeData. The value "OnlineCompare" switches UpdateAttributeValue and
		/// UpdateAttributeStringValue into compare mode.
		/// </summary>
		public string CurrentUsecase { get; protected set; }

		protected virtual ushort HeaderIndex
		{
			get
			{
				return headerIndex;
			}
		}
        protected virtual ushort DataIndex
        {
            get
            {
                return dataIndex;
            }
        }
        /// <summary>
        /// Public view of the virtual DataIndex, so callers get a derived section's offset.
        /// </summary>
        public ushort IndexOfData
        {
            get
            {
                return DataIndex;
            }
        }

		protected virtual byte[] Data
		{
			get
			{
				return _data;
			}

			set
			{
				_data = value;
			}
		}

		protected virtual short HeaderSize
		{
			get
			{
				return headerSize;
			}
		}

		/// <summary>
		/// Copies Data.Length bytes from GetData() into the image starting at DataIndex. The image
		/// must hold at least DataIndex + Data.Length bytes; otherwise Array.Copy throws before
		/// copying and the image is left as it was.
		/// </summary>
		public virtual void EncodeData(ref byte[] dataToEncode)
		{
			try
			{
				Array.Copy(GetData(), 0, dataToEncode, DataIndex, Data.Length);
			}
			catch (Exception){
			}
		}

		public virtual void DecodeData(ref byte[] uploadedData, string currentUsecase)
		{
			try
			{
				// Set before the copy so the use case is recorded even when the copy fails.
				CurrentUsecase = currentUsecase;
				// Fills the existing buffer in place. For example, with DataIndex 668 and a 2-byte
				// buffer it reads image bytes 668 and 669; an image that is too short leaves the
				// buffer unchanged.
				Array.Copy(uploadedData, DataIndex, Data, 0, Data.Length);
			}
			catch (Exception){
            }
		}

        /// <summary>
        /// Does the same copy as DecodeData but leaves CurrentUsecase alone. The result is TpgOk
        /// whether or not the copy succeeds.
        /// </summary>
        public virtual TypeOfDatasetChange ValidateDecodeData(ref byte[] uploadedData)
        {
            TypeOfDatasetChange result = TypeOfDatasetChange.TpgOk;
            try
            {
                Array.Copy(uploadedData, DataIndex, Data, 0, Data.Length);
            }
            catch (Exception)
            {
            }

            return result;
        }

		public virtual byte[] GetHeader()
		{
			// Zero-filled and HeaderSize bytes long, which is 34 in the base.
			return new byte[HeaderSize];
		}

		public virtual byte[] GetData()
		{
			return Data;
		}

        /// <summary>
        /// Does nothing when either argument is null. In compare mode the attribute keeps its
        /// value: if AsObject equals the uploaded value, IsDifferentFromValue is cleared; otherwise
        /// the uploaded value goes into CompareValue and the flag is set. Both siblings are found
        /// by name on the attribute's parent.
        /// </summary>
        public void UpdateAttributeValue(IAttribute attribute, object value)
		{
			try
			{
				if (value != null && attribute != null)
				{
					if ("OnlineCompare".Equals(CurrentUsecase))
					{
						bool areEquals = attribute.AsObject().Equals(value);

						var compareValueAttr = attribute.Parent.GetChild("ATB#CompareValue") as IAttribute;
						var isDifferentFromAttr = attribute.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

						// When the values match but the flag attribute is absent, the else branch
						// also needs that attribute, so nothing changes.
						if (areEquals && isDifferentFromAttr != null)
						{
							isDifferentFromAttr.ChangeFrom(this, false);
						}
						else if (compareValueAttr != null && isDifferentFromAttr != null)
						{
							if (attribute is IEnumerableAttribute)
							{
								// Enumerable attributes store the displayed label for the raw
								// value rather than the raw value itself.
								var displayValue = GetDisplayValue(attribute, value);
								compareValueAttr.ChangeFrom(this, displayValue);
							}
							else
							{
								compareValueAttr.ChangeFrom(this, value);
							}

							isDifferentFromAttr.ChangeFrom(this, true);
						}
					}
					else
					{
						attribute.ChangeFrom(this, value);
						// Runs after the change because it compares the attribute's new displayed
						// value with FactoryValue.
						UpdateModifiedFs(attribute);
					}
				}
            }
			catch (Exception){	
            }
		}

        /// <summary>
        /// String counterpart of UpdateAttributeValue, comparing AsString text. The attribute is
        /// not null-checked here, so a null attribute throws and is swallowed; the compare value is
        /// stored as given, with no display lookup.
        /// </summary>
        public void UpdateAttributeStringValue(IAttribute attribute, string value)
		{
			try
			{
				if ("OnlineCompare".Equals(CurrentUsecase))
				{
					bool areEquals = attribute.AsString().Equals(value);

					var compareValueAttr = attribute.Parent.GetChild("ATB#CompareValue") as IAttribute;
					var isDifferentFromAttr = attribute.Parent.GetChild("ATB#IsDifferentFromValue") as IAttribute;

					if (areEquals && isDifferentFromAttr != null)
					{
						isDifferentFromAttr.ChangeFrom(this, false);
					}
					else if (compareValueAttr != null && isDifferentFromAttr != null)
					{
						compareValueAttr.ChangeFrom(this, value);
						isDifferentFromAttr.ChangeFrom(this, true);
					}
				}
				else
				{
					attribute.ChangeFromString(this, value);
					UpdateModifiedFs(attribute);
				}
			}
			catch (Exception){
            }
		}

		/// <summary>
		/// Swaps each byte pair in place and returns the same array, so {1,2,3,4} becomes
		/// {2,1,4,3}. With an odd length the last step reads past the end and throws; the pairs
		/// before it are already swapped and the final byte stays put.
		/// </summary>
		public byte[] SwapAlternateBytes(byte[] dataToSwap)
		{
			try
			{
				if (dataToSwap != null)
				{
					for (int i = 0; i < dataToSwap.Length; i += 2)
					{
						byte temp = dataToSwap[i];
						dataToSwap[i] = dataToSwap[i + 1];
						dataToSwap[i + 1] = temp;
					}
				}
            }
			catch (Exception){
            }
            return dataToSwap;
		}

		/// <summary>
		/// Packs bits into an Int32 with binary[0] as the least significant bit, so true,false,true
		/// gives 5. Only arrays shorter than 32 bits are converted; a null array or one of 32 or
		/// more bits returns 0.
		/// </summary>
		public Int32 ToInt(ref BitArray binary)
		{
			Int32[] convValue = new Int32[1];
			try
			{
				if (binary != null && binary.Length < 32)
				{
					binary.CopyTo(convValue, 0);
				}
			}
			catch (Exception){
            }
			return convValue[0];
		}

		public void EncodeServerDetails (ref byte[] server, IConfiguration configuration, string parameterId)
		{
			try
			{
				// The ?. yields null when the parameter is absent, and then nothing is written.
				IExtendedAttribute attribute = configuration.GetParameter(parameterId)?.GetAttribute("Value");
	
				if (attribute != null)
				{
					// A NUL terminator is appended, and bytes of server past it keep their old
					// contents. A string too long for server makes Array.Copy throw, so nothing is
					// written; non-ASCII characters become '?'.
					string _str = attribute.AsString() + "\0";
					byte[] tmp = Encoding.ASCII.GetBytes(_str);
					Array.Copy(tmp, 0, server, 0, tmp.Length);
				}
			}
			catch (Exception){
            }
		}

		public void DecodeServerDetails(ref byte[] serverAddress, IConfiguration configuration, string parameterId)
        {
			try
			{
				// Decodes the whole buffer. Trim removes NULs only at both ends, so ab\0cd\0\0
				// becomes ab\0cd.
				string servAddStr = Encoding.ASCII.GetString(serverAddress);
				servAddStr = servAddStr.Trim(new char[] { '\0' });

				// There is no ?. here, so a missing parameter throws and is swallowed. Routing
				// through UpdateAttributeValue keeps compare mode in effect.
				IExtendedAttribute attribute = configuration.GetParameter(parameterId).GetAttribute("Value");
				UpdateAttributeValue(attribute, servAddStr);
			}
			catch (Exception){
            }
        }

		/// <summary>
		/// Stores the value rather than returning it; null or empty selects "EthernetIP".
		/// </summary>
		public void GetSelectedProtocol(string selectedProtocol)
        {
			if (!string.IsNullOrEmpty(selectedProtocol))
		    {
				SelectedProtocol = selectedProtocol;
			}
			else 
			{
				SelectedProtocol = "EthernetIP";
			}
		}

        /// <summary>
        /// FactoryValue is read from the parent parameter and ModifiedFS from the attribute's own
        /// properties. If either is absent, the flag is not touched.
        /// </summary>
        private void UpdateModifiedFs(IAttribute attribute)
        {
            if (attribute != null)
            {
                var param = attribute.Parent as IParameter;
                if (param != null)
                {
                    IAttribute modifiedFsAttr = null;
                    IAttribute factoryValueAttr = param.GetAttribute("FactoryValue");

                    var extAttr = attribute as IExtendedAttribute;
                    if (extAttr != null)
                    {
                        modifiedFsAttr = extAttr.GetProperty(MODIFIED_FS_ATTR);
                    }

                    if (factoryValueAttr != null && modifiedFsAttr != null)
                    {
                        bool result = IsDifferentFromFactoryValue(factoryValueAttr, attribute.AsDisplayedValue());
                        modifiedFsAttr.ChangeFrom(this, result);
                    }
                }
            }
        }

        /// <summary>
        /// An empty displayed value counts as unchanged, so the result is false even when the
        /// factory value is non-empty.
        /// </summary>
        private bool IsDifferentFromFactoryValue(IAttribute attribute, String value)
        {
            bool result = false;
            if (attribute != null && !string.IsNullOrEmpty(value))
            {
                result = (attribute.AsDisplayedValue() != value);
            }

            return result;
        }

        /// <summary>
        /// Builds a throwaway attribute of the same data type, seeded with the current string and
        /// given the type's range, loads the raw value into it and returns its displayed text. Text
        /// that parses as a number goes in through ChangeFrom, anything else through
        /// ChangeFromDisplayedString. A non-enumerable attribute, or a data type that is not a
        /// DataType, returns rawValue.ToString().
        /// </summary>
        private object GetDisplayValue(IAttribute attribute, object rawValue)
        {
            string returnValue = rawValue.ToString();

            if (attribute is IEnumerableAttribute)
            {
                var enumDataType = (attribute.DataType as DataType);
                var tempAttr = enumDataType?.InstantiateAttribute("temp", false, attribute.AsString());

                if (tempAttr != null)
                {
                    tempAttr.UpdateRange(enumDataType?.GetRange());

                    double value;
                    bool success = double.TryParse(returnValue, out value);

                    try
                    {
                        if (success && attribute is AbstractMixedAttribute)
                        {
                            tempAttr.ChangeFrom(this, returnValue);
                        }
                        else if (success)
                        {
                            tempAttr.ChangeFrom(this, returnValue);
                        }
                        else
                        {
                            tempAttr.ChangeFromDisplayedString(this, returnValue);
                        }
                    }
                    catch (Exception)
                    {
                        
                    }

                    // If loading threw, this returns the display of the seeded current value
                    // rather than of rawValue.
                    returnValue = tempAttr.AsDisplayedValue();
                }
            }

            return returnValue;
        }
	}
}
