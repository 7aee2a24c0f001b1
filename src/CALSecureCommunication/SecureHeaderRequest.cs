/*
 * Adds and removes a one-byte header that carries a function code chosen when the object is built.
 * EncapsulateInParentHeaderFrame puts that byte in front of a frame.
 * DecapsulateInParentHeaderFrame drops the first byte and returns the rest without comparing it to
 * the stored code.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using RENLAVO.ProtMgr.CommunicationData;

namespace CALSecureCommunication
{
    public class SecureHeaderRequest : Request, ISpecialHeaderManagement
    {
        /// This is fixed, and can not be modified. This is a private functional code
        private readonly byte modbusRequestSecureFunctionCode;
        /// <summary>
        /// The header sits at index 0, so the payload always starts at offset
        /// MODBUS_REQUEST_FUNCTION_HEADER_SIZE in both directions.
        /// </summary>
        private const short MODBUS_REQUEST_FUNCTION_CODE_INDEX = 0;
        private const int MODBUS_REQUEST_FUNCTION_HEADER_SIZE = 1;

        /// <summary>
        /// The default code is used when the caller passes none. It is stored once and read-only
        /// afterwards.
        /// </summary>
        public SecureHeaderRequest(string requestId, Protocol owner, IKernel kernel, byte modbusFunctionCode = 0x53):base(requestId, owner, kernel)
        {
            modbusRequestSecureFunctionCode = modbusFunctionCode;
        }

        #region ISpecialHeaderManagement
        /// <summary>
        /// SHOULD NOT BE USED ANYMORE
        /// </summary>
        public byte[] EncapsulateInParentHeaderFrame(byte[] frameToEncapsulate)
        {
            // Convert.ToByte throws OverflowException for a frame longer than 255 bytes, so this
            // method accepts at most 255 payload bytes. A null frame throws when Length is read.
            var lengthByte = Convert.ToByte(frameToEncapsulate.Length);
            // Example: a 3-byte frame gives a 4-byte result laid out as code, b0, b1, b2.
            var encapsulatedFrame = new byte[MODBUS_REQUEST_FUNCTION_HEADER_SIZE + lengthByte];

            encapsulatedFrame[MODBUS_REQUEST_FUNCTION_CODE_INDEX] = modbusRequestSecureFunctionCode;
            frameToEncapsulate.CopyTo(encapsulatedFrame, MODBUS_REQUEST_FUNCTION_HEADER_SIZE);

            return encapsulatedFrame;
        }

        /// <summary>
        /// Removes the secure modbus frame overhead.(Modbus function code)
        /// </summary>
        /// <param name="frameToDecapsulate">The frame that contains the secure modbus frame</param>
        /// <returns>The secure modbus frame without the secure modbus header</returns>
        public byte[] DecapsulateInParentHeaderFrame(byte[] frameToDecapsulate)
        {
            byte[] returnFrame = null;
            
            // Null or empty input returns null, not an empty array.
            if (frameToDecapsulate == null || frameToDecapsulate.Length == 0)
            {
                return null;
            }

            if (frameToDecapsulate.Length < MODBUS_REQUEST_FUNCTION_HEADER_SIZE)
            {
                return null;
            }
            
            // Example: a 4-byte frame gives secureDataLength 3, and bytes 1 to 3 are copied. A
            // 1-byte frame holding only the header gives 0 and returns an empty array, not null.
            var secureDataLength = frameToDecapsulate.Length - MODBUS_REQUEST_FUNCTION_HEADER_SIZE;
            if (secureDataLength > 0)
            {
                returnFrame = new byte[secureDataLength];
                int returnFrameByteIndex = 0;
                int incomingFrameByteIndex = MODBUS_REQUEST_FUNCTION_HEADER_SIZE;

                while (returnFrameByteIndex < secureDataLength)
                {
                    returnFrame[returnFrameByteIndex] = frameToDecapsulate[incomingFrameByteIndex];
                    returnFrameByteIndex++;
                    incomingFrameByteIndex++;
                }
            }
            else
            {
                returnFrame = new byte[0];
            }

            return returnFrame;
        }

        #endregion
    }
}
