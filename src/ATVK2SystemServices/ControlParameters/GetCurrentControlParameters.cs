/*
 * Registers the input service "GetCurrentControlParameters". Decoding and encoding hand back the
 * same array unchanged, and execution ignores its input.
 */
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;

namespace ATVK2SystemServices.ControlParameters
{
    [DefaultService(true)]
    internal class GetCurrentControlParameters : InputService
    {
        #region Fields

        private const string ServiceId = "GetCurrentControlParameters";

        #endregion

        #region Constructor

        public GetCurrentControlParameters(DeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the same array reference, so no copy or conversion is made.
        /// </summary>
        protected override object[] DecodeParameters(object[] parameters)
        {
            return parameters;
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return parameters;
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            // The result always has exactly one element, an empty string, whatever parameters were
            // passed.
            return new object[] { string.Empty };
        }

        #endregion
    }
}
