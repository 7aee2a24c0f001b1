using System;
using System.Collections.Generic;

namespace ValriZo.Scope
{
    /// <summary>
    /// This class is used to interprete the binary scope data (*.fdr or *.raw)
    /// </summary>
    public class ScopeDataInterpreter
    {        
        #region member variables
        /// <summary>
        /// Every multi-byte value in this buffer is read big-endian.
        /// </summary>
        private byte[] _scopeData;                                  //contains the raw bytes of the *.raw or *.fdr file
        private int _index;                                         //pointer to the next byte which will be interpreted	
        /// <summary>
        /// Set false at the start of each pass and true only once every field and point has been
        /// read without error.
        /// </summary>
        private bool _dataValid;                                    //set to false if _scopeFile is not set, file is corrupt or number of points is zero
        private byte _versionOfFastScopeTraceFile;
        private byte _numberOfChannels;                         //number of channels(1-4)
        private UInt16 _numberOfPointsPerChannel;                    //X-Axis			
        private List<Channel> _channels;                    //contains all channel infos
        private Trigger _trigger;                           //contains all trigger infos
        private byte _numberOfUserData;                         //contains number of predefined parameters
        private List<ScopeDataInterpreter.UserData> _userDatas;                               //contains all predefined parameters
        private List<UInt16> _DFx;
        /// <summary>
        /// The file always holds exactly this many 16-bit words after the user data, whatever its
        /// header says.
        /// </summary>
        private const UInt32 NUMBER_OF_PREDEFINED_DATA = 4;      //number of predefined parameters (=4)
        private UInt16 _powerElapsedTime;
        /// <summary>
        /// Used only for the diagnostic listing.
        /// </summary>
        private int _startIndexForChannelPoints;                    //points the first byte which represents all channel points
        #endregion
     
        /// <summary>
        /// This class is used to intialize all channel, trigger, ... structs (1-4 channels)
        /// </summary>
        public ScopeDataInterpreter()
        {
            _index = 0;
            _dataValid = false;
            _numberOfChannels = 0;
            _numberOfPointsPerChannel = 0;
            _numberOfUserData = 0;
            _channels = new List<Channel>();
            _trigger = new Trigger();
            _userDatas = new List<ScopeDataInterpreter.UserData>();      //maximum = 4
            _DFx = new List<UInt16>();                       //expected number = 4
        }
        #region public properties

        /// <summary>
        /// Property to set or get the raw scope data coming from Lanratra
        /// </summary>
        public byte[] ScopeFile
        {
            get { return _scopeData; }
            set { _scopeData = value; }
        }

        /// <summary>
        /// Property which returns if the data has already been interpreted. Return true when the interpretion is finished, otherwise false.
        /// </summary>
        public bool DataValid
        {
            get { return _dataValid; }
        }

        /// <summary>
        /// Property which returns the version of the scope file.
        /// </summary>
        public byte VersionOfFastScopeTraceFile
        {
            get { return _versionOfFastScopeTraceFile; }
        }

        /// <summary>
        /// Property which returns the number of scope channels.
        /// </summary>
        public byte NumberOfChannels
        {
            get { return _numberOfChannels; }
        }

        /// <summary>
        /// Property which returns the number of measured points per scope channel.
        /// </summary>
        public UInt16 NumberOfPointsPerChannel
        {
            get { return _numberOfPointsPerChannel; }
        }

        /// <summary>
        /// Property to get a list of scope channels with all configuration data and measured points(value).
        /// Maximum is four channels.
        /// </summary>
        public List<Channel> Channels
        {
            get { return _channels; }
        }

        /// <summary>
        /// Property to get the trigger configuration.
        /// </summary>
        public Trigger TriggerConfiguration
        {
            get { return _trigger; }
        }

        /// <summary>
        /// Property which returns the number of predefined parameters. The maximum is four.
        /// </summary>
        public byte NumberOfUserData    //maximum is 4
        {
            get { return _numberOfUserData; }
        }

        /// <summary>
        /// Property to get a list of predefined parameters with configuration data and parameter value. Maximum is four parameters.
        /// </summary>
        public List<UserData> UserDatas
        {
            get { return _userDatas; }
        }

