/*
 * Manages a set of communication protocols: it loads protocol classes from DLLs in a configured
 * folder, groups them into chains read as XML from a database value, and routes connect,
 * disconnect, abort and service calls to the chain picked by SetWorkingPhysicalProtocol. Loading
 * creates the port and resolves the folder, then Initializing loads the protocols before adding
 * chains and applying saved data, an order needed because both are looked up in the protocol
 * table. All three tables are keyed by lower-cased protocol Id. A lock counter and a
 * release-request flag gate ExecuteCommunicationService, and connection calls are serialized on
 * one lock object.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using Tools;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Reflection;
using RENLAVO.ProtMgr.Communication;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;

namespace RENLAVO.ProtMgr.Architecture
{
    /// <summary>
    /// ProtocolsManagerBrick objects manage domain module pieces of software comunication.
    /// </summary>
    public class ProtocolsManagerBrick : Brick
    {

        #region Fields
        /// <summary>
        /// Message template for GetProtocolsFromFolder: %1 becomes the assembly name, %2 the file
        /// path and %3 the loader's message, each by plain text replacement.
        /// </summary>
        internal const string _EXCEPTION_ASSEMBLYGETTYPES = "Exception while trying to get types from assembly '%1' from file '%2' (%3)";

        #region const / readonly / static
        /// <summary>
        /// Prefix of the per-protocol element names written by Saving; ApplyLoadedData strips it (9
        /// characters) to get back the lookup key.
        /// </summary>
        private const string SAVE_PREFIX = "protocol_";
        #endregion

        #region ProvidedPort
        /// <summary>
        /// Stays null until Loading builds it, so the port is not usable before the kernel loads
        /// this brick.
        /// </summary>
        [ProvidedPort("ProtocolsManager")]
        public ProtocolsManagerPort protocolsManagerPort = null;
        #endregion

        #region Private
        /// <summary>
        /// Incremented at the start of every ExecuteCommunicationService call, including calls that
        /// run nothing because no protocol is active or the lock is refused.
        /// </summary>
        private uint executedServicesCount;
        /// <summary>
        /// Physical protocols that have a chain, keyed by lower-cased Id; filled by
        /// AddOneProtocolsChain and emptied by RemoveOneProtocolChain, not by LoadProtocols.
        /// </summary>
        private readonly Dictionary<string, PhysicalProtocol> physicalProtocols;
        /// <summary>
        /// Every loaded protocol keyed by lower-cased Id; when two loaded protocols share an Id
        /// after lower-casing, the first one found is kept.
        /// </summary>
        private readonly Dictionary<string, Protocol> protocols;
        /// <summary>
        /// Physical protocol chosen by SetWorkingPhysicalProtocol; ExecutePhysicalRequest and
        /// GetUserConnectionInfoAsObjects call it directly, so a protocol must be selected first.
        /// </summary>
        private PhysicalProtocol workingPhysicalProtocol = null;
        /// <summary>
        /// Top protocol of the working chain; Connect, Abort and the flagged Disconnect call it
        /// directly and need a selection first, while the plain Disconnect returns null when none
        /// is set.
        /// </summary>
        private Protocol activeParentProtocol = null;
        /// <summary>
        /// Absolute folder resolved in Loading; while null, Directory.Exists is false and no
        /// protocols are loaded.
        /// </summary>
        private string loadProtocolsFolder = null;
        /// <summary>
        /// Chain model for each physical protocol, under the same key as physicalProtocols so both
        /// tables are added to and removed from together.
        /// </summary>
        private readonly Dictionary<string, ProtocolsChainModel> protocolsChains;

        /// <summary>
        /// Number of LockProtocol grants not yet released; a release request is accepted only while
        /// it is zero.
        /// </summary>
        private uint protocolLockCpt = 0;
        /// <summary>
        /// Once true, LockProtocol refuses every grant; it is cleared only when
        /// SetWorkingPhysicalProtocol selects a known non-empty id.
        /// </summary>
        private bool protocolReleaseRequest = false;

        /// <summary>
        /// Serializes Connect, Disconnect and Abort against each other; kept apart from the
        /// lock-counter object so counter updates never wait on a slow connection call.
        /// </summary>
        private readonly Object _connectionAcquired = new Object();
        private readonly Object _protocolAcquired = new Object();

        private string lastErrorCode = null;
        private string lastError = null;
        private string lastErrorDescription = null;
        #endregion

        #region internes
        /// <summary>
        /// ProtocolManager element kept by LoadingData until ApplyLoadedData hands its contents to
        /// the protocols and sets it back to null.
        /// </summary>
        private XmlElement loadedData = null;
        /// <summary>
        /// Set as the last step of Initializing; LoadingData uses it to apply data at once when
        /// protocols already exist, and defers otherwise.
        /// </summary>
        private bool initialised = false;

        /// <summary>
        /// Remembered frame-size setting, re-applied on each protocol switch; it reaches the active
        /// protocol only when the physical protocol has the Id marked 3964-R, otherwise false is
        /// passed.
        /// </summary>
        private bool IsCommunicationFrameSizeReduced = false;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Default class constructor.
        /// 
        /// Creates a ProtocolsManagerBrick object and initialises its definition endpoint.
        /// </summary>
        public ProtocolsManagerBrick()
        {
            physicalProtocols = new Dictionary<string, PhysicalProtocol>();
            protocols = new Dictionary<string, Protocol>();
            protocolsChains = new Dictionary<string, ProtocolsChainModel>();
            loadProtocolsFolder = null;

            // The error code starts null while the description starts as an empty string.
            LastErrorCode = null;
            LastErrorDescription = string.Empty;
            IsInTimeout = false;
        }
        #endregion


        #region Properties

        /// <summary>
        /// While true, both Connect overloads return null without calling any protocol; Disconnect
        /// and Abort ignore it.
        /// </summary>
        public bool IsInTimeout { get; set; }

        /// <summary>
        /// Only stored here; it is set and read through the port.
        /// </summary>
        public bool IsPrepareToReleaseCommunicationInProgress { get; set; }

        /// <summary>
        /// Holds last error code.
        /// </summary>
        public string LastErrorCode
        {
            get
            {
                return this.lastErrorCode;
            }
            set
            {
                this.lastErrorCode = value;
            }
        }

        public string LastError
        {
            get
            {
                return this.lastError;
            }
            set
            {
                this.lastError = value;
            }
        }

        /// <summary>
        /// Holds last error description.
        /// </summary>
        public string LastErrorDescription
        {
            get
            {
                return this.lastErrorDescription;
            }
            set
            {
                this.lastErrorDescription = value;
            }
        }

        public string LoadProtocolsFolder { get { return this.loadProtocolsFolder; } }
        #endregion


        #region Private functions

        /// <summary>
        /// For each *.dll in the folder, reuses an already loaded assembly whose Location matches
        /// the full path, otherwise loads it and checks its signature. Every concrete type
        /// assignable to Protocol or PhysicalProtocol is created with a constructor taking the
        /// kernel and this brick and added as a Protocol.
        /// </summary>
        private IList<Protocol> GetProtocolsFromFolder()
        {
            IList<Protocol> retVal = new List<Protocol>();

            // If the specified folder exists
            if (Directory.Exists(this.loadProtocolsFolder))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(this.loadProtocolsFolder);

                // Checks all files in this directory
                foreach (FileInfo fileInfo in dirInfo.GetFiles("*.dll"))
                {
                    // Loads the file if its an assembly file
                    string fileName = fileInfo.FullName;

                    Assembly assembly = null;
                    foreach (Assembly assemblyLoaded in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        // Location throws NotSupportedException for assemblies without a file, so
                        // the empty default makes those never match.
                        string assemblyLocation = "";
                        try
                        {
                            assemblyLocation = assemblyLoaded.Location;
                        }
                        catch (NotSupportedException)
                        {
                        }

                        // string.Equals is an ordinal, case-sensitive comparison, so only the
                        // exact same path text reuses the loaded assembly.
                        if (assemblyLocation.Equals(fileName))
                        {
                            assembly = assemblyLoaded;
                            break;
                        }
                    }
                    if (assembly == null)
                    {
                        assembly = System.Reflection.Assembly.LoadFrom(fileName);

                        // Only newly loaded assemblies are checked; a failed check returns at once
                        // with the protocols gathered from earlier files and skips all remaining
                        // files.
                        if (!CsUtils.CheckAssemblySignature(assembly))
                        {
                            return retVal;
                        }
                    }

                    // Gets all the types within the assembly                
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // Any type that cannot load makes the whole scan fail with one
                        // TypeLoadException naming the assembly and file.
                        throw new TypeLoadException(_EXCEPTION_ASSEMBLYGETTYPES.Replace("%1", assembly.ToString()).Replace("%2", fileName).Replace("%3", e.Message));
                    }

                    foreach (Type type in types)
                    {
                        if ((typeof(Protocol).IsAssignableFrom(type)) || (typeof(PhysicalProtocol).IsAssignableFrom(type)))
                        {
                            // If the type is a concrete implementation
                            if (!type.IsAbstract)
                            {
                                // Creates a new instance of the protocol and register it
                                Object[] args = { kernel, this };
                                // The positional arguments require a constructor of the form
                                // (kernel, brick); a type without one makes CreateInstance throw
                                // and stops the scan.
                                object instance = assembly.CreateInstance(type.FullName, false, BindingFlags.Default, null, args, null, null);
                                retVal.Add((Protocol)instance);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Adds the scanned protocols under lower-cased Ids; for example Ids "ABC" and "abc" give
        /// one key "abc" holding the first instance found, and a key already present is left
        /// unchanged.
        /// </summary>
        private void LoadProtocols()
        {
            IList<Protocol> protocols = GetProtocolsFromFolder();
            foreach (Protocol protocol in protocols)
            {
                string key = protocol.Id.ToLower();
                if (!this.protocols.ContainsKey(key))
                {
                    this.protocols.Add(key, protocol);
                }
            }
        }

        /// <summary>
        /// Add protocols chains to communication protocols from a XML representation
        /// of it.
        /// </summary>
        /// <param name="xmlProtocolsChains">XML code representing a list of 
        /// chains to add. This XML code must be conform to the protocols chains
        /// XML schema.</param>
        public void AddProtocolChains(string xmlProtocolsChains)
        {

            //test if the input code is conform to its XML schema.
            //If so, load the chains in the ProtocolsManagerBrick internal structures
            //that streats them in order to be able to select them
            XmlReaderSettings settings = null;
            // Without a kernel the settings stay null and the XML is read with no schema
            // validation.
            if (kernel != null)
            {
                string fullPString = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\DeviceDomain\ProtocolsManager\ProtocolsChains.xsd");
                settings = kernel.FilesManager.BuildXmlReaderSettings(fullPString, null);
            }
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlProtocolsChains), settings))
            {
                if (reader != null)
                {
                    // Moves to the Chains element, then each Chain found after it becomes one
                    // chain whose Protocol id attributes are collected in document order.
                    reader.ReadToFollowing("Chains");
                    while (reader.ReadToFollowing("Chain"))
                    {
                        List<string> chain = new List<string>();

                        // The subtree reader stops at the end of the current Chain, so ids from
                        // the next Chain are not mixed into this one.
                        XmlReader chainReader = reader.ReadSubtree();

                        while (chainReader.ReadToFollowing("Protocol"))
                        {
                            string protocolId = chainReader.GetAttribute("id");
                            chain.Add(protocolId);
                        }

                        this.AddOneProtocolsChain(chain);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the chain's physical protocol in the loaded protocols, so that key must match a
        /// lower-cased loaded Id and the instance must be a PhysicalProtocol. A second chain for
        /// the same physical protocol makes Dictionary.Add throw.
        /// </summary>
        private void AddOneProtocolsChain(IEnumerable<string> chain)
        {
            //th chains is added to the list of chains
            ProtocolsChainModel protocolsChain = new ProtocolsChainModel(chain);
            Protocol tmp = this.protocols[protocolsChain.PhysicalProtocol];

            PhysicalProtocol physProt = (PhysicalProtocol)tmp;
            this.physicalProtocols.Add(physProt.Id.ToLower(), physProt);
            this.protocolsChains.Add(physProt.Id.ToLower(), protocolsChain);
        }

        /// <summary>
        /// Remove protocols chains to communication protocols from a XML representation
        /// of it.
        /// </summary>
        /// <param name="xmlProtocolsChains">XML code representing a list of 
        /// chains to remove. This XML code must be conform to the ChainsToRemove
        /// XML schema. The physicalProtocol Id must be registred with the AddProtocolChains method.</param>
        public void RemoveProtocolChains(string xmlProtocolsChains)
        {

            //test if the input code is conform to its XML schema.
            //If so, remove the chains in the ProtocolsManagerBrick internal structures.
            string fullPString = kernel.GetFullAbsoluteDataPath(null, @".\data\Schemas\DtmFmk\DeviceDomain\ProtocolsManager\ChainsToRemove.xsd");
            // Validation settings come from the ChainsToRemove schema, so the input is checked
            // against that schema rather than the one for adding.
            XmlReaderSettings settings = kernel.FilesManager.BuildXmlReaderSettings(fullPString, null);
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlProtocolsChains), settings))
            {
                if (reader != null)
                {
                    reader.ReadToFollowing("ChainsToRemove");
                    while (reader.ReadToFollowing("Chain"))
                    {
                        // Each Chain names only its physical protocol; the attribute is
                        // lower-cased without a null check, so it must be present.
                        string lastProtocol = reader.GetAttribute("physProtocolId");
                        this.RemoveOneProtocolChain(lastProtocol);
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Remove returns false for a missing key, so unknown ids are ignored without
        /// error.
        /// </summary>
        private void RemoveOneProtocolChain(string lastProtocol)
        {
            lastProtocol = lastProtocol.ToLower();
            this.physicalProtocols.Remove(lastProtocol);
            this.protocolsChains.Remove(lastProtocol);
        }

        /// <summary>
        /// Returns phycal protocol id.
        /// </summary>
        public string GetWorkingPhysicalProtocol()
        {
            // Returns the Id in its stored case, which can differ from the lower-cased key in the
            // tables.
            if (this.workingPhysicalProtocol != null)
            {
                return this.workingPhysicalProtocol.Id;
            }
            return null;
        }

        /// <summary>
        /// Get a list of available physical the specified protocol is bound to.
        /// </summary>
        /// <returns>List of available physical the specified protocol is bound to.</returns>
        public ICollection<string> GetPhysicalProtocolsList()
        {
            // Returns the dictionary's live key view, so it shows the lower-cased keys and
            // reflects later chain additions and removals.
            return this.physicalProtocols.Keys;
        }

        /// <summary>
        /// Set physical protocol to be used for the communication.
        /// </summary>
        /// <param name="physicalProtocolId">Physical protocol to use for communication</param>
        /// <returns>Physical protocol is choosen to be used for the communication.</returns>
        public bool SetWorkingPhysicalProtocol(string physicalProtocolId)
        {
            bool physicalProtocolSet = false;

            // The old default connection is closed only when the chain's top protocol is not the
            // physical protocol itself. This runs before the new id is checked, so an unknown id
            // still closes it and then returns false with the old selection kept.
            if (this.activeParentProtocol != this.workingPhysicalProtocol)
            {
                workingPhysicalProtocol.CloseDefaultConnection();
            }

            // A null or empty id clears both the active and the working protocol and counts as
            // success.
            if ((physicalProtocolId == null) || (physicalProtocolId == string.Empty))
            {
                this.activeParentProtocol = null;
                this.workingPhysicalProtocol = null;
                physicalProtocolSet = true;
            }
            else
            {
                physicalProtocolId = physicalProtocolId.ToLower();
                // An unknown id returns false before any lookup is made.
                if (this.physicalProtocols.ContainsKey(physicalProtocolId))
                {
                    physicalProtocolSet = true;
                }
                else
                {
                    return false;
                }
                // Clearing the release request lets LockProtocol grant again on the newly selected
                // chain.
                this.protocolReleaseRequest = false;
                ProtocolsChainModel protocolsChain = this.protocolsChains[physicalProtocolId];
                // Passes the full protocol table to the chain model before the top protocol is
                // looked up by its id.
                protocolsChain.LinkProtocols(this.protocols);
                this.workingPhysicalProtocol = this.physicalProtocols[physicalProtocolId];
                this.activeParentProtocol = this.protocols[protocolsChain.TopProtocol];

                if ((workingPhysicalProtocol != null) && (this.activeParentProtocol != null))
                {
                    // Compared with the Id in its stored case, so only that exact text enables the
                    // reduced frame size; any other physical protocol is reset to false.
                    if (workingPhysicalProtocol.Id == "59629a41-285f-11db-a98b-0800200c9a66")// 3964-R
                    {
                        this.activeParentProtocol.SetCommunicationFrameSizeReduced(this.IsCommunicationFrameSizeReduced);

                    }
                    else
                    {
                        this.activeParentProtocol.SetCommunicationFrameSizeReduced(false);
                    }
                }
            }

            return physicalProtocolSet;
        }

        /// <summary>
        /// Returns current protocol id.
        /// </summary>
        public string GetActiveProtocol()
        {
            if (this.activeParentProtocol != null)
            {
                return this.activeParentProtocol.Id;
            }
            else
                return null;
        }

        /// <summary>
        /// Execute a communication protocol dedicated service (generaly installed on a logicalprotocol).
        /// </summary>
        /// <param name="serviceId">Service Id to execute</param>
        /// <param name="arguments">Service arguments to use</param>
        /// <returns>Service execution result</returns>
        public object[] ExecuteCommunicationService(string serviceId, params object[] arguments)
        {
            // The count is taken before any check, so it also counts calls that return null.
            this.executedServicesCount++;
            object[] result = null;
            // Returns null when no protocol is active or when a release request makes LockProtocol
            // refuse; the finally block gives back the grant even if the service throws.
            if ((this.activeParentProtocol != null) && (this.LockProtocol()))
            {
                try
                {
                    result = this.activeParentProtocol.ExecuteCommunicationRequest(serviceId, arguments);
                }
                finally
                {
                    this.ReleaseProtocolLock();
                }
            }
            return result;
        }

        //IEnumerable<object> is equivalent to Object[]
        /// <summary>
        /// Execute a communication protocol dedicated service (generaly installed on a logicalprotocol).
        /// </summary>
        /// <param name="serviceId">Service Id to execute</param>
        /// <param name="arguments">Service arguments to use</param>
        /// <returns>Service execution result</returns>
        public object[] ExecutePhysicalRequest(string serviceId, params object[] arguments)
        {
            // Goes straight to the physical protocol, bypassing both the lock counter and the
            // release request.
            return this.workingPhysicalProtocol.ExecuteCommunicationRequest(serviceId, arguments);
        }

        /// <summary>
        /// Initialise communication between the device and the instrument.
        /// </summary>
        /// <param name="isPhysicalRequest"></param>
        /// <param name="arguments">Optional arguments</param>
        /// <returns>-</returns>
        public object[] Connect(bool isPhysicalRequest, params object[] arguments)
        {
            // With isPhysicalRequest true, the call goes to the last sub-protocol of the active
            // chain instead of its top; both paths return null while IsInTimeout is set.
            lock (this._connectionAcquired)
            {
                object[] connectResult = null;
                if (!IsInTimeout)
                {
                    if (isPhysicalRequest)
                    {
                        connectResult = this.activeParentProtocol.GetLastSubProtocol().Connect(arguments);
                    }
                    else
                    {
                        connectResult = this.activeParentProtocol.Connect(arguments);
                    }
                }
                return connectResult;
            }
        }

        /// <summary>
        /// Initialise communication between the device and the instrument.
        /// </summary>
        /// <param name="arguments">Optional arguments</param>
        /// <returns>-</returns>
        public object[] Connect(params object[] arguments)
        {
            // Same timeout rule as the flagged overload, always connecting through the top
            // protocol.
            lock (this._connectionAcquired)
            {
                object[] connectResult = null;
                if (!IsInTimeout)
                {
                    connectResult = this.activeParentProtocol.Connect(arguments);
                }
                return connectResult;
            }
        }

        /// <summary>
        /// Stores the value so a later SetWorkingPhysicalProtocol can apply it, and applies it at
        /// once only if both working and active protocols are set, with the same Id test as that
        /// method.
        /// </summary>
        public void SetCommunicationFrameSizeReduced(bool value)
        {
            this.IsCommunicationFrameSizeReduced = value;

            if ((workingPhysicalProtocol != null) && (this.activeParentProtocol != null))
            {
                if (workingPhysicalProtocol.Id == "59629a41-285f-11db-a98b-0800200c9a66")// 3964-R
                {
                    this.activeParentProtocol.SetCommunicationFrameSizeReduced(this.IsCommunicationFrameSizeReduced);
                }
                else
                {
                    this.activeParentProtocol.SetCommunicationFrameSizeReduced(false);
                }
            }
        }


        /// <summary>
        /// Stop communication between the device and the instrument.
        /// </summary>
        /// <param name="isPhysicalRequest"></param>
        /// <param name="arguments">Optional arguments</param>
        /// <returns>-</returns>
        public object[] Disconnect(bool isPhysicalRequest, params object[] arguments)
        {
            // Unlike Connect, disconnects run even while IsInTimeout is set; true targets the last
            // sub-protocol, false the top protocol.
            lock (this._connectionAcquired)
            {
                object[] disconnectResult;
                if (isPhysicalRequest)
                {
                    disconnectResult = this.activeParentProtocol.GetLastSubProtocol().Disconnect(arguments);
                }
                else
                {
                    disconnectResult = this.activeParentProtocol.Disconnect(arguments);
                }
                return disconnectResult;
            }
        }

        /// <summary>
        /// Stop communication between the device and the instrument.
        /// </summary>
        /// <param name="arguments">Optional arguments</param>
        /// <returns>-</returns>
        public object[] Disconnect(params object[] arguments)
        {
            lock (this._connectionAcquired)
            {
                // The null-conditional call returns null when no chain is selected instead of
                // throwing.
                return this.activeParentProtocol?.Disconnect(arguments);
            }
        }

        public void Abort(params object[] arguments)
        {
            lock (this._connectionAcquired)
            {
                // Held under the connection lock, so an abort waits for any connect or disconnect
                // already running.
                this.activeParentProtocol.Abort(arguments);
            }
        }
        #endregion



        #region Functions called by Kernel

        /// <summary>
        /// Creates the port first, then validates the configuration against the modules and
        /// protocols manager schemas when the data folder is not zipped. Reading stops at the first
        /// BrickDefinition top-level node, taking the folder attribute of its first
        /// LoadProtocolFolder child, which must be present; with no such child the folder stays
        /// null.
        /// </summary>
        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            const string brickDefinition = "BrickDefinition";
            const string configSchemaLocation = @".\data\Schemas\DtmFmk\DeviceDomain\ProtocolsManager\ProtocolsManagerConfig.xsd";
            const string modulesSchemaLocation = @".\data\Schemas\CommonFmk\ArchitectureLayer\modules.config.xsd";

            const string loadProtocolFolder = "LoadProtocolFolder";
            const string folderStr = "folder";

            this.protocolsManagerPort = new ProtocolsManagerPort(this);

            if (!kernel.FilesManager.DataFolderZipped)
            {
                architectureElementConfiguration.Schemas.Add(null, kernel.GetFullAbsoluteDataPath(null, modulesSchemaLocation));
                architectureElementConfiguration.Schemas.Add(null, kernel.GetFullAbsoluteDataPath(null, configSchemaLocation));
                // The handler throws for any validation event, so a config that breaks the schemas
                // stops loading.
                architectureElementConfiguration.Validate(_OnSchemaValidationFailed);
            }

            foreach (XmlNode brickDef in architectureElementConfiguration.ChildNodes)
            {
                if (brickDef.Name == brickDefinition)
                {
                    //Parse the configuration to find the protocols folder
                    foreach (XmlNode configNode in brickDef.ChildNodes)
                    {
                        if ((configNode != null) && (configNode.Name == loadProtocolFolder) && (configNode.Attributes != null))
                        {
                            string loadProtocolFolder2 = configNode.Attributes[folderStr].Value;

                            loadProtocolsFolder = this.kernel.GetFullAbsoluteBinPath(loadProtocolFolder2);
                            return;
                        }
                    }
                    return;
                }
            }

        }

        /// <summary>
        /// Protocols are loaded before chains because AddOneProtocolsChain looks them up, and saved
        /// data is applied last so every protocol can receive it.
        /// </summary>
        protected override void Initializing()
        {
            LoadProtocols();

            string strProtocolsChains = LoadProtocolChainsFromDB();
            this.AddProtocolChains(strProtocolsChains);
            ApplyLoadedData();
            initialised = true;
        }

        /// <summary>
        /// Hands each saved element to the protocol it names. For example, "protocol_ABC" loses its
        /// 9-character prefix and becomes "abc"; if that key is loaded, LoadSavedData gets the
        /// element's text, otherwise it is skipped.
        /// </summary>
        private void ApplyLoadedData()
        {
            int savePreFixLen = SAVE_PREFIX.Length;
            // initialisation protocol
            if (this.loadedData != null)
            {
                // Each child is cast to XmlElement, so the stored element must contain only
                // elements.
                foreach (XmlElement dataPiece in this.loadedData.ChildNodes)
                {
                    string dataName = dataPiece.Name;
                    if (dataName.StartsWith(SAVE_PREFIX))
                    {
                        dataName = dataName.Substring(savePreFixLen, dataName.Length - savePreFixLen).ToLower();
                        if (this.protocols.ContainsKey(dataName))
                        {
                            protocols[dataName].LoadSavedData(dataPiece.InnerText);
                        }
                    }
                }
                // Cleared so the same data is not applied again by a later LoadingData or
                // Initializing.
                this.loadedData = null;
            }
        }

        private string LoadProtocolChainsFromDB()
        {
            // The chain XML comes from the database value Protocols\Chains and goes straight to
            // AddProtocolChains.
            return kernel.ReadPS3DBValue("Protocols\\Chains");
        }

        /// <summary>
        /// Keeps the first ProtocolManager child, or null if there is none, which also discards any
        /// data still pending. It applies the data at once after initialization; before that,
        /// Initializing applies it.
        /// </summary>
        protected override void LoadingData(XmlElement dataElement)
        {
            XmlElement myDataElement = null;
            foreach (XmlElement element in dataElement.ChildNodes)
            {
                if (element.Name == "ProtocolManager")
                {
                    myDataElement = element;
                    break;
                }
            }
            this.loadedData = myDataElement;
            if (initialised)
            {
                ApplyLoadedData();
            }
        }

        protected override void Releasing()
        {
        }

        /// <summary>
        /// Writes one ProtocolManager element with a child for every loaded protocol, chained or
        /// not; nothing is written if the element has no owner document.
        /// </summary>
        protected override void Saving(XmlElement savedDataElement)
        {
            XmlDocument doc = savedDataElement.OwnerDocument;
            if (doc != null)
            {
                XmlElement managerElement = doc.CreateElement("ProtocolManager");
                savedDataElement.AppendChild(managerElement);
                foreach (Protocol protocol in this.protocols.Values)
                {
                    string dataToSave = protocol.GetDataToSave();

                    // Uses the protocol Id as it is, not lower-cased. ApplyLoadedData lower-cases
                    // names before looking them up by lower-case key.
                    XmlElement protocolElement = doc.CreateElement(SAVE_PREFIX + protocol.Id);
                    protocolElement.InnerText = dataToSave;
                    managerElement.AppendChild(protocolElement);
                }
            }
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
        }

        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
            // There is here nothing to do because the ProtocolsManagerBrick does not use 
            // other domains service (i.e. it does not have other domains in required informations)
        }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
            // There is here nothing to do because the ProtocolsManagerBrick does not use 
            // other domains service (i.e. it does not have other domains in required informations)
        }

        public override void BeforeRelease()
        {
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        protected override void OnLoadContext(XmlElement architectureElementConfiguration)
        {
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
        }
        #endregion

        #region Event Handlers
        private static void _OnSchemaValidationFailed(Object sender, ValidationEventArgs e)
        {
            throw new XmlSchemaValidationException(@"Error occurred while parsing XML buffer : " + e.Exception);
        }



        #endregion



        /// <summary>
        /// Returns whether a grant was given; each true result must be matched by one
        /// ReleaseProtocolLock. For example, two grants give a count of 2 and
        /// RequestToReleaseProtocol fails until both are released.
        /// </summary>
        public bool LockProtocol()
        {
            lock (this._protocolAcquired)
            {
                if (!this.protocolReleaseRequest)
                {
                    this.protocolLockCpt++;
                }
                return !this.protocolReleaseRequest;
            }
        }
        /// <summary>
        /// The count never drops below zero, so extra releases are ignored.
        /// </summary>
        public void ReleaseProtocolLock()
        {
            lock (this._protocolAcquired)
            {
                if (this.protocolLockCpt > 0)
                {
                    this.protocolLockCpt--;
                }
            }
        }
        /// <summary>
        /// The request is recorded only when no grant is outstanding; otherwise nothing is stored
        /// and the caller must ask again. Once recorded, every later LockProtocol returns false.
        /// </summary>
        public bool RequestToReleaseProtocol()
        {
            bool released;
            lock (this._protocolAcquired)
            {
                if (this.protocolLockCpt == 0)
                {
                    this.protocolReleaseRequest = true;
                    released = true;
                }
                else
                {
                    released = false;
                }
            }
            return released;
        }

        /// <summary>
        /// Returns last error code.
        /// </summary>
        /// <returns>Last error code.</returns>
        public string GetLastErrorCode()
        {
            return this.lastErrorCode;
        }

        /// <summary>
        /// Returns last error.
        /// </summary>
        /// <returns>Last error.</returns>
        public string GetLastError()
        {
            return this.lastError;
        }

        /// <summary>
        /// Returns last error description.
        /// </summary>
        /// <returns>Last error description.</returns>
        public string GetLastErrorDescription()
        {
            return this.lastErrorDescription;
        }


        /// <summary>
        /// The first node read must carry a protocolId attribute; its lower-cased value must be a
        /// chained physical protocol, or the dictionary lookup throws. The reader is returned to
        /// that element before the protocol reads it.
        /// </summary>
        public bool SetUserConnectionInfo(string connectionInfoBuffer)
        {
            using (XmlReader reader = Tools.Xml.Reading.CreateXmlReader(connectionInfoBuffer))
            {
                reader.Read();
                string protocolId = reader.GetAttribute("protocolId");
                protocolId = protocolId.ToLower();
                reader.MoveToElement();
                PhysicalProtocol physicalProtocol = physicalProtocols[protocolId];
                return physicalProtocol.SetUserConnectionInfo(reader);
            }
        }

        /// <summary>
        /// Builds one buffer named UserConnectionInfo with a Protocol element per chained physical
        /// protocol, holding its Id in stored case and its connection XML written raw, with no
        /// escaping.
        /// </summary>
        public string GetUserConnectionInfoAsString()
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter xmlWriter = Tools.Xml.Writing.CreateXmlWriter(true, true, builder))
            {
                if (xmlWriter != null)
                {
                    Tools.Xml.Writing.StartBuffer(xmlWriter, "UserConnectionInfo");

                    foreach(PhysicalProtocol physicalProtocol in this.physicalProtocols.Values)
                    {
                        string userConnectionInfo = physicalProtocol.GetUserConnectionInfoAsXml();
                        xmlWriter.WriteStartElement("Protocol");
                        xmlWriter.WriteAttributeString("id", physicalProtocol.Id);
                        xmlWriter.WriteRaw(userConnectionInfo);
                        xmlWriter.WriteEndElement();
                    }

                    Tools.Xml.Writing.CloseBuffer(xmlWriter);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Asks the working physical protocol directly, so one must be selected.
        /// </summary>
        public object[] GetUserConnectionInfoAsObjects()
        {
            return this.workingPhysicalProtocol.GetUserConnectionInfoAsObjects();
        } 
    }
}
