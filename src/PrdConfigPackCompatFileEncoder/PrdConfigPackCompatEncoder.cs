using LanratraFilesEncoders;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using System;
using System.Collections.Generic;
using System.Text;


namespace PrdConfigPackCompatFileEncoder {
    public class PrdConfigPackCompatEncoder : LanratraFileEncoder {
        /// <summary>
        /// Returns 0 for a null or empty list, otherwise the element count cast to ushort.
        /// </summary>
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements) {
            ushort numItem = 0;
            if(fileContentElements != null && fileContentElements.Count > 0) {
                numItem = (ushort)fileContentElements.Count;
            }
            return numItem;
        }

        
        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int startingIndex, string confName) {
            byte[] data = new byte[fileSize];
            try {
                if(fileContentElements != null && fileContentElements.Count >= 2) {
                    data = GetBytes(fileContentElements[2].GetAttribute().AsString());
                    // If the template text encodes to a length other than fileSize, a blank zeroed
                    // image of fileSize bytes is used instead.
                    if(fileSize != data.Length) {
                        data = new byte[fileSize];
                    }
                    if(fileContentElements.Count >= 2) {
                        for(int i = startingIndex; i < fileContentElements.Count; i++) {
                            IAttribute attribute = fileContentElements[i].GetAttribute();
                            if(attribute != null && attribute.Parent != null) {
                                string attrName = attribute.Parent.Id;
                                // Parent.Id must name a member of both enums. Otherwise Enum.Parse
                                // throws, and the catch returns no image.
                                int byteStartingPosition = (int)Enum.Parse(typeof(PrdConfigPackCompatVar.CfgCommonNotFactVarBytePosition), attrName);
                                int byteSize = (int)Enum.Parse(typeof(PrdConfigPackCompatVar.CfgCommonNotFactVarByteSize), attrName);
                                byte[] attributeData = GetBytesOfAttribute(attribute, byteSize);
                                // Overwrites exactly byteSize bytes at the parameter's offset. The
                                // offset plus size must fit within fileSize, else no image is returned.
                                for(int j = byteStartingPosition, k = 0; j < (byteStartingPosition + byteSize) && k < byteSize; j++, k++) {
                                    data[j] = attributeData[k];
                                }
                            }
                        }
                    }
                }
            }catch(Exception) {
                data = null;
            }
            return data;
        }

        public byte[] GetBytesOfAttribute(IAttribute attribute, int byteSize) {
            byte[] attributeData = new byte[byteSize];
            byte[] temp = attribute.AsBytes();
            try {
                if(temp.Length == byteSize) {
                    // Converts to big-endian: the host-order bytes are reversed on little-endian
                    // machines.
                    if(BitConverter.IsLittleEndian) {
                        Array.Reverse(temp);
                    }
                    attributeData = temp;
                }else {
                    attributeData = new byte[byteSize];
                    if(BitConverter.IsLittleEndian) {
                        // Takes the low byteSize bytes, highest first. For example,
                        // {0x34,0x12,0,0} with size 2 gives {0x12,0x34}. If temp is shorter than
                        // byteSize, its bytes fill the low end and the high bytes remain zero.
                        for(int i = byteSize - 1, j = 0; i >= 0 && j < temp.Length; i--, j++) {
                            attributeData[i] = temp[j];
                        }
                    } else {
                        for(int i = 0, j = 0; i < byteSize && j < temp.Length; i++, j++) {
                            attributeData[i] = temp[j];
                        }
                    }
                }                
            } catch(Exception) {
            }            
            return attributeData;
        }


        /// <summary>Each value is read where GetEncodedData writes it, at the position of its parameter.</summary>
        protected override int GetDataIndex(IAttribute attribute, int byteIndex) {
            return (int)Enum.Parse(typeof(PrdConfigPackCompatVar.CfgCommonNotFactVarBytePosition), attribute.Parent.Id);
        }

        public byte[] GetBytes(string data) {
            // On .NET Framework Encoding.Default is the system ANSI code page, so the resulting
            // bytes depend on machine settings.
            return Encoding.Default.GetBytes(data);
        }

    }
}
