/*
 * Turns a persisted value into the unsigned 32-bit word written for an attribute, picking the
 * conversion by the attribute's concrete type, and finds the parameter owning an attribute by
 * walking its parent chain. Both methods swallow exceptions, reporting failure as false or null.
 */
namespace AtsBasicProtocolServices.Write
{
    using System;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Mixed;
    using ParametersManager.Valorizations.Parameters;

    public class WriteParamHelpers
    {
        /// <summary>
        /// Returns true only when a conversion succeeds; if it throws, writeValue stays 0 and the
        /// result is false.
        /// </summary>
        public bool ValueFromAttribute(object persistedValue, IAttribute attribute, out uint writeValue)
        {
            writeValue = 0;

            bool ret = false;

            try
            {
                if (attribute is Int16Attribute)
                {
                    // Signed 16-bit values go through Int16 and are written as their
                    // two's-complement word.
                    writeValue = unchecked((ushort)Convert.ToInt16(persistedValue));
                    ret = true;
                }
                else if (attribute is Int32Attribute)
                {
                    // Signed 32-bit values keep their bit pattern, so -1 becomes 4294967295.
                    writeValue = unchecked((uint)Convert.ToInt32(persistedValue));
                    ret = true;
                }
                else if (attribute is Int16MixedAttribute)
                {
                    writeValue = unchecked((ushort)Convert.ToInt16(persistedValue));
                    ret = true;
                }
                else if (attribute is Int32MixedAttribute)
                {
                    writeValue = unchecked((uint)Convert.ToInt32(persistedValue));
                    ret = true;
                }
                else
                {
                    // Other types accept only text parsing as an unsigned 32-bit number; "-5"
                    // gives false with writeValue 0.
                    ret = uint.TryParse(persistedValue.ToString(), out writeValue);
                }
            }
            catch
            {
            }

            return ret;
        }

        public IParameter GetParameter(IAttribute attr)
        {
            IParameter ret = null;

            try
            {
                // The attribute itself is checked first, then each ancestor; null means no element
                // in the chain is an IParameter.
                for (IElement current = attr; current != null; current = current.Parent)
                {
                    ret = current as IParameter;

                    if (ret != null)
                    {
                        break;
                    }
                }
            }
            catch
            {
            }

            return ret;
        }
    }
}
