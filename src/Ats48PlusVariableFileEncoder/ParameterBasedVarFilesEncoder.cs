/*
 * Reads and writes a fixed-size binary image of parameters. Each parameter element is matched to
 * two enums, TBytePositionEnum and TByteSizeEnum, by using its parent Id as the member name, which
 * gives the parameter's byte offset and width. Element 2 of the content holds the whole image as a
 * string. Parameter elements are taken from that index onward. GetEncodedData starts from that
 * stored image and overwrites each parameter's slot with big-endian bytes. WriteInFile goes the
 * other way: it stores the image in element 2, then slices each slot, converts it to host byte
 * order, decodes it by data type and hands the value to UpdateAttribute. A parameter that fails to
 * parse or convert is skipped silently.
 */
using ATS48PlusParameterFileEncoders;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataTypes = ParametersManager.Descriptors.DataTypes;

namespace Ats48PlusVariableFileEncoder
{
    public abstract class ParameterBasedVarFilesEncoder<TBytePositionEnum, TByteSizeEnum> : ATS48PlusFileEncoder
	{
		#region -------------------------------------- Properties -------------------------------------- 

		/// <summary>
		/// Expected image length in bytes. GetByteArray uses it to decide whether the stored image
		/// is usable.
		/// </summary>
		private ushort _fileSize;
		public ushort FileSize
		{
			get { return _fileSize; }
			set { _fileSize = value; }
		}

		#endregion

		#region -------------------------------------- Fields -------------------------------------- 

		/// <summary>
		/// Index of the first parameter element. It also serves as the minimum element count, so
		/// that element 2 exists.
		/// </summary>
		readonly int _startingIndexOfData = 3;

		#endregion

		#region -------------------------------------- Constructors&Starters -------------------------------------- 

		#endregion

		#region -------------------------------------- Methods -------------------------------------- 

		protected override int GetStartingIndexOfData()
		{
			return _startingIndexOfData;
		}

		protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int startingIndex, string confName)
		{
			// Stays zero-filled and is returned as-is when the content is null or has fewer than
			// three elements.
			byte[] encodedData = new byte[fileSize];

			if (fileContentElements != null && fileContentElements.Count >= (_startingIndexOfData))
			{
				// The stored image is turned back into bytes with Encoding.Default, the same
				// encoding GetString used to save it. If the length differs from fileSize, a
				// zero-filled image of fileSize is used instead.
				var md5SumBytes = GetBytes(fileContentElements[2].GetAttribute().AsString());
				if (fileSize != md5SumBytes.Length)
				{
					md5SumBytes = new byte[fileSize];
				}
				encodedData = md5SumBytes;

				if (fileContentElements.Count >= (_startingIndexOfData))
				{
					for (int i = startingIndex; i < fileContentElements.Count; i++)
					{
						var attribute = fileContentElements[i].GetAttribute();

						if (attribute?.Parent != null)
						{
							var retrievedId = attribute.Parent.Id;
							try
							{
								// The enum member name must equal the Id exactly. An unknown Id
								// throws here, and that parameter is skipped by the empty catch.
								var bytePosition = (int)Enum.Parse(typeof(TBytePositionEnum), retrievedId);
								var byteSize = (int)Enum.Parse(typeof(TByteSizeEnum), retrievedId);

								var valueBytes = GetBytesOfAttribute(attribute, byteSize);
								// With position 10 and size 2, indices 10 and 11 are written. A
								// slot past the image end throws partway through, after earlier
								// bytes have been written. The same happens when
								// GetBytesOfAttribute returned null.
								for (int j = bytePosition, k = 0; j < bytePosition + byteSize && k < byteSize; j++, k++)
								{
									encodedData[j] = valueBytes[k];
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}

			return encodedData;
		}


		public override void WriteInFile(IFileContent fileToEncode, byte[] fileData, string confName, string currentUsecase)
		{
			if (fileData != null && fileData.Length > 0)
			{

				var filteredFileData = GetActualData(fileData);

				if (filteredFileData != null && filteredFileData.Length > 0 && fileToEncode != null)
				{
					var fileContent = fileToEncode.GetContent();

					if (fileContent != null)
					{
						// Updating MD5 sum
						if (fileContent.Count > 2)
						{
							var fileContentElement = fileContent[2].GetAttribute();
							if (fileContentElement != null)
							{
								// Subclasses can act on the decoded image before it is stored and
								// split into attributes.
								UpdateParametersOfVariableFile(filteredFileData, confName, currentUsecase);

								var stringVal = GetString(filteredFileData);
								// Saving the image lets a later GetEncodedData start from the
								// current file, so bytes not covered by any parameter survive.
								fileContentElement.ChangeFrom(this, stringVal, true);
							}
						}

						// Updating attributes of variable file 
						if (fileContent.Count >= (_startingIndexOfData))
						{
							for (int i = 3; i < fileContent.Count; i++)
							{
								var attribute = fileContent[i].GetAttribute();

								if (attribute?.Parent != null)
								{
									var retrievedId = attribute.Parent.Id;
									try
									{
										var bytePosition = (int)Enum.Parse(typeof(TBytePositionEnum), retrievedId);
										var byteSize = (int)Enum.Parse(typeof(TByteSizeEnum), retrievedId);

										var valueBytes = attribute.AsBytes();
										if (valueBytes != null)
										{
											// String types take exactly byteSize bytes. Other
											// types take the wider of byteSize and the attribute's
											// own width, so BitConverter gets enough bytes.
											var subValueBytes = attribute.DataType is DataTypes.StringType ? new byte[byteSize] : new byte[Math.Max(byteSize, valueBytes.Length)];
											// If the data ends inside a slot, the remaining bytes
											// stay zero.
											for (int j = bytePosition, k = 0; j < filteredFileData.Length && k < byteSize; j++, k++)
											{
												subValueBytes[k] = filteredFileData[j];
											}

											// The file is big-endian, so the slot bytes of a
											// number are reversed, giving the low-order bytes
											// first; strings stay in file order. For a
											// 4-byte value 0x00000102 stored as 00 00 01 02,
											// reversing gives 02 01 00 00, which reads as 258 on a
											// little-endian machine.
											if (BitConverter.IsLittleEndian && !(attribute.DataType is DataTypes.StringType))
											{
												Array.Reverse(subValueBytes, 0, byteSize);
											}
											UpdateBytesOfAttribute(attribute, subValueBytes, confName, currentUsecase);
										}
									}
									catch (Exception)
									{
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The default implementation leaves the data unchanged.
		/// </summary>
		protected virtual byte[] UpdateParametersOfVariableFile(byte[] fileData, string confName, string currentUsecase)
		{
			return fileData;
		}

		#region -------------------------------------- Helpers -------------------------------------- 

		/// <summary>
		/// Returns the attribute's value as big-endian bytes of width byteSize. It returns null if
		/// AsBytes throws or returns null.
		/// </summary>
		public virtual byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize)
		{
			byte[] attributeBytes = null;
			try
			{
				var valueBytes = attribute.AsBytes();

				// Same width: on a little-endian host, 258 as 02 01 00 00 is fully reversed to 00
				// 00 01 02.
				if (valueBytes.Length == byteSize)
				{
					if (BitConverter.IsLittleEndian)
					{
						Array.Reverse(valueBytes);
					}
					attributeBytes = valueBytes;
				}
				else
				{
					attributeBytes = new byte[byteSize];
					if (BitConverter.IsLittleEndian)
					{
						// Different width: takes the low byteSize bytes in reverse. A 4-byte 258
						// (02 01 00 00) with byteSize 2 gives 01 02. If valueBytes is shorter than
						// byteSize, the missing high-order bytes stay zero.
						for (int i = 0, j = (byteSize - 1); i < byteSize && j >= 0; i++, j--)
						{
							if (j < valueBytes.Length)
							{
								attributeBytes[i] = valueBytes[j];
							}
						}
					}
					else
					{
						// Copies the first byteSize bytes in their existing order.
						for (int i = 0, j = 0; i < byteSize && j < valueBytes.Length; i++, j++)
						{
							attributeBytes[i] = valueBytes[j];
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return attributeBytes;
		}


		/// <summary>
		/// Expects bytes already in host order, as WriteInFile prepares them. Any exception, such
		/// as too few bytes for the chosen width, leaves the attribute unchanged.
		/// </summary>
		public void UpdateBytesOfAttribute(IAttribute attribute, byte[] valueBytes, string confName, string currentUsecase)
		{
			try
			{
				if (attribute != null)
				{
					// Here we start with unsigned as first conditions 
					// because most of the time it's used for our files
					object retValue = null;
					var currentDataType = attribute.DataType;
					// Register attributes wrap an inner attribute. The loop unwraps it when the
					// outer type is not one of the integer types, and decodes by the inner type.
					while (true)
					{
					// BitConverter reads from index 0, so valueBytes needs at least 2 bytes here
					// and at least 4 for the 32-bit cases.
					if (currentDataType is DataTypes.UInt16Type || currentDataType is EnumType<ushort> || currentDataType is MixedType<ushort> || currentDataType is DataTypes.RegisterDataTypeTemplate<ushort>)
					{
						retValue = BitConverter.ToUInt16(valueBytes, 0);
					}
					else if (currentDataType is DataTypes.Int16Type || currentDataType is EnumType<short> || currentDataType is MixedType<short> || currentDataType is DataTypes.RegisterDataTypeTemplate<short>)
					{
						retValue = BitConverter.ToInt16(valueBytes, 0);
					}
					else if (currentDataType is DataTypes.UInt32Type || currentDataType is EnumType<uint> || currentDataType is MixedType<uint> || currentDataType is DataTypes.RegisterDataTypeTemplate<uint>)
					{
						retValue = BitConverter.ToUInt32(valueBytes, 0);
					}
					else if (currentDataType is DataTypes.Int32Type || currentDataType is EnumType<int> || currentDataType is MixedType<int> || currentDataType is DataTypes.RegisterDataTypeTemplate<int>)
					{
						retValue = BitConverter.ToInt32(valueBytes, 0);
					}
					else if (attribute is RegisterBaseAttribute)
					{
						attribute = ((RegisterBaseAttribute)attribute).Value;
						currentDataType = attribute.DataType;
						continue;
					}
					else
					{
						// Any type that is not one of the listed integer forms, and not a register
						// wrapper, is decoded as text.
						retValue = GetStringValueFromBytes(valueBytes);
					}
					break;
					}

					UpdateAttribute(attribute, retValue, confName, currentUsecase);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The default decodes bytes as UTF-8, unlike GetString, which uses Encoding.Default.
		/// </summary>
		protected virtual string GetStringValueFromBytes(byte[] valueBytes)
		{
			return Encoding.UTF8.GetString(valueBytes);
		}

		/// <summary>
		/// Copies from sourceIndex to the end. It returns null when sourceIndex is at or past the
		/// end.
		/// </summary>
		public byte[] CopyBytesFrom(byte[] bytes, int sourceIndex)
		{
			var maxBytes = bytes.Length - sourceIndex;
			return CopyBytesFrom(bytes, sourceIndex, maxBytes);
		}

		/// <summary>
		/// Returns null when maxBytes is not positive. With 5 source bytes, sourceIndex 3 and
		/// maxBytes 4, the result is b3 b4 00 00.
		/// </summary>
		public byte[] CopyBytesFrom(byte[] bytes, int sourceIndex, int maxBytes)
		{
			byte[] outBytes = null;
			if (maxBytes > 0)
			{
				outBytes = new byte[maxBytes];
				for (int i = 0, j = sourceIndex; i < maxBytes && j < bytes.Length; i++, j++)
				{
					outBytes[i] = bytes[j];
				}
			}

			return outBytes;
		}

		/// <summary>
		/// Gives the same starting image that GetEncodedData builds, checked against FileSize. The
		/// content must have an element at index 2.
		/// </summary>
		public byte[] GetByteArray(IFileContent fileToEncode)
		{
			var byteArray = GetBytes(fileToEncode.GetContent()[2].GetAttribute().AsString());

			if (_fileSize != byteArray.Length)
			{
				byteArray = new byte[_fileSize];
			}
			return byteArray;
		}

		/// <summary>
		/// Encoding.Default is used both here and in GetBytes, so an image saved as a string can be
		/// read back byte for byte.
		/// </summary>
		public string GetString(byte[] byteArray)
		{
			return Encoding.Default.GetString(byteArray);
		}

		public byte[] GetBytes(string data)
		{
			return Encoding.Default.GetBytes(data);
		}
		#endregion
		#endregion
	}
}