        public List<UInt16> PredefinedWhenTriggerOccurs
        {
            get { return _DFx; }
        }

        public UInt16 PowerElapsedTime
        {
            get { return _powerElapsedTime; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Interprete the raw data.
        /// </summary>
        /// <param name="bytearray">The raw bytes you want to intrpret.</param>
        /// <returns>
        /// 	<c>true</c> if the interpretion has succeeded; otherwise <c>false</c>.
        /// </returns>
        public bool Interprete(byte[] bytearray)
        {
            ScopeFile = bytearray;
            return Interprete();
        }

        /// <summary>
        /// Interprete the raw data.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the interpretion has succeeded; otherwise <c>false</c>.
        /// </returns>
        public bool Interprete()
        {
            // All state is reset first, so a failed pass never leaves the results of an earlier
            // pass behind.
            _index = 0;
            _dataValid = false;
            _numberOfChannels = 0;
            _numberOfPointsPerChannel = 0;
            _numberOfUserData = 0;
            _channels = new List<Channel>();
            _trigger = new Trigger();
            _userDatas = new List<ScopeDataInterpreter.UserData>();      //maximum = 4
            _DFx = new List<UInt16>();                       //expected number = 4	
            if (_scopeData == null)
            {
                _dataValid = false;
                return _dataValid;
            }
            try
            {
                _versionOfFastScopeTraceFile = ReadUInt8();
                //if version is not supported
                if (_versionOfFastScopeTraceFile < 10)
                {
                    _dataValid = false;
                    return _dataValid;
                }
                //number of channels to interpret
                _numberOfChannels = ReadUInt8();
                // Points per channel is a 16-bit value, so each channel holds at most 65535
                // points. A count of zero still passes and gives empty point arrays.
                _numberOfPointsPerChannel = ReadUInt16();
                //get the config bytes for each channel and write into channel struct
                for (int i = 0; i < _numberOfChannels; i++)
                {
                    Channel channel = new Channel();
                    // Point arrays are sized from the header before any point is read; a short
                    // file then fails through the catch.
                    channel.Points = new UInt32[_numberOfPointsPerChannel];
                    // Each configuration block takes 6 bytes: an identifier byte, a flag byte and
                    // a 4-byte address field.
                    channel.Config = ReadParameterAdressConfiguration();
                    _channels.Insert(i, channel);
                }
                //interprete all trigger infos
                _trigger.Config = ReadParameterAdressConfiguration();
                _trigger.SamplingTime = ReadUInt32();
                _trigger.TriggerMask1 = ReadUInt32();
                _trigger.TriggerMask2 = ReadUInt32();
                _trigger.TriggerValue1 = ReadUInt32();
                _trigger.TriggerValue2 = ReadUInt32();
                _trigger.TriggerOperation = ReadUInt8();
                // Padding; skipping it keeps the 16-bit fields that follow at the offsets the file
                // uses.
                _index += 1;//1 byte unused
                _trigger.TriggerDelay = ReadInt16();
                _trigger.TriggerPositionInTable = ReadUInt16();
                //read number of predefined parameters and do the inter. of all parameters
                _numberOfUserData = ReadUInt8();
                // Skipped for the same reason as the trigger padding.
                _index += 1;    //1 byte unused				
                for (int i = 0; i < _numberOfUserData; i++)
                {
                    UserData userData = new UserData();
                    userData.Config = ReadParameterAdressConfiguration();

                    //convert bytes depending on the bit case (16/32)
                    if (userData.Config.BitConfig == BitConfiguration._16Bit)
                    {
                        userData.ParameterValue = ReadUInt16();
                    }
                    else if (userData.Config.BitConfig == BitConfiguration._32Bit)
                    {
                        userData.ParameterValue = ReadUInt32();
                    }
                    _userDatas.Add(userData);
                }
                //read remaining infos
                for (int i = 0; i < NUMBER_OF_PREDEFINED_DATA; i++)
                {
                    _DFx.Insert(i, ReadUInt16());
                }
                _powerElapsedTime = ReadUInt16();
                // Example with two channels, each block 6 bytes: 4 header + 12 channel config + 6
                // trigger config + 20 trigger words + 1 + 1 + 2 + 2 + 1 + 1 = 50, plus 8 for the
                // DFx words and 2 for elapsed time gives 60 when there is no user data.
                _startIndexForChannelPoints = _index;                   //now _index has its final value (marks first byte of all channel point bytes)
                //interprete all channel point bytes
                for (int j = 0; j < _numberOfPointsPerChannel; j++)
                {
                    foreach (Channel channel in _channels)
                    {
                        if (channel.Config.BitConfig == BitConfiguration._16Bit)    //if 16 bit for every point
                        {
                            // Channel is a struct, but Points is an array reference, so writing
                            // through the loop copy changes the stored channel.
                            channel.Points[j] = ReadUInt16();
                        }
                        else if (channel.Config.BitConfig == BitConfiguration._32Bit)    //if 32 bit for every point
                        {
                            channel.Points[j] = ReadUInt32();
                        }
                    }
                }
                _dataValid = true;
            }
            catch (Exception)
            {
                _dataValid = false;
            }
            return _dataValid;
        }

        /// <summary>
        /// Returns the interpreter diagnostic as a list of strings.
        /// </summary>
        public List<String> GetInterpreterDiagnostic()
        {
            List<String> interpreterDiagnostic = new List<String>();
            Int32 index = 1;
            interpreterDiagnostic.Add("*********************************************************");
            interpreterDiagnostic.Add("***** ScopeDataInterpreter Diagnostic start *************");
            interpreterDiagnostic.Add("*********************************************************");
            interpreterDiagnostic.Add("DataValid: " + DataValid.ToString());
            //if any of the two bytearrays (global and raw/fdr specific) is null/empty, do not continue
            if (!DataValid)
            {
                interpreterDiagnostic.Add("*********************************************************");
                interpreterDiagnostic.Add("***** ScopeDataInterpreter Diagnostic end ***************");
                interpreterDiagnostic.Add("*********************************************************");
                return interpreterDiagnostic;
            }
            interpreterDiagnostic.Add("ScopeFile version: " + VersionOfFastScopeTraceFile.ToString());
            interpreterDiagnostic.Add("ScopeFile size: " + ScopeFile.Length.ToString());
            //channel
            interpreterDiagnostic.Add("***** Channels *****");
            interpreterDiagnostic.Add("Number of channels: " + NumberOfChannels.ToString());
            interpreterDiagnostic.Add("Number of points per channel: " + NumberOfPointsPerChannel.ToString());
            Int32 numberOfBytesForAllPointsPerChannel = 0;
            foreach (Channel channel in Channels)
            {
                interpreterDiagnostic.Add(String.Format(" Channel{0} is {1} -> [{2}]", index, Enum.GetName(typeof(BitConfiguration), channel.Config.BitConfig), channel.Config.BitConfig));
                interpreterDiagnostic.Add(String.Format(" Channel{0} is {1} -> [{2}]", index, Enum.GetName(typeof(SignedConfiguration), channel.Config.SignedConfig), channel.Config.SignedConfig));
                interpreterDiagnostic.Add(String.Format(" Channel{0} is {1} -> [{2}]", index, Enum.GetName(typeof(AdressConfiguration), channel.Config.AdressConfig), channel.Config.AdressConfig));
                if (channel.Config.AdressConfig == AdressConfiguration.logical)
                {
                    interpreterDiagnostic.Add(String.Format(" Channel{0} logical adress is [{1}]", index, channel.Config.LogicalAdress));
                }
                else
                {
                    interpreterDiagnostic.Add(String.Format(" Channel{0} physical adress is [{1}]", index, channel.Config.PhysicalAdress));
                    interpreterDiagnostic.Add(String.Format(" Channel{0} is on CPU: {1} -> [{2}]", index, Enum.GetName(typeof(CpuConfiguration), channel.Config.CpuConfig), channel.Config.CpuConfig));
                }
                //calcutae length for point bytes
                if (channel.Config.BitConfig == BitConfiguration._32Bit)
                {
                    // This adds the bytes one sample index needs across all channels. Example: one
                    // 32-bit and one 16-bit channel give 6, so 100 points give 600 bytes.
                    numberOfBytesForAllPointsPerChannel += 4;
                }
                else
                {
                    numberOfBytesForAllPointsPerChannel += 2;
                }
                index++;
            }
            interpreterDiagnostic.Add("StartIndexForChannelpoints: " + this._startIndexForChannelPoints.ToString());
            interpreterDiagnostic.Add("Number of bytes for all channel points: " + (numberOfBytesForAllPointsPerChannel * NumberOfPointsPerChannel).ToString());
            //userdata
            interpreterDiagnostic.Add("***** Parameter Values associated to the Trigger event *****");
            interpreterDiagnostic.Add(String.Format("predefined Power Elapsed Time value [{0}] ", PowerElapsedTime));
            // The counter is reused, so it is reset for each list.
            index = 1;
            foreach (UInt16 data in PredefinedWhenTriggerOccurs)
            {
                interpreterDiagnostic.Add(String.Format("predefined Dfx{0} value [{1}] (PredefinedWhenTriggerOccurs)", index, data));
                index++;
            }
            interpreterDiagnostic.Add("Number of UserData : " + NumberOfUserData.ToString());
            index = 1;
            foreach (UserData userdata in UserDatas)
            {
                interpreterDiagnostic.Add(String.Format(" UserData{0} is {1} -> [{2}]", index, Enum.GetName(typeof(BitConfiguration), userdata.Config.BitConfig), userdata.Config.BitConfig));
                interpreterDiagnostic.Add(String.Format(" UserData{0} is {1} -> [{2}]", index, Enum.GetName(typeof(SignedConfiguration), userdata.Config.SignedConfig), userdata.Config.SignedConfig));
                interpreterDiagnostic.Add(String.Format(" UserData{0} is {1} -> [{2}]", index, Enum.GetName(typeof(AdressConfiguration), userdata.Config.AdressConfig), userdata.Config.AdressConfig));
                if (userdata.Config.AdressConfig == AdressConfiguration.logical)
                {
                    interpreterDiagnostic.Add(String.Format(" UserData{0} logical adress is [{1}]", index, userdata.Config.LogicalAdress));
                }
                else
                {
                    interpreterDiagnostic.Add(String.Format(" UserData{0} physical adress is [{1}]", index, userdata.Config.PhysicalAdress));
                    interpreterDiagnostic.Add(String.Format(" UserData{0} is on CPU: {1} -> [{2}]", index, Enum.GetName(typeof(CpuConfiguration), userdata.Config.CpuConfig), userdata.Config.CpuConfig));
                }
                interpreterDiagnostic.Add(String.Format(" UserData{0} value is [{1}]", index, userdata.ParameterValue));
                index++;
            }
            //trigger
            interpreterDiagnostic.Add("***** Trigger *****");
            // The index argument is passed but not used by these format strings, so placeholders
            // start at {1}.
            interpreterDiagnostic.Add(String.Format("Trigger is {1} -> [{2}]", index, Enum.GetName(typeof(BitConfiguration), TriggerConfiguration.Config.BitConfig), TriggerConfiguration.Config.BitConfig));
            interpreterDiagnostic.Add(String.Format("Trigger is {1} -> [{2}]", index, Enum.GetName(typeof(SignedConfiguration), TriggerConfiguration.Config.SignedConfig), TriggerConfiguration.Config.SignedConfig));
            interpreterDiagnostic.Add(String.Format("Trigger is {1} -> [{2}]", index, Enum.GetName(typeof(AdressConfiguration), TriggerConfiguration.Config.AdressConfig), TriggerConfiguration.Config.AdressConfig));
            if (TriggerConfiguration.Config.AdressConfig == AdressConfiguration.logical)
            {
                interpreterDiagnostic.Add(String.Format("Trigger logical adress is [{1}]", index, TriggerConfiguration.Config.LogicalAdress));
            }
            else
            {
                interpreterDiagnostic.Add(String.Format("Trigger physical adress is [{1}]", index, TriggerConfiguration.Config.PhysicalAdress));
                interpreterDiagnostic.Add(String.Format("Trigger is on CPU: {1} -> [{2}]", index, Enum.GetName(typeof(CpuConfiguration), TriggerConfiguration.Config.CpuConfig), TriggerConfiguration.Config.CpuConfig));
            }
            interpreterDiagnostic.Add(" Trigger operation: " + TriggerConfiguration.TriggerOperation.ToString());
            interpreterDiagnostic.Add(" Trigger mask 1: " + TriggerConfiguration.TriggerMask1.ToString());
            interpreterDiagnostic.Add(" Trigger mask 2: " + TriggerConfiguration.TriggerMask2.ToString());
            interpreterDiagnostic.Add(" Trigger value1: " + TriggerConfiguration.TriggerValue1.ToString());
            interpreterDiagnostic.Add(" Trigger value2: " + TriggerConfiguration.TriggerValue2.ToString());
            interpreterDiagnostic.Add("***** Sampling *****");
            interpreterDiagnostic.Add("Sampling Time: " + TriggerConfiguration.SamplingTime.ToString());
            interpreterDiagnostic.Add("Trigger delay: " + TriggerConfiguration.TriggerDelay.ToString());
            interpreterDiagnostic.Add("Trigger position in table: " + TriggerConfiguration.TriggerPositionInTable.ToString());
            interpreterDiagnostic.Add("*********************************************************");
            interpreterDiagnostic.Add("***** ScopeDataInterpreter Diagnostic end ***************");
            interpreterDiagnostic.Add("*********************************************************");
            return interpreterDiagnostic;
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Read the 32 bit at the current index position
        /// </summary>
        /// <returns>the unsigned integer</returns>
        private uint ReadUInt32()
        {
            byte[] tempBuffer = new byte[4];
            Array.Copy(ScopeFile, _index, tempBuffer, 0, 4);
            _index += 4;
            // The file is big-endian, so the bytes are reversed only on a little-endian host.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(tempBuffer, 0, 4);
            }
            return BitConverter.ToUInt32(tempBuffer, 0);
        }
        /// <summary>
        /// Read the 16 bit at the current index position
        /// </summary>
        /// <returns>the unsigned short</returns>
        private UInt16 ReadUInt16()
        {
            byte[] tempBuffer = new byte[2];
            Array.Copy(ScopeFile, _index, tempBuffer, 0, 2);
            _index += 2;
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(tempBuffer, 0, 2);
            }
            return BitConverter.ToUInt16(tempBuffer, 0);
        }
        /// <summary>
        /// Read the 16 bit at the current index position
        /// </summary>
        /// <returns>the signed short</returns>
        private Int16 ReadInt16()
        {
            byte[] tempBuffer = new byte[2];
            Array.Copy(ScopeFile, _index, tempBuffer, 0, 2);
            _index += 2;
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(tempBuffer, 0, 2);
            }
            return BitConverter.ToInt16(tempBuffer, 0);
        }
        /// <summary>
        /// Read the 8 bit at the current index position
        /// </summary>
        /// <returns>the byte</returns>
        private byte ReadUInt8()
        {
            // Like the other readers, this throws past the end of the buffer. Interprete relies on
            // that to detect truncated files.
            byte one = ScopeFile[_index];
            _index++;
            return one;
        }

