/*
 * Both helpers classify a parameter attribute by the id string of its underlying data type: one
 * reports whether it is signed, the other its bit width. They find that type the same way: an enum
 * or mixed data type gives its internal type, a register attribute gives its value's data type,
 * and any other attribute gives its own data type.
 */
using System;

using RENLAVO.SysDev.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Descriptors.DataTypes.Mixed;

namespace ValriZo.Scope
{
    public class LanratraScopeUtils
    {
        /// <summary>
        /// This method will check if the the attribute can have a negative value or only zero/positive values
        /// </summary>
        /// <returns>false if the underlying data type id starts with "U", otherwise true</returns>
        public bool IsAttributeSigned(IAttribute attribute)
        {
            IDataType iDataTypeAttribute = null;
            var enumAttribute = attribute.DataType as AbstractEnumType;
            // The checks run in a fixed order, enum before mixed before register, so an enum-typed
            // register attribute uses the enum's internal type.
            if (enumAttribute != null)
            {
                iDataTypeAttribute = enumAttribute.GetInternalType();
            }
            else
            {
                var mixedAttribute = attribute.DataType as AbstractMixedType;
                if (mixedAttribute != null)
                {
                    iDataTypeAttribute = mixedAttribute.GetInternalType();
                }
                else
                {
                    // This casts the attribute itself, not its data type, and is reached only when
                    // the data type is neither enum nor mixed.
                    var registerAttribute = attribute as RegisterBaseAttribute;
                    if (registerAttribute != null)
                    {
                        iDataTypeAttribute = registerAttribute.Value.DataType;
                    }
                    else
                    {
                        iDataTypeAttribute = attribute.DataType;
                    }
                }
            }
            // Only a leading capital "U" counts as unsigned, since the match is case-sensitive, so
            // "UInt16" gives false and "Int16" gives true. The resolved type and its id must be
            // non-null, or this line throws.
            return !iDataTypeAttribute.Id.StartsWith("U");
        }


        /// <summary>
        /// This method gets the actual bit configuration (16/32 bit) of an attribute
        /// </summary>
        /// <returns>64, 32, 16 or 8 depending on the underlying data type id, otherwise 0</returns>
        public UInt16 GetBitnessOfAttribute(IAttribute Attribute)
        {
            // Stays 0 when the id contains none of the tested digit strings.
            UInt16 bitness = 0;
            IDataType iDataTypeAttribute = null;
            var enumAttribute = Attribute.DataType as AbstractEnumType;
            if (enumAttribute != null)
            {
                iDataTypeAttribute = enumAttribute.GetInternalType();
            }
            else
            {
                var mixedAttribute = Attribute.DataType as AbstractMixedType;
                if (mixedAttribute != null)
                {
                    iDataTypeAttribute = mixedAttribute.GetInternalType();
                }
                else
                {
                    var registerAttribute = Attribute as RegisterBaseAttribute;
                    if (registerAttribute != null)
                    {
                        iDataTypeAttribute = registerAttribute.Value.DataType;
                    }
                    else
                    {
                        iDataTypeAttribute = Attribute.DataType;
                    }
                }
            }

            // This is a plain substring test and the first hit wins, so "UInt32" gives 32 and
            // "Int8" gives 8.
            if (iDataTypeAttribute.Id.Contains("64"))
            {
                bitness = 64;
            }
            else if (iDataTypeAttribute.Id.Contains("32"))
            {
                bitness = 32;
            }
            else if (iDataTypeAttribute.Id.Contains("16"))
            {
                bitness = 16;
            }
            else if (iDataTypeAttribute.Id.Contains("8"))
            {
                bitness = 8;
            }
            return bitness;
        }
    }
}
