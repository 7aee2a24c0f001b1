/*
 * Base for converters between lists of strings and service buffers, keyed by a format enum.
 * Subclasses register one Convertor delegate per format in each of two dictionaries, one per
 * direction, and the public methods look up the delegate and run it on the list. A lookup miss or
 * a delegate exception is reported through CoreManager._ThrowError, and the method returns null
 * instead of throwing. The attribute-copy helpers let subclasses move attributes from an XmlReader
 * to an XmlWriter under new names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CommonTools.IO;
using TechnologicalKernel.Shared;
using Tools.Xml;
using KernelInterfaces.Techno;

namespace TechnologicalKernel
{
    /// <summary>
    /// Converts PS3 service buffers to FD/DTM data.
    /// </summary>
    internal abstract class FdtDtmDataConvertor
    {
        #region Attributes

        /// <summary>
        /// Namespace constants offered to subclasses; nothing in this class reads them.
        /// </summary>
        public const string _NS_FDT_PREFIX = "fdt";
        public const string _NS_FDT_DATATYPES_SCHEMA = "x-schema:FDTDataTypesSchema.xml";

        /// <summary>
        /// Both maps start empty and must be filled by a subclass, or every conversion returns
        /// null. Keys use Enum equality, so values of different enum types that share a number are
        /// different keys.
        /// </summary>
        protected Dictionary<Enum,Convertor> ps3FormatsToDelegates;
        protected Dictionary<Enum,Convertor> fdtFormatsToDelegates;

        /// <summary>
        /// Each delegate receives the whole list, so what each position means is decided by that
        /// delegate.
        /// </summary>
        protected delegate string Convertor(IList<String> inputData);

        protected FilesManager filesManager;
        protected string systemTag;
        #endregion
        
        #region Constructor

        public FdtDtmDataConvertor(FilesManager filesManager, string systemTag)
        {
            this.systemTag = systemTag;
            this.filesManager = filesManager;

            this.ps3FormatsToDelegates = new Dictionary<Enum,Convertor>();
            this.fdtFormatsToDelegates = new Dictionary<Enum,Convertor>();
        }
        #endregion

        #region XmlWriter Manipulation

        /// <summary>
        /// Returns true whatever the helper did.
        /// </summary>
        protected static bool _CopyAnAttribute(XmlReader inputReader, XmlWriter outputWriter,
            string inputAttName, string outputAttName)
        {
            Shared.CommonTools.CopyAnAttribute(inputReader, outputWriter, inputAttName, outputAttName);
            return true;
        }

        /// <summary>
        /// The table has n rows of two names, and row i copies input attribute [i,0] as output
        /// attribute [i,1]. For example, {{"a","b"}} copies a as b.
        /// </summary>
        protected static void _CopyAttributes(XmlReader inputReader, XmlWriter outputWriter,
            string[,] inputOutputNames)
        {
            for (int i = 0; i < inputOutputNames.GetLength(0); i++)
            {
                Shared.CommonTools.CopyAnAttribute(inputReader, outputWriter, inputOutputNames[i, 0],
                    inputOutputNames[i, 1]);
            }
        }

        /// <summary>
        /// Same table shape as _CopyAttributes, but each row goes through the IfExists helper.
        /// </summary>
        protected static void _CopyAttributesIfExist(XmlReader inputReader, XmlWriter outputWriter,
            string[,] inputOutputNames)
        {
            for (int i = 0; i < inputOutputNames.GetLength(0); i++)
            {
                Shared.CommonTools.CopyAnAttributeIfExists(inputReader, outputWriter, inputOutputNames[i, 0],
                    inputOutputNames[i, 1]);
            }
        }
        #endregion

        #region Conversion methods

        #region PS3 To FDT/DTM

        /// <summary>
        /// A delegate exception is reported with level 2 and a missing delegate with level 1; both
        /// return null.
        /// </summary>
        public string FromPS3ToFdtDtm(IList<string> ps3Data, Enum formatId)
        {
            if (this.ps3FormatsToDelegates.ContainsKey(formatId))
            {
                try
                {
                    return this.ps3FormatsToDelegates[formatId](ps3Data);
                }
                catch (Exception e)
                {
                    CoreManager._ThrowError(2,"An error occured while converting the buffer. " +
                        "Format id = '" + Enum.GetName(formatId.GetType(),formatId) + "'.\r\n Exception : "+ 
                        e.ToString());
                    return null;
                }
            }
            else
            {
                CoreManager._ThrowError(1, "Unable to find a convertor to Fdt/Dtm format for the format '" +
                    Enum.GetName(formatId.GetType(),formatId) + "'");
                return null;
            }
        }

        /// <summary>
        /// The params array is copied into a list, so passing a null array makes the List
        /// constructor throw.
        /// </summary>
        public string FromPS3ToFdtDtm(Enum formatId, params string[] ps3Data)
        {
            IList<string> outputList = new List<string>(ps3Data);
            
            return FromPS3ToFdtDtm(outputList, formatId);
        }

        public string FromFdtDtmToPS3(IList<string> fdtDtmData, Enum formatId)
        {
            if (this.fdtFormatsToDelegates.ContainsKey(formatId))
            {
                try
                {
                    return this.fdtFormatsToDelegates[formatId](fdtDtmData);
                }
                catch (Exception e)
                {
                    CoreManager._ThrowError(2,"An error occured while converting the buffer. " +
                        "Format id = '" + Enum.GetName(formatId.GetType(),formatId) + "'.\r\n Exception : "+ 
                        e.ToString());
                    return null;
                }
            }
            else
            {
                CoreManager._ThrowError(2, "Unable to find a convertor to PS3 format for the format '" +
                    Enum.GetName(formatId.GetType(),formatId) + "'");
                return null;
            }
        }

        /// <summary>
        /// Unlike the PS3-to-FDT overload, a null array is passed on as a null list and reaches the
        /// delegate.
        /// </summary>
        public string FromFdtDtmToPS3(Enum formatId, params String[] fdtDtmData)
        {
            IList<string> outputList = null;
            if (fdtDtmData != null)
                outputList = new List<string>(fdtDtmData);

            return FromFdtDtmToPS3(outputList, formatId);
        }

        #endregion

        #endregion
    }
}