        /// <summary>
        /// Reads the parameter adress configuration.
        /// </summary>
        private ParameterAdressConfiguration ReadParameterAdressConfiguration()
        {
            ParameterAdressConfiguration parameterAdressConfiguration = new ParameterAdressConfiguration();
            byte identifier = ReadUInt8();
            byte configBytes = ReadUInt8();

            // Flag byte: bit 0 sets 32 bit, bit 1 sets signed and bit 4 sets a physical address.
            // Other bits are ignored.
            if ((configBytes&0x01) == 0) //16-bit configuration
            {
                parameterAdressConfiguration.BitConfig = BitConfiguration._16Bit;
            }
            else
            {
                parameterAdressConfiguration.BitConfig = BitConfiguration._32Bit;
            }
            if ((configBytes&0x02) == 0) //unsigned config
            {
                parameterAdressConfiguration.SignedConfig = SignedConfiguration.unsigned;
            }
            else
            {
                parameterAdressConfiguration.SignedConfig = SignedConfiguration.signed;
            }
            if ((configBytes&0x10) == 0) //logical config
            {
                parameterAdressConfiguration.AdressConfig = AdressConfiguration.logical;
            }
            else
            {
                parameterAdressConfiguration.AdressConfig = AdressConfiguration.physical;
            }
            //is used as default if undefined enum value is found..
            parameterAdressConfiguration.CpuConfig = CpuConfiguration.ARM;

            if (Enum.IsDefined(typeof(CpuConfiguration),((int)identifier)))
            {
                parameterAdressConfiguration.CpuConfig = (CpuConfiguration) identifier;
            }
            parameterAdressConfiguration.LogicalAdress = 0;
            parameterAdressConfiguration.PhysicalAdress = 0;

            //Get the adress for logical or physical adressation
            switch (parameterAdressConfiguration.AdressConfig)
            {
                case AdressConfiguration.logical:
                    parameterAdressConfiguration.LogicalAdress = ReadUInt16();
                    // A logical address uses only the first word of the 4-byte field, so both
                    // kinds of address consume the same 4 bytes and keep later offsets aligned.
                    _index += 2; //skip upper word
                    break;
                case AdressConfiguration.physical:
                    parameterAdressConfiguration.PhysicalAdress = ReadUInt32();
                    break;
             
                default:
                    break;
            }            
            return parameterAdressConfiguration;
        }
       
        #endregion private methods

        #region enum, delegate, struct
        /// <summary>
        /// This enum defines if parameterconfiguration uses logical or physical adress
        /// </summary>
        public enum AdressConfiguration
        {
            logical,
            physical
        }
        /// <summary>
        /// This enum defines if parameterconfiguration uses 16 or 32 Bit
        /// </summary>
        public enum BitConfiguration
        {
            _16Bit,
            _32Bit
        }
        /// <summary>
        /// This enum defines if parameterconfiguration uses signed or unsigned values
        /// </summary>
        public enum SignedConfiguration
        {
            unsigned,
            signed
        }
        /// <summary>
        /// This enum defines if parameterconfiguration uses the cpu arm or DSP
        /// </summary>
        public enum CpuConfiguration
        {
            ARM,
            DSP
        }
        /// <summary>
        /// This type defines the logical or physical parameter configuration
        /// </summary>
        public struct ParameterAdressConfiguration
        {
            public BitConfiguration BitConfig;
            public SignedConfiguration SignedConfig;
            public AdressConfiguration AdressConfig;
            public CpuConfiguration CpuConfig;
            public UInt32 LogicalAdress;
            public UInt32 PhysicalAdress;
        }
        /// <summary>
        /// This type defines the trigger struct
        /// </summary>
        public struct Trigger
        {            
            public ParameterAdressConfiguration Config;                 //contains information about parameter selected for trigger
            /// <summary>
            /// Stored exactly as read, with no scaling applied.
            /// </summary>
            public UInt32 SamplingTime;                 // frequence of measurement
            public UInt32 TriggerMask1;
            public UInt32 TriggerMask2;
            public UInt32 TriggerValue1;
            public UInt32 TriggerValue2;
            public byte TriggerOperation;
            public Int16 TriggerDelay;
            public UInt16 TriggerPositionInTable;
        }
        /// <summary>
        /// This type defines a channel containing all configuration data and measured points
        /// </summary>
        public struct Channel
        {                        
            public ParameterAdressConfiguration Config; //infos of channel parameter
            /// <summary>
            /// Raw values widened to 32 bit, with no sign extension; SignedConfig must be used to
            /// read signed channels.
            /// </summary>
            public UInt32[] Points;                     //measured points
        }	
        /// <summary>
        /// This type defines the predefined user data containing all data info and its value
        /// </summary>
        public struct UserData
        {            
            public ParameterAdressConfiguration Config; //infos of channel parameter
            /// <summary>
            /// Raw value as stored in the file, unsigned and without sign extension.
            /// </summary>
            public UInt32 ParameterValue; //value of user data parameter
        }
        #endregion enum, delegate, struct		
    }
}
