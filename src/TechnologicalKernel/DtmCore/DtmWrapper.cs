using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using Microsoft.Win32;
using JaldeMex.Cet.FrameDtm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using Tools.Collection;
using Tools.Xml;
using TechnologicalKernel.Functions;
using TechnologicalKernel.Information;
using TechnologicalKernel.Shared;
using TechnologicalKernel.Communication;
using ZallanexPrivateControlInterface.Interop;
using ArchitectureLayer.Messages;
using System.Threading;
using CommonTools.IO;
using DllCheckSumManager;
namespace TechnologicalKernel.DtmCore
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("29594E14-E4B7-4988-8FA3-11EB42C5101A")]
    public abstract class DtmWrapper : IDtm, IDtm2, IDtmActiveXInformation, IDtmInformation, IDtmInformation2, IHMIEntryPoint, ITechnoLayer,
        UCOMIPersistPropertyBag, UCOMIPersist,
        JaldeMex.Cet.FrameDtm.ICetDtmCore, JaldeMex.Cet.FrameDtm.ICetPropertyServer, JaldeMex.Cet.FrameDtm.ICetEventable,
        IDtmChannel, IFdtEvents, IDtmOnlineParameter, IDtmParameter, IDtmDiagnosis, IDtmImportExport,
        IDtmDocumentation, IDtmApplication, IDtmSingleDeviceDataAccess, IDtmSingleInstanceDataAccess, IComparableDtm, IFdtCommunicationEvents,
        INoComUIMessaging, ZallanexPrivateControlInterface.Interop.ICetControlDtmCore, ZallanexPrivateControlInterface.Interop.ICetControlDtmCore2,
        ZallanexPrivateControlInterface.Interop.ICetControlDtmInformation, ZallanexPrivateControlInterface.Interop.ICetControlDtmProfile
    {
        public abstract string GetActiveXGuid();
        public abstract string GetActiveXGuidForPanel(string panelId);
        public abstract string GetActiveXProgId();
        public abstract string GetActiveXProgIdForPanel(string panelId);
        protected abstract string GetAppId();
        protected abstract object[] GetArchiveList();
        private bool isLoaded;

        private Dictionary<DataSetState, string> dataSetStateToString = new Dictionary<DataSetState, string>() 
        {
                { DataSetState.Default,         "default"},
                { DataSetState.ValidModified,   "validModified"},
                { DataSetState.InvalidModified, "invalidModified"},
                { DataSetState.AllDataLoaded,   "allDataLoaded"}
            };

        private Dictionary<StorageState, string> storageStateToString = new Dictionary<StorageState, string>()
            { 
                { StorageState.Transient, "transient" },
                { StorageState.Persistent,"persistent"}
            };

        private readonly Dictionary<string, INoComUICallBackMessaging> uiCallbackNoComMessengerList = new Dictionary<string, INoComUICallBackMessaging>();

        #region Dtm state
		private bool PrepareToReleaseDone = false;
        
        //in this order: [10,10]  means : Current State => Me
        private DtmState[,] allowedDtmFunctions;         //dtm interface functions are calls from technological layer.
        private DataSetState[,] dataSetStateAutomaton;   //dtm interface functions are calls from technological layer.
        private DoubleDictionnary<DtmState, string, DtmState> allowedEvents;  //events are dialog calls 
        private DoubleDictionnary<DtmState, string, DtmState> allowedExtServices;    //extServices are dialog calls 

        private DtmState currentState;
        private DataSetState currentDataSetState;
        private StorageState currentStorageState;
        private object releaseDTMInProgressLocker = new object();

        #endregion

        #region Managers
        private IList<FdtDtmInterfaceManager> managers;
        private CoreManager coreManager;
        private FunctionsManager functionManager;
        private CommunicationManager communicationManager;
        private InformationManager informationManager;
        #endregion

        private IAKUIMessaging uiMessenger;
        private string dataToLoad;
        private const string _SAVED_DATA_NAME = "DtmConfiguration";
        private IArchiLayer archiLayer;
        private IInformationsProvider informationsProvider;
        private IInternalServicesProvider servicesProvider;
        private Dictionary<string, FdtDtmInterfaceManager> extServiceExecutors;
        private Dictionary<string, FdtDtmInterfaceManager> eventExecutors;
        private IMessageExecutor akMessager;
        protected CommonTools.IO.FilesManager filesManager;
        private const string IMPORT_EXPORT_FORMAT = "ImportExportFormat";
        private IDtmEvents dtmEvents;
        private IFdtContainer fdtContainer;
        private IDtmEvents2 dtmEvents2;
        private string systemTag;
        private DtmFunctions currentDtmFunctionForSaving;
        public bool uploading;
        public bool saveRequestNeeded;
        private bool isInPrepareToReleaseCommunication;
        private string userLevel;
        private bool dataSetLockedByFdt;
        private DateTime startingDTMTime;
        public bool translating;
        private bool helpFilterSet;
        private bool load;

        #region automaton , extServices and Events
        protected DtmWrapper()
        {
            pendingOnParameterChanged = false;
            startingDTMTime = DateTime.Now;
            currentState = DtmState.Up;
            currentDataSetState = DataSetState.Default;
            CurrentStorageState = StorageState.Transient;

            this.isLoaded = false;

            //initialize dtm interface functions automaton
            InitAllowedEvents();
            InitAllowedExtServices();
            InitAllowedFunctions();
            InitAllowedFunctionsToChangeDataSetState();
        }

        public DateTime StartingDTMTime
        {
            get { return startingDTMTime; }
        }
		public bool ProjectLoadInProgress
        {
            get { return load; }
        }

        public bool DataSetLockedByFdt
        {
            get { return this.dataSetLockedByFdt; }
        }

        private void InitAllowedFunctions()
        {
            // Both tables are sized from the enum member counts, so every state row and function
            // column exists. Adding a member to DtmState, DataSetState or DtmFunctions grows the
            // tables on its own. Each enum's values must stay dense and start at zero, because
            // they are used directly as indexes.
            allowedDtmFunctions = new DtmState[Enum.GetValues(typeof(DtmState)).Length, Enum.GetValues(typeof(DtmFunctions)).Length];
            // Every cell starts as DtmState.Null, which means "not allowed". Only the cells
            // assigned below allow a function, so any pair left unlisted is rejected by
            // CanLaunchFunction.
            for (int i = 0; i < allowedDtmFunctions.GetLength(0); i++)
            {
                for (int j = 0; j < allowedDtmFunctions.GetLength(1); j++)
                {
                    allowedDtmFunctions[i, j] = DtmState.Null;
                }
            }

            //work as an spot look table.
            //For performance purpose, the function's code  number (normally an enum) used to find the correct new state.
            //This Matrix associates for each function an allowed dtmState. (if the function is not allowed ==> matrix[DtmState, Function] = DtmState.null)
            //Matrix[ OriginalState ] [func]  = newStateAfterLaunchingFunc
            allowedDtmFunctions[(int)DtmState.Up,              DtmFunctions.ComInitNew.GetHashCode()] = DtmState.NewCreated;
            // The row is the state the DTM is in and the column is the function called. The cell
            // holds the state that follows. For example, a ComLoad while Up moves to
            // ExistingCreated, and a ComInitNew while Up moves to NewCreated.
            allowedDtmFunctions[(int)DtmState.Up,              DtmFunctions.ComLoad.GetHashCode()] = DtmState.ExistingCreated;
            
            // Environment and SetFrameCallback lead to the same next state. Whichever of the two
            // arrives first enables the DTM, and the other is no longer listed for NewEnabled.
            allowedDtmFunctions[(int)DtmState.NewCreated,      DtmFunctions.Environment.GetHashCode()] = DtmState.NewEnabled;
            allowedDtmFunctions[(int)DtmState.NewCreated,      DtmFunctions.SetFrameCallback.GetHashCode()] = DtmState.NewEnabled;

            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.InitNew.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.PrepareToRelease.GetHashCode()] = DtmState.Zombie;
            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.GetFunctions.GetHashCode()] = DtmState.NewEnabled;
            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.GetInformation.GetHashCode()] = DtmState.NewEnabled;
            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.NewEnabled;
            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.NewEnabled;
            allowedDtmFunctions[(int)DtmState.NewEnabled,      DtmFunctions.SetLanguage.GetHashCode()] = DtmState.NewEnabled;

            // A loaded DTM goes straight to Running on its environment call, with no InitNew step.
            // A new DTM needs InitNew from NewEnabled to reach Running.
            allowedDtmFunctions[(int)DtmState.ExistingCreated, DtmFunctions.Environment.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.ExistingCreated, DtmFunctions.SetFrameCallback.GetHashCode()] = DtmState.Running;

            //Running
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.Config.GetHashCode()] = DtmState.Configured;
            // Cells that map a state to itself only allow the call. ApplyNewStateFromDtmFunction
            // reports no change for them.
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.InvokeFunctionRequest.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.GetFunctions.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.GetActiveXGuid.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.GetActiveXProgId.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.GetInformation.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.SetLanguage.GetHashCode()] = DtmState.Running;
            allowedDtmFunctions[(int)DtmState.Running,         DtmFunctions.SetSystemGuiLabel.GetHashCode()] = DtmState.Running;

            //Configured   
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.Config.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.ComSave.GetHashCode()] = DtmState.Configured;
            // PrepareToDelete is listed only from Configured. In any other state the lookup yields
            // Null and the state is left as it is.
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.PrepareToDelete.GetHashCode()] = DtmState.Destroyed;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.PrepareToRelease.GetHashCode()] = DtmState.Zombie;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetParameters.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetChannels.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.InvokeFunctionRequest.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetFunctions.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetActiveXGuid.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetActiveXProgId.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetInformation.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.GetDeviceIdentificationInformation.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.InitCompare.GetHashCode()] = DtmState.Configured;
            // SetCommunication is the only way from Configured into the communication states. From
            // CommunicationSet, GoOnline leads to GoingOnline.
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.SetCommunication.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.Compare.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.SetLanguage.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.SetSystemGuiLabel.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.Configured,      DtmFunctions.SetParameters.GetHashCode()] = DtmState.Configured;

            //GoingOffLine
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.ComSave.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetParameters.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetChannels.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.InvokeFunctionRequest.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetFunctions.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetActiveXGuid.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetActiveXProgId.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetInformation.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GetDeviceIdentificationInformation.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.InitCompare.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.Verify.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.Compare.GetHashCode()] = DtmState.GoingOffline;
            // GoOffline, OnAbort and ConnectionLost all bring a DTM that is going offline back to
            // CommunicationSet. NotifyOnStateChanged then reports it as offline.
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.GoOffline.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.OnAbort.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.ConnectionLost.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.SetSystemGuiLabel.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.GoingOffline,    DtmFunctions.SetParameters.GetHashCode()] = DtmState.GoingOffline;

            //Online
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.ComSave.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetParameters.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetChannels.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.InvokeFunctionRequest.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetFunctions.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetActiveXGuid.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetActiveXProgId.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetInformation.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.GetDeviceIdentificationInformation.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.InitCompare.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.Verify.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.Compare.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.UploadRequest.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.DownloadRequest.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.DownloadAll.GetHashCode()] = DtmState.Online;
            // PrepareToReleaseCommunication is the only listed way out of Online other than a lost
            // connection.
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.PrepareToReleaseCommunication.GetHashCode()] = DtmState.GoingOffline;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.ConnectionLost.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.SetSystemGuiLabel.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.Online,          DtmFunctions.SetParameters.GetHashCode()] = DtmState.Online;
            
            //GoingOnline
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.ComSave.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetParameters.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetChannels.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.InvokeFunctionRequest.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetFunctions.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetActiveXGuid.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetActiveXProgId.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetInformation.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.GetDeviceIdentificationInformation.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.InitCompare.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.Verify.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.Compare.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.DownloadAll.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.UploadRequest.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.DownloadRequest.GetHashCode()] = DtmState.GoingOnline;
            // CancelAction while going online settles in Online, not CommunicationSet. ComError
            // and ConnectionLost in that state fall back to CommunicationSet.
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.CancelAction.GetHashCode()] = DtmState.Online;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.ComError.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.ConnectionLost.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.SetSystemGuiLabel.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.GoingOnline,     DtmFunctions.SetParameters.GetHashCode()] = DtmState.GoingOnline;

            //Zombie
            allowedDtmFunctions[(int)DtmState.Zombie,          DtmFunctions.PrepareToRelease.GetHashCode()] = DtmState.Zombie;

            //CommunicationSet
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.ComSave.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetParameters.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetChannels.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.InvokeFunctionRequest.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetFunctions.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetActiveXGuid.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetActiveXProgId.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetInformation.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetDocumentation.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GetDeviceIdentificationInformation.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.InitCompare.GetHashCode()] = DtmState.CommunicationSet;
            // ReleaseCommunication is the only listed path back from CommunicationSet to
            // Configured.
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.ReleaseCommunication.GetHashCode()] = DtmState.Configured;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.Verify.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.PrivateDialogEnabled.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.Compare.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.DownloadAll.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.UploadRequest.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.DownloadRequest.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.SetLanguage.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.GoOnline.GetHashCode()] = DtmState.GoingOnline;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.ConnectionLost.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.SetSystemGuiLabel.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.SetParameters.GetHashCode()] = DtmState.CommunicationSet;
            allowedDtmFunctions[(int)DtmState.CommunicationSet, DtmFunctions.SetCommunication.GetHashCode()] = DtmState.CommunicationSet;

            //Destroyed
            allowedDtmFunctions[(int)DtmState.Destroyed,       DtmFunctions.ComInitNew.GetHashCode()] = DtmState.NewCreated;
            allowedDtmFunctions[(int)DtmState.Destroyed,       DtmFunctions.ComLoad.GetHashCode()] = DtmState.ExistingCreated;
        }


        /// <summary> 
        /// Automaton for events, can be modified later.
        /// </summary>
        private void InitAllowedEvents()
        {
            // Events are keyed by state and event name. A pair that is not present means the event
            // is refused in that state. Every entry below maps a state to itself, so events are
            // allowed or refused but never move the state.
            allowedEvents = new DoubleDictionnary<DtmState, string, DtmState>();

            //############# FunctionFinished #############
            allowedEvents[DtmState.Running, "FunctionFinished"] = DtmState.Running;
            allowedEvents[DtmState.Configured, "FunctionFinished"] = DtmState.Configured;
            allowedEvents[DtmState.GoingOffline, "FunctionFinished"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "FunctionFinished"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "FunctionFinished"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "FunctionFinished"] = DtmState.CommunicationSet;
            
            //############# FunctionsListChanged#############
            allowedEvents[DtmState.Running, "FunctionsListChanged"] = DtmState.Running;
            allowedEvents[DtmState.Configured, "FunctionsListChanged"] = DtmState.Configured;
            allowedEvents[DtmState.GoingOffline, "FunctionsListChanged"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "FunctionsListChanged"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "FunctionsListChanged"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "FunctionsListChanged"] = DtmState.CommunicationSet;

            //############# OnReadyToReleaseProtocol #############
            allowedEvents[DtmState.GoingOffline, "OnReadyToReleaseProtocol"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "OnReadyToReleaseProtocol"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "OnReadyToReleaseProtocol"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "OnReadyToReleaseProtocol"] = DtmState.CommunicationSet;

            //############# KI_ErrorOccured #############
            allowedEvents[DtmState.CommunicationSet, "KI_ErrorOccured"] = DtmState.CommunicationSet;
            allowedEvents[DtmState.Configured, "KI_ErrorOccured"] = DtmState.Configured;
            allowedEvents[DtmState.Destroyed, "KI_ErrorOccured"] = DtmState.Destroyed;
            allowedEvents[DtmState.ExistingCreated, "KI_ErrorOccured"] = DtmState.ExistingCreated;
            allowedEvents[DtmState.GoingOffline, "KI_ErrorOccured"] = DtmState.GoingOffline;
            allowedEvents[DtmState.GoingOnline, "KI_ErrorOccured"] = DtmState.GoingOnline;
            allowedEvents[DtmState.NewCreated, "KI_ErrorOccured"] = DtmState.NewCreated;
            allowedEvents[DtmState.NewEnabled, "KI_ErrorOccured"] = DtmState.NewEnabled;
            allowedEvents[DtmState.Null, "KI_ErrorOccured"] = DtmState.Null;
            allowedEvents[DtmState.Online, "KI_ErrorOccured"] = DtmState.Online;
            allowedEvents[DtmState.Running, "KI_ErrorOccured"] = DtmState.Running;
            allowedEvents[DtmState.Up, "KI_ErrorOccured"] = DtmState.Up;
            allowedEvents[DtmState.Zombie, "KI_ErrorOccured"] = DtmState.Zombie;

            //############# OnUploadFinished #############
            allowedEvents[DtmState.CommunicationSet, "OnUploadFinished"] = DtmState.CommunicationSet;
            allowedEvents[DtmState.Configured, "OnUploadFinished"] = DtmState.Configured;
            allowedEvents[DtmState.Destroyed, "OnUploadFinished"] = DtmState.Destroyed;
            allowedEvents[DtmState.ExistingCreated, "OnUploadFinished"] = DtmState.ExistingCreated;
            allowedEvents[DtmState.GoingOffline, "OnUploadFinished"] = DtmState.GoingOffline;
            allowedEvents[DtmState.GoingOnline, "OnUploadFinished"] = DtmState.GoingOnline;
            allowedEvents[DtmState.NewCreated, "OnUploadFinished"] = DtmState.NewCreated;
            allowedEvents[DtmState.NewEnabled, "OnUploadFinished"] = DtmState.NewEnabled;
            allowedEvents[DtmState.Null, "OnUploadFinished"] = DtmState.Null;
            allowedEvents[DtmState.Online, "OnUploadFinished"] = DtmState.Online;
            allowedEvents[DtmState.Running, "OnUploadFinished"] = DtmState.Running;
            allowedEvents[DtmState.Up, "OnUploadFinished"] = DtmState.Up;
            allowedEvents[DtmState.Zombie, "OnUploadFinished"] = DtmState.Zombie;

            //############# OnDownloadFinished #############
            allowedEvents[DtmState.CommunicationSet, "OnDownloadFinished"] = DtmState.CommunicationSet;
            allowedEvents[DtmState.Configured, "OnDownloadFinished"] = DtmState.Configured;
            allowedEvents[DtmState.Destroyed, "OnDownloadFinished"] = DtmState.Destroyed;
            allowedEvents[DtmState.ExistingCreated, "OnDownloadFinished"] = DtmState.ExistingCreated;
            allowedEvents[DtmState.GoingOffline, "OnDownloadFinished"] = DtmState.GoingOffline;
            allowedEvents[DtmState.GoingOnline, "OnDownloadFinished"] = DtmState.GoingOnline;
            allowedEvents[DtmState.NewCreated, "OnDownloadFinished"] = DtmState.NewCreated;
            allowedEvents[DtmState.NewEnabled, "OnDownloadFinished"] = DtmState.NewEnabled;
            allowedEvents[DtmState.Null, "OnDownloadFinished"] = DtmState.Null;
            allowedEvents[DtmState.Online, "OnDownloadFinished"] = DtmState.Online;
            allowedEvents[DtmState.Running, "OnDownloadFinished"] = DtmState.Running;
            allowedEvents[DtmState.Up, "OnDownloadFinished"] = DtmState.Up;
            allowedEvents[DtmState.Zombie, "OnDownloadFinished"] = DtmState.Zombie;

            //############# OnProgress #############
            allowedEvents[DtmState.Configured, "OnProgress"] = DtmState.Configured;
            allowedEvents[DtmState.GoingOffline, "OnProgress"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "OnProgress"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "OnProgress"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "OnProgress"] = DtmState.CommunicationSet;

            //############# SaveRequest #############
            allowedEvents[DtmState.Running, "SaveRequest"] = DtmState.Running;
            allowedEvents[DtmState.Configured, "SaveRequest"] = DtmState.Configured;
            allowedEvents[DtmState.GoingOffline, "SaveRequest"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "SaveRequest"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "SaveRequest"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "SaveRequest"] = DtmState.CommunicationSet;
            
            //############# AutoSaveRequest #############
            allowedEvents[DtmState.Running, "AutoSaveRequest"] = DtmState.Running;
            allowedEvents[DtmState.Configured, "AutoSaveRequest"] = DtmState.Configured;
            allowedEvents[DtmState.GoingOffline, "AutoSaveRequest"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "AutoSaveRequest"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "AutoSaveRequest"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "AutoSaveRequest"] = DtmState.CommunicationSet;

            //############# OnParameterChanged #############
            allowedEvents[DtmState.Running, "OnParameterChanged"] = DtmState.Running;
            allowedEvents[DtmState.Configured, "OnParameterChanged"] = DtmState.Configured;
            allowedEvents[DtmState.GoingOffline, "OnParameterChanged"] = DtmState.GoingOffline;
            allowedEvents[DtmState.Online, "OnParameterChanged"] = DtmState.Online;
            allowedEvents[DtmState.GoingOnline, "OnParameterChanged"] = DtmState.GoingOnline;
            allowedEvents[DtmState.CommunicationSet, "OnParameterChanged"] = DtmState.CommunicationSet;

            //############# OnTopologyChanged #############
            allowedEvents[DtmState.Configured, "OnTopologyChanged"] = DtmState.Configured;
        }

        /// <summary> 
        /// Automaton for extServices, can be modified later.
        /// </summary>
        private void InitAllowedExtServices()
        {
            // External services are keyed the same way as events, and every entry also keeps the
            // state unchanged.
            allowedExtServices = new DoubleDictionnary<DtmState, string, DtmState>();

            allowedExtServices[DtmState.Running ,           "OpenScreenInModalWindow"] = DtmState.Running;
            allowedExtServices[DtmState.Configured,         "OpenScreenInModalWindow"] = DtmState.Configured;
            allowedExtServices[DtmState.GoingOffline,       "OpenScreenInModalWindow"] = DtmState.GoingOffline;
            allowedExtServices[DtmState.Online,             "OpenScreenInModalWindow"] = DtmState.Online;
            allowedExtServices[DtmState.GoingOnline,        "OpenScreenInModalWindow"] = DtmState.GoingOnline;
            allowedExtServices[DtmState.CommunicationSet,   "OpenScreenInModalWindow"] = DtmState.CommunicationSet;


            allowedExtServices[DtmState.Running,            "OpenScreenInEmbbeddedWindow"] = DtmState.Running;
            allowedExtServices[DtmState.Configured,         "OpenScreenInEmbbeddedWindow"] = DtmState.Configured;
            allowedExtServices[DtmState.GoingOffline,       "OpenScreenInEmbbeddedWindow"] = DtmState.GoingOffline;
            allowedExtServices[DtmState.Online,             "OpenScreenInEmbbeddedWindow"] = DtmState.Online;
            allowedExtServices[DtmState.GoingOnline,        "OpenScreenInEmbbeddedWindow"] = DtmState.GoingOnline;
            allowedExtServices[DtmState.CommunicationSet,   "OpenScreenInEmbbeddedWindow"] = DtmState.CommunicationSet;


            allowedExtServices[DtmState.Running,            "OpenScreenMessageInModalWindow"] = DtmState.Running;
            allowedExtServices[DtmState.Configured,         "OpenScreenMessageInModalWindow"] = DtmState.Configured;
            allowedExtServices[DtmState.GoingOffline,       "OpenScreenMessageInModalWindow"] = DtmState.GoingOffline;
            allowedExtServices[DtmState.Online,             "OpenScreenMessageInModalWindow"] = DtmState.Online;
            allowedExtServices[DtmState.GoingOnline,        "OpenScreenMessageInModalWindow"] = DtmState.GoingOnline;
            allowedExtServices[DtmState.CommunicationSet,   "OpenScreenMessageInModalWindow"] = DtmState.CommunicationSet;


            // ComRequest needs a communication to be set. It is not listed for Running or
            // Configured.
            allowedExtServices[DtmState.GoingOffline,       "ComRequest"] = DtmState.GoingOffline;
            allowedExtServices[DtmState.Online,             "ComRequest"] = DtmState.Online;
            allowedExtServices[DtmState.GoingOnline,        "ComRequest"] = DtmState.GoingOnline;
            allowedExtServices[DtmState.CommunicationSet,   "ComRequest"] = DtmState.CommunicationSet;
        }

        #region ExecuteExternalServices/Events changes state checking
        /// <summary>
        /// This must run after the managers exist, because it stores references to them. An event
        /// or service that has no entry here makes GetEventExecutor or GetExtServiceExecutor throw
        /// KeyNotFoundException.
        /// </summary>
        private void InitEventsServiceExecutor()
        {
            extServiceExecutors = new Dictionary<string,FdtDtmInterfaceManager>();
            eventExecutors = new Dictionary<string,FdtDtmInterfaceManager>();

            //ExternalServices :
            extServiceExecutors["OpenScreenInEmbbeddedWindow"]      = functionManager;
            extServiceExecutors["OpenScreenInModalWindow"]          = functionManager;
            extServiceExecutors["OpenScreenMessageInModalWindow"]   = functionManager;
            extServiceExecutors["ComRequest"]                       = communicationManager;


            //Events 
            eventExecutors["KI_ErrorOccured"]           = coreManager;
            eventExecutors["FunctionFinished"]          = functionManager;
            eventExecutors["FunctionsListChanged"]      = functionManager;
            eventExecutors["OnUploadFinished"]          = communicationManager;
            eventExecutors["OnDownloadFinished"]        = communicationManager;
            eventExecutors["OnReadyToReleaseProtocol"]  = communicationManager;
            eventExecutors["OnTopologyChanged"]         = communicationManager;
            
            eventExecutors["OnProgress"]                = coreManager;
            eventExecutors["SaveRequest"]               = coreManager;
            eventExecutors["OnParameterChanged"]        = coreManager;
            eventExecutors["AutoSaveRequest"]           = coreManager;
        }
        #endregion

        #region Dtm Data State automaton

        private void InitAllowedFunctionsToChangeDataSetState()
        {
            // The data set table is built like the DTM state table, except that Null means "no
            // data set change" rather than a rejected call.
            dataSetStateAutomaton = new DataSetState[Enum.GetValues(typeof(DataSetState)).Length, Enum.GetValues(typeof(DtmFunctions)).Length];
            for (int i = 0; i < dataSetStateAutomaton.GetLength(0); i++)
            {
                for (int j = 0; j < dataSetStateAutomaton.GetLength(1); j++)
                {
                    // No caller checks this table before running a function. A Null cell only
                    // leaves currentDataSetState as it is.
                    dataSetStateAutomaton[i, j] = DataSetState.Null;
                }
            }

            //dataset.default
            dataSetStateAutomaton[(int)DataSetState.Default, DtmFunctions.PrepareToDelete.GetHashCode()] = DataSetState.Zombie;
            // Uploading or loading from storage makes the data set complete (AllDataLoaded). A
            // parameter write from the frame makes it ValidModified.
            dataSetStateAutomaton[(int)DataSetState.Default, DtmFunctions.UploadRequest.GetHashCode()] = DataSetState.AllDataLoaded;
            dataSetStateAutomaton[(int)DataSetState.Default, DtmFunctions.SetParameters.GetHashCode()] = DataSetState.ValidModified;
            dataSetStateAutomaton[(int)DataSetState.Default, DtmFunctions.ComLoad.GetHashCode()] = DataSetState.AllDataLoaded;  
            //dataset.validModified
            dataSetStateAutomaton[(int)DataSetState.ValidModified, DtmFunctions.PrepareToDelete.GetHashCode()] = DataSetState.Zombie;
            // A download from a modified set marks it AllDataLoaded again, because the device and
            // the data set now agree. A download from Default is not listed and changes nothing.
            dataSetStateAutomaton[(int)DataSetState.ValidModified, DtmFunctions.DownloadRequest.GetHashCode()] = DataSetState.AllDataLoaded;
            dataSetStateAutomaton[(int)DataSetState.ValidModified, DtmFunctions.UploadRequest.GetHashCode()] = DataSetState.AllDataLoaded;
            dataSetStateAutomaton[(int)DataSetState.ValidModified, DtmFunctions.SetParameters.GetHashCode()] = DataSetState.ValidModified; 
            //dataset.invalidModified
            dataSetStateAutomaton[(int)DataSetState.InvalidModified, DtmFunctions.PrepareToDelete.GetHashCode()] = DataSetState.Zombie;
            // A write on an InvalidModified set returns it to ValidModified. No entry here ever
            // produces InvalidModified.
            dataSetStateAutomaton[(int)DataSetState.InvalidModified, DtmFunctions.SetParameters.GetHashCode()] = DataSetState.ValidModified;
            //dataset.allDataLoaded
            dataSetStateAutomaton[(int)DataSetState.AllDataLoaded, DtmFunctions.PrepareToDelete.GetHashCode()] = DataSetState.Zombie;
            dataSetStateAutomaton[(int)DataSetState.AllDataLoaded, DtmFunctions.DownloadRequest.GetHashCode()] = DataSetState.AllDataLoaded;
            dataSetStateAutomaton[(int)DataSetState.AllDataLoaded, DtmFunctions.SetParameters.GetHashCode()] = DataSetState.ValidModified;
        }
        #endregion

        #endregion

        #region COM Registration

        [ComRegisterFunction]
        public static void _RegisterComObject(Type type)
        {
            // The GUID is placed inside braces to form the CLSID key. For example, a type GUID of
            // 29594e14-... gives CLSID\{29594e14-...}\Implemented Categories.
            string keyName = @"CLSID\{" + type.GUID.ToString() + @"}\Implemented Categories";
            try
            {
                // Open the key writable... 
                RegistryKey subKey = Registry.ClassesRoot.OpenSubKey(keyName, true);
                // OpenSubKey returns null when the key is missing. In that case the category
                // subkeys are simply not written, and no error is raised.
                if (subKey != null)
                {
                    // ...create the sub-sub-key
                    subKey.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}");
                    subKey.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}");
                    subKey.Close();
                }
                //DEVICE type Dtm needs these CATIDS :
                RegistryKey lastSubKey = Registry.ClassesRoot.OpenSubKey("Component Categories", true);
                if (lastSubKey != null)
                {
                    // ...create the sub-sub-key
                    lastSubKey.CreateSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}");
                    lastSubKey.CreateSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}");
                    lastSubKey.Close();
                }
            }
            catch (Exception)
            {
                // Any registry failure, such as missing write access to HKEY_CLASSES_ROOT, ends up
                // as a fatal error reported through CoreManager.
                CoreManager._ThrowError(ErrorLevel.FatalError, "Cannot register the Dtm !");
            }
        }

        [ComUnregisterFunction]
        public static void _UnregisterComObject(Type type)
        {
            // Unregistration removes only the per-class category subkeys. The shared entries under
            // Component Categories are left in place for other components.
            string keyName = @"CLSID\{" + type.GUID.ToString() + @"}\Implemented Categories";
            try
            {
                RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName, true);
                if (subKey != null)
                {
                    // DeleteSubKey throws if the subkey is missing. That lands in the catch below,
                    // so unregistering twice reports a fatal error.
                    subKey.DeleteSubKey("{036D1491-387B-11D4-86E1-00E0987270B9}");
                    subKey.DeleteSubKey("{036D1490-387B-11D4-86E1-00E0987270B9}");
                }
            }
            catch (Exception)
            {
                CoreManager._ThrowError(ErrorLevel.FatalError, "Cannot unregister the Dtm !");
            }
        }
        #endregion


        #region FDT Interface Functions
        #region Loading/saving DTM configuration NEW
        private string archiLayerPath = null;
        private string supportedFdtDtmVersion = null;
        private string softwareVersion = null;
        /// <summary>
        /// xml config file path. 
        /// </summary>
        /// <remarks>
        /// the config file path is relative to the bin folder.
        /// </remarks>
        private const string _CONFIG_FILE_PATH = "./TechnoLayer.config.xml";

        /// <summary>
        /// Defines the import/export data format of the DTM packages default value.
        /// </summary>
        private const string DEFAULT_IMPORT_EXPORT_FORMAT = "DefaultFormat";
        private const string USER_LEVEL_OBSERVER = "observer";


        /// <summary>
        /// load the specified file.
        /// reads the dll to load (in the case of the dtm, the ArchitectureLayerA), the supported FDT version and the version information.
        /// </summary>
        /// <exception cref="System.IO.FileNotFoundException">The specified file doesn't exist</exception>
        private void LoadConfigFile()
        {
            // The schema path is resolved under the data folder and the config file under the bin
            // folder. filesManager must therefore be created before this runs.
            string xmlSchemaPath = Path.Combine(filesManager.DataFolderAbsolutePath, "./data/Schemas/DtmFmk/TechnoKernel/TechnoKernel/ConfigFile.xsd");
            string configFilePath = Path.Combine(filesManager.BinFolderAbsolutePath, _CONFIG_FILE_PATH);

            // The file's existence is checked first, so a missing config gives a message with the
            // full path instead of a reader exception.
            if (!File.Exists(configFilePath))
            {
                throw new FileNotFoundException("Unable to get the config file from the following location: '"+configFilePath);
            }

            XmlReaderSettings docSettings = new XmlReaderSettings();
            docSettings.IgnoreComments = true;
            docSettings.IgnoreWhitespace = true;


            using (XmlReader reader = XmlReader.Create(configFilePath, docSettings))
            {
                // Elements are matched by local tag name at any depth. If an element appears more
                // than once, the last occurrence wins.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch(reader.Name)
                        {
                            case "AKLayerToLoad":
                                // The attribute path is taken relative to the bin folder.
                                // Path.Combine returns the attribute unchanged if it is already
                                // absolute.
                                archiLayerPath = reader.GetAttribute("path");
                                archiLayerPath = Path.Combine(filesManager.BinFolderAbsolutePath, archiLayerPath).ToString();
                                break;
                            case "FdtDtmSupportedVersion":
                                supportedFdtDtmVersion = reader.GetAttribute("version");
                                break;
                            case "VersionInformation":
                                // ReadOuterXml keeps the whole VersionInformation element,
                                // children included, and moves the reader past it.
                                softwareVersion = reader.ReadOuterXml();
                                break;
                            default:
                                break;
                        }

                    }
                }
            }

        }

        private string GetSupportedFdtDtmVersion()
        {
            return this.supportedFdtDtmVersion;
        }

        /// <summary>
        /// Instanciates the architecture layer from the assembly path read in the config file.
        /// </summary>
        /// <returns></returns>
        private IArchiLayer LoadAKByReflection()
        {
            // This relies on LoadConfigFile having set archiLayerPath. Otherwise the path is null.
            return (IArchiLayer)Shared.CommonTools.InstanciateByReflection(archiLayerPath, typeof(IArchiLayer));
        }

        private void ErrorInXsd(object sender, ValidationEventArgs e)
        {
            // Any schema validation problem is turned into an exception, so validation stops at
            // the first error.
            throw new XmlSchemaException(e.Exception.ToString());
        }

        #endregion

        #region Automaton methods

        private bool CanLaunchFunction(Enum function)
        {
            // The enum's hash code serves as the column index. For an int-based enum, GetHashCode
            // returns the underlying value.
            return allowedDtmFunctions[(int)currentState, function.GetHashCode()] != DtmState.Null;
        }

        /// <summary>
        /// Returns true only when the state actually changes. Self-loops and disallowed functions
        /// both return false, and callers use this value to decide whether to notify.
        /// </summary>
        public bool ApplyNewStateFromDtmFunction(Enum transitionFunction)
        {
            bool newStateApplied = false;
            DtmState nextDtmState = allowedDtmFunctions[(int)currentState, transitionFunction.GetHashCode()];
            // A Null cell never overwrites the current state. Calling this for a disallowed
            // function is therefore harmless.
            if (nextDtmState != currentState && nextDtmState != DtmState.Null)
            {
                newStateApplied = true;
                currentState = nextDtmState;
            }

            return newStateApplied;
        }

        public bool ApplyNewDataSetStateFromFunction(Enum transitionFunction)
        {
            bool newStateApplied = false;
            // Uses the same lookup as the DTM state table, but on currentDataSetState.
            DataSetState nextDataSetState = dataSetStateAutomaton[(int)currentDataSetState, transitionFunction.GetHashCode()];
            if (nextDataSetState != currentDataSetState && nextDataSetState != DataSetState.Null)
            {
                newStateApplied = true;
                currentDataSetState = nextDataSetState;
            }

            return newStateApplied;
        }

        /// <summary>
        /// Perform an accolding transition function and notify the client if it is a DTM state transition.
        /// </summary>
        /// <param name="transitionFunction"></param>
        /// <param name="errorMessage"></param>
        public void NotifyOnlineStateChanged(Enum transitionFunction, string errorMessage = null)
        {
            // The previous state is captured before the transition, because the apply call
            // overwrites currentState.
            DtmState previousState = currentState;
            if (this.ApplyNewStateFromDtmFunction(transitionFunction))
            {
                DtmState newState = currentState;
                this.NotifyOnStateChanged(previousState, newState, errorMessage);
            }
        }

        /// <summary>
        /// Notify only the next state corresponding to the state transition function after accolding its state if this state
        /// is an online state.
        /// </summary>
        /// <param name="previousState"></param>
        /// <param name="newState"></param>
        /// <param name="errorMessage"></param>
        private void NotifyOnStateChanged(DtmState previousState, DtmState newState, string errorMessage)
        {
            string stateBuffer = null;
            try
            {
                // Only the four communication-related states are sent to the frame. All other
                // target states are silently skipped.
                switch (newState)
                {
                    case DtmState.GoingOnline:
                        if (dtmEvents2 != null)
                        {
                            stateBuffer = this.CreateDtmStateBuffer(previousState, newState, errorMessage);
                            dtmEvents2.OnStateChanged(systemTag, stateBuffer);
                        }
                        break;
                    case DtmState.Online:
                        // Entering Online also sends the older IDtmEvents online flag as true.
                        // Entering CommunicationSet sends it as false.
                        if (dtmEvents2 != null)
                        {
                            stateBuffer = this.CreateDtmStateBuffer(previousState, newState, errorMessage);
                            dtmEvents2.OnStateChanged(systemTag, stateBuffer);
                        }
                        dtmEvents.OnOnlineStateChanged(systemTag, true);
                        break;
                    case DtmState.GoingOffline:
                        if (dtmEvents2 != null)
                        {
                            stateBuffer = this.CreateDtmStateBuffer(previousState, newState, errorMessage);
                            dtmEvents2.OnStateChanged(systemTag, stateBuffer);
                        }
                        break;
                    case DtmState.CommunicationSet:
                        if (dtmEvents2 != null)
                        {
                            stateBuffer = this.CreateDtmStateBuffer(previousState, newState, errorMessage);
                            dtmEvents2.OnStateChanged(systemTag, stateBuffer);
                        }
                        dtmEvents.OnOnlineStateChanged(systemTag, false);
                        break;
                    case DtmState.Null:
                    case DtmState.Configured:
                    case DtmState.NewCreated:
                    case DtmState.NewEnabled:
                    case DtmState.ExistingCreated:
                    case DtmState.Running:
                        break;
                    default:
                        break;
                }
            }
            catch (ExecutionEngineException)
            {
                //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
            }
            catch (System.Exception)
            {
                //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
            }
        }

        public void FunctionAskToSave(DtmFunctions function)
        {
            // The function is remembered so that Save can tell whether this save came from an
            // upload and unlock the data set accordingly.
            currentDtmFunctionForSaving = function;
            this.fdtContainer.SaveRequest(systemTag);
        }

        private string CreateDtmStateBuffer(DtmState previousState, DtmState newState, string errorMessage)
        {
            StringBuilder buffer = new StringBuilder();
            KeyValuePair<string, string> nameSpace = new KeyValuePair<string, string>("fdt", "x-schema:FDTDataTypesSchema.xml");
            using (XmlWriter writer = Writing.CreateXmlWriter(false, true, buffer))
            {
                Writing.StartBuffer(writer, "FDT",
                    "x-schema:DTMStateSchema.xml", nameSpace);
                writer.WriteStartElement("DtmStateTransition");

                //<PreviousState string from>
                writer.WriteStartElement("PreviousState");
                // State names are written in lower case. For example, DtmState.GoingOnline becomes
                // "goingonline" and CommunicationSet becomes "communicationset".
                writer.WriteAttributeString("dtmStateMachine", "x-schema:FDTDataTypesSchema.xml", Enum.GetName(typeof(DtmState), previousState).ToLower());
                writer.WriteEndElement();

                //<CurrentState string from>
                writer.WriteStartElement("CurrentState");
                writer.WriteAttributeString("dtmStateMachine", "x-schema:FDTDataTypesSchema.xml", Enum.GetName(typeof(DtmState), newState).ToLower());
                writer.WriteEndElement();

                // The error text must be XML containing a CommunicationError element in the FDT
                // data types namespace. That element is copied into the transition buffer.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    using (XmlReader reader = Reading.CreateXmlReader(errorMessage, true, true, true))
                    {
                        // If no such element is found, ReadToFollowing leaves the reader at the
                        // end, and WriteNode then writes nothing.
                        reader.ReadToFollowing("CommunicationError", "x-schema:FDTDataTypesSchema.xml");
                        writer.WriteNode(reader, false);
                    }
                }
                writer.WriteEndElement();   //DTMStateTransition
                Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        private bool CanLaunchExternalService(string extService)
        {
            // Service names are case sensitive and must match the automaton keys exactly.
            return allowedExtServices.ContainsKeys(currentState, extService);
        }

        private bool CanThrowEvent(string technoEvent)
        {
            return allowedEvents.ContainsKeys(currentState, technoEvent);
        }

        private bool ApplyNewStateFromEvent(string technoEvent)
        {
            bool newStateApplied = false;
            // Checked first, because the indexer would throw for a state and event pair that is
            // not listed.
            if (allowedEvents.ContainsKeys(currentState, technoEvent))
            {
                DtmState newState = allowedEvents[currentState,technoEvent];
                if (newState != currentState)
                {
                    newStateApplied = true;
                    this.currentState = newState;
                }
            }
            return newStateApplied;
        }

        private bool ApplyNewStateFromExtService(string extService)
        {
            bool newStateApplied = false;
            // When the service is not listed for the current state, newState keeps currentState
            // and nothing changes.
            DtmState newState=currentState;
            
            if (allowedExtServices.ContainsKeys(currentState,extService))
            {
                newState = allowedExtServices[currentState, extService];
            }
            if (newState != currentState)
            {
                newStateApplied = true;
                this.currentState = newState;
            }
            return newStateApplied;
        }
        #endregion

        /// <summary>
        /// Pop-up or not if an error is detected. Only dev-warning must be notified by a message box.
        /// </summary>
        /// <exception cref="System.Exception">That wraps the error message depending on the error level.</exception>
        /// <param name="errorLevel"></param>
        /// <param name="errorMessage"></param>
        public void NotifyError(ErrorLevel errorLevel, string errorMessage)
        {
            // Error handling is delegated entirely to the core manager. Whether a popup or
            // exception follows depends on the error level there.
            coreManager.NotifyError(errorLevel, errorMessage);
        }

        #region Generic methods for Dispatching calls to the correct manager
        private FdtDtmInterfaceManager GetExtServiceExecutor(string serviceId)
        {
            FdtDtmInterfaceManager extServiceExecutor = null;
            // Throws instead of returning null. ExecuteExternalService relies on catching
            // KeyNotFoundException to report an unknown service.
            if (extServiceExecutors.ContainsKey(serviceId))
            {
                extServiceExecutor = extServiceExecutors[serviceId];
            }
            else
            {
                throw new KeyNotFoundException("Cannot find the serviceId '" + serviceId + "'.");
            }
            return extServiceExecutor;
        }

        private FdtDtmInterfaceManager GetEventExecutor(string eventId)
        {
            FdtDtmInterfaceManager execManager;
            if (eventExecutors.ContainsKey(eventId))
            {
                execManager = eventExecutors[eventId];
            }
            else
            {
                // OnEvent catches this and reports the event as unsupported.
                throw new KeyNotFoundException("Cannot find eventId '" + eventId + "'.");

            }
            return execManager;
        }

        #endregion

        #region Dtm Interface functions

        #region IDtm2 Members

        /// <summary>
        /// Starts the DTM’s configuration dialog.
        /// </summary>
        /// <remarks>
        /// Retrieve the userLevel, it should never be null because this info is set by the host before this function call.
        /// </remarks>
        /// <param name="userInfo">		
        /// Defines the user\'s level of access handed over by the host as a string with format defined in FDTUserInformationSchema.xsd
        /// </param>
        /// <returns>
        /// Returns true if the message has been accepted, or false if not.
        /// </returns>
        public bool Config(String userInfo)
        {
            // The state check comes first. A rejected Config neither reads the user level nor
            // changes state.
            bool functionAccepted = CanLaunchFunction(DtmFunctions.Config);

            if (functionAccepted)
            {
                using (StringReader stringReader = new StringReader(userInfo))
                {
                    using (XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader))
                    {
                        // userLevel is read only when an FDTUserInformation element is present.
                        // Otherwise it keeps its previous value, possibly null. A null user level
                        // makes SetParameters, ImportStd and ExportStd refuse.
                        if (xmlReader.ReadToFollowing("FDTUserInformation"))
                        {
                            this.userLevel = xmlReader.GetAttribute("userLevel");
                        }
                    }
                }
                functionAccepted = coreManager.Config(userInfo);
                // The move to Configured happens even when coreManager.Config returns false.
                this.ApplyNewStateFromDtmFunction(DtmFunctions.Config);
            }

            return functionAccepted;
        }

        /// <summary>
        /// Sets the DTM in its frame's environment: reads the config file, creates the managers,
        /// loads the architecture layer by reflection and hands its services, its messages and its
        /// UI messaging to the DTM (the wiring PrepareToRelease undoes).
        /// </summary>
        /// <param name="systemTag">The tag the frame gives this DTM instance.</param>
        /// <param name="container">The frame's container of the DTM (IFdtContainer and IDtmEvents).</param>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        /// <exception cref="System.IO.FileNotFoundException">The config file is missing.</exception>
        public bool Environment(string systemTag, IFdtContainer container)
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.Environment);
            if (functionAccepted)
            {
                this.systemTag = systemTag;
                this.fdtContainer = container;
                this.dtmEvents = container as IDtmEvents;
                this.dtmEvents2 = container as IDtmEvents2;
                this.LoadConfigFile();
                Version version;
                FdtDtmVersion fdtVersion = Version.TryParse(this.supportedFdtDtmVersion, out version)
                    ? new FdtDtmVersion(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0))
                    : new FdtDtmVersion(0, 0, 0, 0);
                this.InstanciateManagers(systemTag, container, fdtVersion);
                this.archiLayer = this.LoadAKByReflection();
                functionAccepted = this.archiLayer.Initialize(this, this, systemTag);
                if (functionAccepted)
                {
                    this.servicesProvider = this.archiLayer.GetInternalServicesProvider();
                    this.informationsProvider = this.archiLayer.GetInformationsProvider();
                    this.akMessager = this.archiLayer.GetMessageExecutor();
                    foreach (FdtDtmInterfaceManager manager in this.managers)
                    {
                        manager.SetIntServicesProvider(this.servicesProvider);
                        manager.SetAKMessnger(this.akMessager);
                    }
                    this.archiLayer.ArchitectureUpdated += OnArchitectureUpdated;
                    // The UI messaging is the one service that answers an object: { true, messenger }.
                    object[] messenger = this.servicesProvider.ExecuteInternalService("GetUIMessenger");
                    if ((messenger != null) && (messenger.Length == 2) && true.Equals(messenger[0]))
                    {
                        this.uiMessenger = messenger[1] as IAKUIMessaging;
                        if (this.uiMessenger != null)
                        {
                            this.uiMessenger.DtmSpecificEventOccured += OnEventMessagesOccured;
                        }
                    }
                    this.ApplyNewStateFromDtmFunction(DtmFunctions.Environment);
                }
            }
            return functionAccepted;
        }

        /// <summary>
        /// creates managers.
        /// </summary>
        private void InstanciateManagers(String systemTag, IFdtContainer container, FdtDtmVersion fdtVersion)
        {
            // The core manager is created first and given the versions read from the config file.
            // LoadConfigFile must therefore have run before this.
            this.coreManager = new CoreManager(container, systemTag, fdtVersion,filesManager,this);
            String supportedFdtDtmversion = this.GetSupportedFdtDtmVersion();
            this.coreManager.SetSupportedFdtDtmVersion(supportedFdtDtmversion); 
            this.coreManager.SetSoftwareVersion(this.softwareVersion);
            this.functionManager = new FunctionsManager(container, systemTag, fdtVersion, filesManager, this);
            this.communicationManager = new CommunicationManager(container, systemTag, fdtVersion, filesManager, this);
            this.informationManager = new InformationManager(container, systemTag, fdtVersion, filesManager);
            // The order of this list is the order in which PrepareToRelease detaches services from
            // each manager.
            this.managers = new List<FdtDtmInterfaceManager>(); //this list contains all managers
            this.managers.Add(informationManager);
            this.managers.Add(coreManager); // we need the coreManager to call factories with ReflectionStandard and MasterDtm
            this.managers.Add(functionManager);
            this.managers.Add(communicationManager);
            // Dispatch tables are filled last, because they hold the manager instances created
            // above.
            this.InitEventsServiceExecutor();
        }

        /// <summary>
        /// Notifies a parameter change and a function list change, unless a project load is in progress.
        /// </summary>
        public void OnArchitectureUpdated()
        {
            // ignore the first try, after that the OnArchitectureUpdated is called by AK.
            if (!load)
            {
                this.CallOnParameterChanged();
                this.CallOnFunctionListChanged();
            }
        }

        private void CallOnFunctionListChanged()
        {
            object[] args = new object[] { systemTag};
            // The frame is notified on a separate thread, so the caller does not wait on the
            // frame's callback.
            new Thread(new ParameterizedThreadStart(OnFunctionChanged)).Start(args);
        }

        /// <summary>
        /// notifies the frame that the function list has changed
        /// </summary>
        /// <param name="args"></param>
        private void OnFunctionChanged(object args)
        {
            try
            {
                // The tag is read from the field at the time the thread runs, not from the args
                // passed in.
                dtmEvents.OnFunctionChanged(systemTag);
            }
            catch (ExecutionEngineException)
            {
                //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
            }
            catch (System.Exception)
            {
                //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
            }
        }

        object GetFunctionLocker = new object();
        /// <summary>
        /// Gets the list of DTM functions.
        /// </summary>
        /// Three funcions are allowed :	
        /// 
        /// 	functions		Contains the complete function list of the DTM.
        ///     commFunctions	Contains only the functions of the DTM's communication driver, 
        ///						provided to the host
        ///     appFunctions	Contains only the functions of the DTM which have to be provided 
        ///						as access points in the frame menu.
        /// <param name="operationState">		
        /// An element of type FDTOperationState according to FDTDataTypesSchema.xml with information whether the 
        /// current function list shall be retrieved with respect to the online state.The following information 
        /// defined in FDTDataTypesSchema.xml are valid:
        ///  {Online,Offline,BootupMode,IdentificationMode,DiagnosisMode,OperationMode,AlarmMode}
        /// 
        /// The specific meaning of the operationState is described in table 2 FrameFunctions and DTM functions 
        /// in DTM Environment Overview
        /// </param>
        /// <returns>
        /// A XML block including the list of DTM functions.
        /// </returns>
        public string GetFunctions(string operationState)
        {
            // The lock keeps concurrent frame calls from building the function list at the same
            // time.
            lock (GetFunctionLocker)
            {
                if (CanLaunchFunction(DtmFunctions.GetFunctions))
                {
                    return functionManager.GetFunctions(operationState);
                }
                else
                {
                 // A refused call returns an empty FDT root element instead of an empty string, so
                 // the frame always gets parseable XML.
                 return "<FDT/>";
                }
            }
        }

        /// <summary>
        /// Initializes the DTM ie loads its data set from a DTM template zip archive file(the 'Temporary File Directory' in FDT interface). 
        /// </summary>
        /// <param name="deviceType">		
        /// Full path of the symbolic device type (.dtm file) the DTM is associated to. This information is stored by the FDT 
        /// when creating a project. Each DTM can access a shared folder of the 'Temporary File Directory' processed by the FDT as root folder.
        /// 
        /// sample : 
        ///         ComDTM :  <Temporary File Directory>\F51913CE-49DD-43af-BD16-E12D3E70FAC6\FF4ECC25-6854-4858-BCCA-A340C39C78A6
        ///         DeviceDTM : <Temporary File Directory>\2F13949B-DEC2-4ec1-B7FF-16B6E1F8E612\341C336F-4721-49cc-982E-3E1C4AB350E5
        ///         
        ///         is the RootFolder returned by : CET->SetFrameCallback(SystemTag, treeElement, this)
        /// 
        /// </param>
        /// <returns>
        /// 	return true			The function was carried out.
        ///     return false		The function could be not carried out.
        /// </returns>
        /// <remarks>
        /// It shall not throw any hardware accesses (e.g. for service method InitNew). Creates a new archive object 
        /// based on the FDT template (work area). All parameters shall be initialised with their default values 
        /// including both the GUI and communication part. This function is always called before Save (chap.12.3.1.3)
        /// </remarks>
        public bool InitNew(string deviceType)
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.InitNew);
            if (functionAccepted)
            {
                functionAccepted = coreManager.InitNew(deviceType);
                // The state moves to Running only when the core manager accepts, so a failed
                // InitNew leaves the DTM in NewEnabled and it can be retried.
                if (functionAccepted)
                {
                    this.ApplyNewStateFromDtmFunction(DtmFunctions.InitNew);
                }
            }

            return functionAccepted;
        }

        /// <summary>
        /// Invokes the DTM's and protocol's functions as described in functionCall.
        /// </summary>
        /// Example : Open the protocol specific autoconfiguration dialog.
        /// <param name="invokeId">		
        /// The identifier received through beginning of a function invocation(see IDTMInformation.GetFunctions()).
        /// </param>
        /// <param name="functionCall">		
        /// The description of the function processed to be stored in a master DTM (see DTMFunctionCallSchema.xml).
        /// </param>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
        {
            // The call is forwarded without a state change. InvokeFunctionRequest is a self-loop
            // in every state that allows it.
            if (CanLaunchFunction(DtmFunctions.InvokeFunctionRequest))
            {
                return functionManager.InvokeFunctionRequest(invokeId, functionCall);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Prepares the DTM to be deleted.
        /// </summary>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool PrepareToDelete()
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.PrepareToDelete);
            if (functionAccepted)
            {
                functionAccepted = coreManager.PrepareToDelete();
            }
            // Both automata are applied even when the call was refused. They change nothing then,
            // because the cells are Null outside Configured.
            ApplyNewStateFromDtmFunction(DtmFunctions.PrepareToDelete);
            ApplyNewDataSetStateFromFunction(DtmFunctions.PrepareToDelete);
            return functionAccepted;
        }

        /// <summary>
        /// Prepare the DTM to be released (all resources to be deleted).
        /// </summary>
        /// Normally it follows a ReleaseCommunication. 
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool PrepareToRelease()
        {
            // Serialises release, so two concurrent release calls cannot both detach the
            // architecture layer.
            lock(releaseDTMInProgressLocker)
            {
                bool functionAccepted = CanLaunchFunction(DtmFunctions.PrepareToRelease);
                if (functionAccepted)
                {
                    // Clearing load here means later architecture updates are no longer treated as
                    // part of a project load.
                    load = false;
                    // Unsaved transient changes make the frame save first, before the architecture
                    // layer is released and its data lost.
                    if (coreManager.SaveBeforeRelease)
                    {
                        fdtContainer.SaveRequest(systemTag);
                        coreManager.SaveBeforeRelease = false;
                    }
                    // Release order matters. The layer is released and unsubscribed, then the
                    // managers lose their service providers, and the core manager goes last.
                    archiLayer.PrepareToRelease();
                    archiLayer.ArchitectureUpdated -= OnArchitectureUpdated;
                    archiLayer = null;


                    foreach (FdtDtmInterfaceManager manager in managers)
                    {
                        manager.SetIntServicesProvider(null);
                        manager.SetAKMessnger(null);
                    }

                    coreManager.PrepareToRelease();
                }
				ApplyNewStateFromDtmFunction(DtmFunctions.PrepareToRelease);
				// Set even when the call was refused, so OnParameterChanged stops notifying the
				// frame from here on.
				PrepareToReleaseDone = true;
                return functionAccepted;
            }
        }

        /// <summary>
        /// Prepare the DTM to release the communications.
        /// </summary>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool PrepareToReleaseCommunication()
        {
            // Shares connectionSyncObject with SetCommunication, so a communication cannot be set
            // while it is being released.
            lock (connectionSyncObject)
            {
                bool functionAccepted = CanLaunchFunction(DtmFunctions.PrepareToReleaseCommunication);
                try
                {
                    if (functionAccepted)
                    {
                        // The flag is true only while the manager is releasing and is cleared
                        // below on every path. Other code can check it through
                        // IsInPrepareToReleaseCommunication.
                        isInPrepareToReleaseCommunication = true;
                        functionAccepted = communicationManager.PrepareToReleaseCommunication();
                    }
                    if (functionAccepted)
                    {
                        this.ApplyNewStateFromDtmFunction(DtmFunctions.PrepareToReleaseCommunication);
                    }
                }
                catch (Exception)
                {
                }
                // Any exception from the manager is swallowed. In that case the method returns the
                // acceptance computed before the failure, and the state is not moved.
                isInPrepareToReleaseCommunication = false;
                return functionAccepted;
            }
        }

        public bool IsInPrepareToReleaseCommunication
        {
            get
            {
                return isInPrepareToReleaseCommunication;
            }
        }

        #endregion

        #region JaldeMex.Cet.FrameDtm.ICetDtmCore Members

        public StorageState CurrentStorageState
        {
            get
            {
                return currentStorageState;
            }
            set
            {
                currentStorageState = value;
            }
        }

        /// <summary>
        /// Sets the visibility of the DTM's dialog, which is located in the frame's application space.
        /// </summary>
        /// <param name="enabled">		
        /// The DTM's dialog visibility state.
        /// </param>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool PrivateDialogEnabled(bool enabled)
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.PrivateDialogEnabled);
            if (functionAccepted)
            {
                functionAccepted = functionManager.PrivateDialogEnabled(enabled);
            }
            // Applied unconditionally. The matrix maps PrivateDialogEnabled only to self-loops, so
            // no state is changed.
            ApplyNewStateFromDtmFunction(DtmFunctions.PrivateDialogEnabled);
            return functionAccepted;
        }

        /// <summary>
        /// Releases an existing communication connection. The current FdtCommunication is released
        /// </summary>
        /// Stores the imported configuration of devices behind a communication channel that is imported during
        /// a disconnect operation. This enables monitoring the topology by the DTM after the communication has
        /// been released..
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool ReleaseCommunication()
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.ReleaseCommunication);
            if (functionAccepted)
            {
                functionAccepted = communicationManager.ReleaseCommunication();
            }
            // The move to Configured follows only when the manager released successfully.
            if (functionAccepted)
            {
                this.ApplyNewStateFromDtmFunction(DtmFunctions.ReleaseCommunication);
            }
            return functionAccepted;
        }

        /// <summary>
        /// Sets a new communication channel connected to the DTM into the business logic of the DTM.
        /// </summary>
        /// Releases the existing FdtCommunication, if there is one.
        /// <param name="communication">		
        /// The new communication channel.
        /// </param>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        /// <remarks>
        /// Called on Connect. This function performs this change of state of the protocol by calling the
        /// activateCommunication() method of the protocol layer object after changing the communication
        /// reference and the instance references to the protocol layer objects.
        /// </remarks>
        public bool SetCommunication(IFdtCommunication communication)
        {
            // Serialised with PrepareToReleaseCommunication through connectionSyncObject.
            lock (connectionSyncObject)
            {
                bool functionAccepted = CanLaunchFunction(DtmFunctions.SetCommunication);
                if (functionAccepted)
                {
                    functionAccepted = communicationManager.SetCommunication(communication);
                }
                if (functionAccepted)
                {
                    ApplyNewStateFromDtmFunction(DtmFunctions.SetCommunication);
                    // Once communication is set, going online is started through an internal
                    // service. Its boolean result, when it returns exactly one bool, replaces the
                    // acceptance value.
                    object[] result = servicesProvider.ExecuteInternalService("GoOnlineService");
                    if ((result != null) && (result.Length == 1) && (result[0] is bool))
                    {
                        functionAccepted = (bool)result[0];
                    }
                }
                return functionAccepted;
            }
        }
        #endregion

        #region JaldeMex.Cet.FrameDtm.ICetDtmCore2 Members

        /// <summary>
        /// Set the language identifier.
        /// </summary>
        /// <param name="languageId">		
        /// The ID according to ISO 639 "Codes for the representation of names of languages". 
        /// This ID represents the language the DTM shall display in its dialog window. It shall be taken 
        /// from the frame of information (see FrameDTM chapter 4.2.1.4. 'Application Framework')
        /// </param>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool SetLanguage(int languageId)
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.SetLanguage);
            if (functionAccepted)
            {
                // translating holds OnParameterChanged calls pending while the language is
                // changed. They are sent later by FlushOnParameterChanged.
                translating = true;
                functionAccepted = coreManager.SetLanguage(languageId);
                translating = false;
                // A DTM loaded from storage hands its saved data to the architecture layer only
                // after the language is set, and then ends the project load phase.
                if (isLoaded)
                {
                    archiLayer.SetDataToLoad(dataToLoad);
                }
                load = false;
            }
            return functionAccepted;
        }

        /// <summary>
        /// Returned the Object Version from the DTMEnvironmentSchema, this schema is in the FDT specification
        /// and has no difference with the version ignored.
        /// </summary>
        /// <param name="frameInfo"></param>
        /// <returns></returns>
        private FdtDtmVersion GetFdtVersionFromDTMEnvironmentSchema(string frameInfo)
        {
            // When the FDTVersion element is missing, the version is 0.0.0.0. A missing attribute
            // makes int.Parse throw.
            int major =0, minor=0, release=0, build=0;
            using (XmlReader xmlReader = Shared.CommonTools.CreateXmlReader(true, frameInfo, true, true, true,
                Path.Combine(filesManager.DataFolderAbsolutePath, "./Schemas/Interface_FDT_DTM/FdtDtmSpecification/DTMEnvironmentSchema.xsd")))
            {
                // The prefixed name must match exactly, so a document using a different prefix for
                // the same namespace is not found.
                if (xmlReader.ReadToFollowing("fdtvers:FDTVersion"))
                {
                    major = int.Parse(xmlReader.GetAttribute("major"));
                    minor = int.Parse(xmlReader.GetAttribute("minor"));
                    release = int.Parse(xmlReader.GetAttribute("release"));
                    build = int.Parse(xmlReader.GetAttribute("build"));
                }
            }
            return new FdtDtmVersion(major, minor, release, build);
        }

        /// <summary>
        /// Allows to set another DTM GUI label (e.g. when working with different sub types of TCP/IP interfaces). 
        /// The string may have a max. length of 30 characters using the english language.
        /// </summary>
        /// <param name="systemGuiLabel">		
        /// The new GUILabel.
        /// </param>
        /// <returns>
        /// Returns true if the function has been accepted, or false if not.
        /// </returns>
        public bool SetSystemGuiLabel(string systemGuiLabel)
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.SetSystemGuiLabel);
            if (functionAccepted)
            {
                functionAccepted = functionManager.SetSystemGuiLabel(systemGuiLabel);
            }
            ApplyNewStateFromDtmFunction(DtmFunctions.SetSystemGuiLabel);
            return functionAccepted;
        }
        #endregion

        #region IDtmActiveXInformation Members

        public string GetActiveXGuid(string functionCall)
        {
            string guid = string.Empty;
            // An empty string is returned when the call is refused or no screen is bound to the
            // function id.
            if (CanLaunchFunction(DtmFunctions.GetActiveXGuid))
            {
                // Decode the function call
                HMIFunctionCall hmiFunctionCall = DecodeFunctionCall(functionCall);

                // Calculate the page id using the DTM function identifier
                string pageId;
                if (functionManager.LoadUseOfScreen(hmiFunctionCall.functionId, out pageId))
                {
                    // Call the user DTM to retrieve the GUID
                    guid = GetActiveXGuidForPanel(pageId);
                }
            }
            return guid;
        }

        public string GetActiveXProgId(string functionCall)
        {
            string activeXProgId = string.Empty;

            // Determines whether the calling of GetActiveXProgId is possible or not
            if (CanLaunchFunction(DtmFunctions.GetActiveXProgId))
            {
                // Decode the call for retrieving useful information
                HMIFunctionCall hmiFunctionCall = DecodeFunctionCall(functionCall);

                // Retrieve the identifier of the screen corresponding to wanted function
                string pageId;
                // The same lookup as GetActiveXGuid, but it asks the derived class for a ProgId.
                if (functionManager.LoadUseOfScreen(hmiFunctionCall.functionId, out pageId))
                {
                    // Call the screen provider to retrieve the ActiveX progid for the given screen
                    activeXProgId = GetActiveXProgIdForPanel(pageId);
                }
            }

            return activeXProgId;
        }

        /// <summary>
        /// Decode the non standard FunctionCall created by the Dtm and give out the 2 provided parameters
        /// </summary>
        /// <param name="fdtFunctionCall">Function call to decode</param>
        /// <returns>Decoded function call</returns>
        /// <exception cref="System.Exception">If the given function call is not valid</exception>
        public HMIFunctionCall DecodeFunctionCall(string fdtFunctionCall)
        {
            string functionId = null;
            string operationPhase = null;

            using (XmlReader xmlReader = Shared.CommonTools.CreateXmlReader(true, fdtFunctionCall,
                true, true, true, System.IO.Path.Combine(filesManager.DataFolderAbsolutePath, "./Schemas/Interface_FDT_DTM/FdtDtmSpecification/DTMFunctionCallSchema.xsd")))
            {
                //validate the string with the specified xsd
                while (xmlReader.Read())
                {
                    // Stops at the first FDTFunctionCall element. If there is none, both values
                    // stay null and the HMIFunctionCall carries nulls.
                    if (xmlReader.Name == "FDTFunctionCall")
                    {
                        functionId = xmlReader.GetAttribute("functionId", "x-schema:DTMFunctionsSchema.xml");
                        operationPhase = xmlReader.GetAttribute("operationPhase", "x-schema:FDTOperationPhaseSchema.xml");
                        break;
                    }
                }
            }
            return new HMIFunctionCall(functionId, operationPhase);
        }
        #endregion

        #region IDtmDocumentation Members

        /// <summary>
        /// Retrieves the documentation of the DTM project.
        /// </summary>
        /// <param name="functionCall">		
        /// The string is empty.
        /// </param>
        /// <returns>
        /// Returns the documentation sheet as XML that follows DocumentationSchema.xml.
        /// </returns>
        public string GetDocumentation(string functionCall)
        {
            if (CanLaunchFunction(DtmFunctions.GetDocumentation))
            {
                string dtmID = this.GetDtmID();
                // A DTM with no id still gets a documentation title.
                if (dtmID == null) { dtmID = "My title"; }
                return coreManager.GetDocumentation(dtmID);
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #region IDtmInformation Members

        /// <summary>
        /// Gets information about the DTM (e.g. the communications channels it provides).
        /// </summary>
        /// <returns>
        /// Returns the information if the function has been accepted, or an empty string if not.
        /// </returns>
        public string GetInformation()
        {
            if (CanLaunchFunction(DtmFunctions.GetInformation))
            {
                return coreManager.GetInformation();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Retrieves device identification information, which is available in the DTM.
        /// </summary>
        /// The given identifier identifies the protocol that shall be used to retrieve identification information.
        /// <param name="request">		
        /// An element of type FDTDeviceIdentificationRequest according to FDTDataTypesSchema.xml with information 
        /// about the requested level of information. FDTDeviceIdentificationRequest is defined in XML attribute valuesRequest.
        /// </param>
        /// <param name="protocolId">		
        /// The identifier of the protocol used to retrieve device identification information via DTM assigned to the communication channel(in DTM dictionary).
        /// </param>
        /// <returns>
        /// XML structure providing device identification information, held in the DTM as defined in DTMDeviceIdentificationSchema.xml.
        /// </returns>
        public string GetDeviceIdentificationInformation(string request, string protocolId)
        {
            if (CanLaunchFunction(DtmFunctions.GetDeviceIdentificationInformation))
            {
                return communicationManager.GetDeviceIdentificationInformation(request, protocolId);
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #region Persist Interface Members

        /// <summary>
        /// Returns the class identifier for this component.
        /// </summary>
        /// <param name="pClassID">The CLSID of the component.</param>
        public void GetClassID(out Guid pClassID)
        {
            // Return the Guid : this Guid should uniquely identify the device type you want to add. If not unique you may experience hard to understand problems... 
            // For example, if you have to deal ... with DTM (or child device) applications that are almost identical (same Guid but different behaviors...)
            pClassID = new Guid("3f360919-92e6-4601-9223-d29c26683124");
        }

        /// <summary>
        /// Creates a new item with a set of default properties. The default properties may be initialized from the local variables as well.
        /// </summary>
        /// <remarks>
        /// Implements the IPersistPropertyBag::InitNew method. 
        /// </remarks>
        public void InitNew()
        {
            // A new initialisation clears the released flag, so parameter change notifications are
            // sent again.
            PrepareToReleaseDone = false;
            string appId = this.GetAppId();
            object[] result = this.GetArchiveList();
            // When the derived class gives no archive list, a four-entry default is used. It has
            // no fifth entry, so ValidateAndLaunchDtm never takes the load-permission branch for
            // it.
            if (result == null) 
            {
                result = new object[4];
                result[0] = false;
                result[1] = "data.zip";
                result[2] = false;
                result[3] = string.Empty;
            }
            this.ValidateAndLaunchDtm(result, appId);
        }

        /// <summary>
        /// Loads the properties of a particular item.
        /// </summary>
        /// <param name="pPropBag">IPropertyBag object used to read the persisted properties.</param>
        /// <param name="pErrorLog">IErrorLog object used to report read-error information back to the calling client.</param>
        /// <remarks>
        /// Implements the IPersistPropertyBag::Load method.
        /// </remarks>
        public void Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog)
        {
            PrepareToReleaseDone = false;
            Object savedData = null;
            load = true;

            string appId = this.GetAppId();
            object[] result = this.GetArchiveList();
		    // An archive list with entry 2 true and entry 4 false forbids loading. The DTM is
		    // marked released and moved by OnAbort, and no property is read.
		    if(result != null && result.Length >= 5 && result[2] is bool && ((bool)result[2]) == true 
			    && result[4] is bool && ((bool)result[4]) == false)
		    {
			    load = false;
			    PrepareToReleaseDone = true;
			    this.ApplyNewStateFromDtmFunction(DtmFunctions.OnAbort);
			    return;
		    }
            //initializing the filesManager
            filesManager = new CommonTools.IO.FilesManager(appId,result);
            if (CanLaunchFunction(DtmFunctions.ComLoad))
            {
                // Only a string is accepted as saved data. Anything else, including null, is
                // reported as a fatal error.
                pPropBag.Read(_SAVED_DATA_NAME, out savedData, pErrorLog);
                if (savedData != null && savedData.GetType() == typeof(string))
                {
                    dataToLoad = (string)savedData;
                    isLoaded = true;
                }
                else
                {
                    CoreManager._ThrowError(ErrorLevel.FatalError, "Unable to get saved data.");
                }
                // ComLoad moves Up or Destroyed to ExistingCreated, and the data set to
                // AllDataLoaded when it was Default.
                ApplyNewStateFromDtmFunction(DtmFunctions.ComLoad);
                ApplyNewDataSetStateFromFunction(DtmFunctions.ComLoad);
                CurrentStorageState = StorageState.Persistent;
            }
        }

        /// <summary>
        /// Saves the properties initialised as 'persistent' of a particular item.
        /// </summary>
        /// <param name="pPropBag">IPropertyBag object used to save the attributes.</param>
        /// <param name="fClearDirty">Flag indicating whether to reset the object's dirty state.</param>
        /// <param name="fSaveAllProperties">Flag indicating whether all or only dirty properties are to be persisted.</param>
        /// <remarks>
        /// Implements the IPersistPropertyBag::Save method.
        /// </remarks>
        public void Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties)
        {
            bool changesHaveBeenMade = CanLaunchFunction(DtmFunctions.ComSave);
            // The data set lock is requested before the state check, so it is asked for even when
            // saving is not allowed.
            bool lockDataSet = fdtContainer.LockDataSet(systemTag);

            try
            {
                if (changesHaveBeenMade)
                {
                    if (lockDataSet)
                    {
                        object dataToSave = archiLayer.GetDataToSave();
                        //write before checking the result
                        pPropBag.Write(_SAVED_DATA_NAME, ref dataToSave);

                        // An empty string from the architecture layer means no data set was produced.
                        // Sending OnParameterChanged asks the frame to come back, and the storage
                        // state stays as it was.
                        if ((string)dataToSave == String.Empty)
                        {
                            //no data to write, PB in SD -> try to generate the error
                            this.CallOnParameterChanged();
                        }
                        else
                        {
                            this.ApplyNewStateFromDtmFunction(DtmFunctions.ComSave);
                            CurrentStorageState = StorageState.Persistent;
                            coreManager.SaveBeforeRelease = false;
                            saveRequestNeeded = false;

                            // DataBase saving
                            if (currentDtmFunctionForSaving == DtmFunctions.UploadRequest)
                            {
                                fdtContainer.UnlockDataSet(this.systemTag);
                                currentDtmFunctionForSaving = DtmFunctions.NoDtmFunction;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (lockDataSet)
                {
                    fdtContainer.UnlockDataSet(systemTag);
                }
            }
        }

        #endregion

        #region JaldeMex.Cet.FrameDtm.ICetEventable

        public string ExecuteExternalService(string serviceId, string arguments)
        {
            FdtDtmInterfaceManager execManager = null;
            try
            {
                execManager = GetExtServiceExecutor(serviceId);
            }
            catch (KeyNotFoundException)
            {
                CoreManager._ThrowError(ErrorLevel.Mild, "Cannot get serviceExecutor for'" + serviceId + "' in the current state.");
                return "";
            }

            try
            {
                if (CanLaunchExternalService(serviceId))
                {
                    string resultBuffer = execManager.ExecuteExternalService(serviceId, arguments);
                    // The state is updated only after the manager has run the service.
                    this.ApplyNewStateFromExtService(serviceId);
                    return resultBuffer;
                }
                else
                {
                    CoreManager._ThrowError(ErrorLevel.Mild, "Cannot launch service'" + serviceId + "' in the current state.");
                    return "";
                }
            }
            catch (IndexOutOfRangeException)
            {
                CoreManager._ThrowError(ErrorLevel.Mild, "Cannot get the service or the service executor.");
            }

            return "";
        }
        public object[] ExecuteExternalService(string serviceId, object[] arguments)
        {
            // The result defaults to a single true. It stays like that when the frame does not
            // implement both control interfaces or the service id matches no case.
            object[] res = new object[] { true };
            JaldeMex.Cet.FrameDtm.ICetFrame cetFrame = GetCetFrame();
            ICetControlFrameModification modificationControlCetFrame = cetFrame as ICetControlFrameModification;
            ICetControlFrameComChannelCallback comControlCallBackCetFrame = cetFrame as ICetControlFrameComChannelCallback;

            if ((modificationControlCetFrame != null) && (comControlCallBackCetFrame != null))
            {
                bool isValid = false;
                try
                {
                    switch (serviceId)
                    {
                        case "ValidateModification":
                            //argument type is TypeOfDatasetChange
                            if (arguments[0] is TypeOfDatasetChange)
                            {
                                modificationControlCetFrame.ValidateModification(systemTag, coreManager.GetLastModification((TypeOfDatasetChange)arguments[0]), out isValid);
                            }
                            else
                            {
                                modificationControlCetFrame.ValidateModification(systemTag, coreManager.GetLastModification(), out isValid);
                            }
                            res = new object[] { isValid };
                            break;
                        case "ApplyModification":
                            //argument type is TypeOfDatasetChange
                            if (arguments[0] is TypeOfDatasetChange)
                            {
                                modificationControlCetFrame.ApplyModification(systemTag, coreManager.GetLastModification((TypeOfDatasetChange)arguments[0]), out isValid);
                            }
                            else
                            {
                                modificationControlCetFrame.ApplyModification(systemTag, coreManager.GetLastModification(), out isValid);
                            }
                            res = new object[] { isValid };
                            break;


                        // The result has two entries: the validity flag and the channel
                        // description.
                        case "OnGetCommunicationChannelDescription":
                            string communicationChannelDescription;
                            comControlCallBackCetFrame.OnGetCommunicationChannelDescription(systemTag, out communicationChannelDescription, out isValid);
                            res = new object[] { isValid, communicationChannelDescription };
                            break;

                        case "OnUploadData":
                            try
                            {
                                string data = null;
                                string resXML = null;

                                string requested = arguments[0] as string;
                                comControlCallBackCetFrame.OnUploadData(systemTag, requested, out data, out resXML, out isValid);

                                // The result has three entries: validity, data and the result XML.
                                // If the frame throws, the exception is traced and the default
                                // result of a single true is kept.
                                res = new object[] { isValid, data, resXML };
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("TK::ControlInterfaceRequests.OnUploadData Exception:" + ex.Message);
                            }
                            break;


                        // The case labels are compared exactly.
                        case "OnDownloadData":
                        case "OnDownloadData ":
                            string sent = null;
                            string info = arguments[0] as string;

                            comControlCallBackCetFrame.OnDownloadData(systemTag, info, out sent, out isValid);
                            res = new object[] { isValid, sent };

                            Trace.WriteLine("TK::ControlInterfaceRequests.OnDownloadData:service result:" + res[0]);
                            Trace.WriteLine("TK::ControlInterfaceRequests.OnDownloadData:service result xml:" + res[1]);
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any other failure gives a single false.
                    res = new object[] { false };
                }
            }

            return res;
        }
        
        public void OnEvent(string eventId, string eventsArgs)
        {
            try
            {
                if (CanThrowEvent(eventId))
                {
                    // The executor runs first and the state is applied afterwards. An executor
                    // that throws leaves the state unchanged.
                    GetEventExecutor(eventId).OnEvent(eventId, eventsArgs);
                    ApplyNewStateFromEvent(eventId);
                }
                else
                {
                    CoreManager._ThrowError(ErrorLevel.Mild, "Cannot throw event :'" + eventId + "'");
                }
            }
            catch (KeyNotFoundException)
            {
                CoreManager._ThrowError(ErrorLevel.Mild, "The event '"
                    + eventId + "' is not supported.");
            }
        }

        #endregion

        #region JaldeMex.Cet.FrameDtm.ICetDtmCore methods

        public int SetFrameCallback(String DtmID, ICetFrame frameCallback)
        {
            int ret = informationManager.SetFrameCallback(DtmID, frameCallback);
            string tmpString;
            // The property list is read right after the callback is set and the value is
            // discarded. Only the call itself is needed.
            informationManager.GetProperty("PropertyList", out tmpString);
            return ret;
        }

        public String GetDtmID()
        {
            return informationManager.GetDtmID();
        }

        public ICetFrame GetCetFrame()
        {
            return informationManager.GetCetFrame();
        }

        public int GetProperty(String propID, out String value)
        {
            return informationManager.GetProperty(propID, out value);
        }

        #endregion

        #region JaldeMex.Cet.FrameDtm.ICetPropertyServer

        public int Subscribe(String targetID, String propID, ICetEventable target)
        {
            return informationManager.Subscribe(targetID, propID, target);
        }

        public int Unsubscribe(String targetID, String propID)
        {
            return informationManager.Unsubscribe(targetID, propID);
        }

        public int Event(String sourceID, String eventID, String value)
        {
            return informationManager.Event(sourceID, eventID, value);
        }

        #endregion

        #region IHMIEntryPoint Members

        /// <summary>
        /// returned the implemented IScreenProvider.
        /// </summary>
        /// On this object we can execute OpenScreenInEmbbeddedWindow/OpenScreenInModalWindow and load screen file...
        /// <returns></returns>
        public IScreenProvider GetScreenProvider()
        {
            return functionManager;
        }

        /// <summary>
        /// returned the implemented IFilesManager.
        /// </summary>
        /// On this object we can get path to the Dtm files and the dll folders.
        /// <returns></returns>
        public IFilesManager GetFilesManager()
        {
            return filesManager;
        }
        #endregion

        #region IDtmImportExport Members
        
        /// <summary>
        /// Can be directly called by Frame Or called int the Import methode of Import\Export methode.
        /// </summary>
        /// <returns></returns>
        public IFdtChannelCollection GetChannels()
        {
            bool functionAccepted = CanLaunchFunction(DtmFunctions.GetChannels);
            IFdtChannelCollection channels = null;
            if (functionAccepted)
            {
                channels = communicationManager.GetChannels();
            }
            return channels;
        }
        #endregion


        #region IDtm Members


        /// <summary>
        /// This method is called by the frame if any child parameter of the DTM instance has changed. 
        /// The DTM instance is responsible to evaluate if it is the case or not. 
        /// </summary>
        /// <param name="systemTag"></param>
        public void OnChildParameterChanged(string systemTag)
        {
        }

        /// <summary>
        /// No trace please, OnStackOverlow (SQL - DB...)
        /// </summary>
        /// <param name="systemTag"></param>
        /// <param name="parameter"></param>
        public void OnParameterChanged(string systemTag, string parameter)
        {
        }

        /// <summary>
        /// Called by FDT when ever the DataSet is locked.
        /// </summary>
        /// <param name="systemTag"></param>
        /// <param name="userName"></param>
        public void OnLockDataSet(string systemTag, string userName)
        {
            // The lock state is forwarded to the internal services so that Compare and InitCompare
            // can see it.
            dataSetLockedByFdt = true;
            // must be called because CetException is thrown in Compare/InitCompare if Different Builds in FrameCompare.
            servicesProvider.ExecuteInternalService("OnLockDataSet", dataSetLockedByFdt);
        }

        /// <summary>
        /// Called when ever the DataSet is unlocked by FDT, leave processing by caller after returning!
        /// </summary>
        /// <param name="systemTag"></param>
        /// <param name="userName"></param>
		/// <returns></returns>
        public bool OnUnlockDataSet(string systemTag, string userName)
        {
            dataSetLockedByFdt = false;
            // must be called because CetException is thrown in Compare/InitCompare if Different Builds in FrameCompare.
            servicesProvider.ExecuteInternalService("OnLockDataSet", dataSetLockedByFdt);
            return true;
        }

		/// <summary>
        ///  Cancels one started Upload or Download communication function; function closes the connection over all channels
        /// </summary>
        /// <param name="invokeId"></param>
        /// <returns></returns>
        public bool CancelAction(string invokeId)
        {
            bool functionAccepted = false;
            if (CanLaunchFunction(DtmFunctions.CancelAction))
            {
                // Even when the state allows it, the result stays false.
                functionAccepted = false;
            }
            else
            {
                coreManager.NotifyError(ErrorLevel.FatalError, "CancelAction not allowed, CurrentState :" + currentState.ToString());
            }
            return functionAccepted;
        }

        /// <summary>
        /// Download the corresponding parameters and accolding object\object attributes.
        /// </summary>
        /// <remarks>
        /// Called when right clicking in DTM Explorer to DownLoad a configuration.
        /// Called as well when Downloading from DevBrowser.
        /// In this case it is necessary to examine the <FDTUserInformation> elemnt in the info string to have the user information.
        /// Example  : 
        /// 
        /// Device selected on the frame : 
        ///     
        ///         FDTParameterNodeSelection parameterPath="0%2B-1%2B2%2B0" downloadMode="replace" introduction="" gui="false"
        ///     
        /// FDTUserInformation element is set by the Host only if the node selected is the DevBrowser (Type="deviceBrowser"), or Topologie node (Type="topology")
        /// The info var return only <FDTParameterNodeSelection ...</FDTParameterNodeSelection>
        /// 
        /// Device Selected on the DevBrowser : 
        /// 
        ///          <FDTParameterNodeSelection parameterPath="" downloadMode="replace" introduction="" gui="false">
        ///               <FDTUserInformation userName="Administrateur" userLevel="Administrator" applicationLevel="Operating"/>
        ///           </FDTParameterNodeSelection>
        ///           
        /// parameterPath="" downloadMode="replace" introduction="" gui="false" are Transported only this window, with the FDTUserInformation
        /// 
        /// 
        /// At configuration time, no messages from host arrive; introduction, downloadMode, parameterPath etc... are not needed, we cannot get the
        /// userLevel,userName and application level. With this explaining, no validation is possible for the UserLevel in the Config().
        /// 
        /// </remarks>
        /// <param name="invokeId"></param>
        /// <param name="parameterPath"></param>
        /// <returns></returns>
        public bool DownloadRequest(string invokeId, string parameterPath)
        {
            bool functionAccepted = false;
            if (CanLaunchFunction(DtmFunctions.DownloadRequest))
            {
                functionAccepted = communicationManager.DownloadRequest(invokeId, parameterPath);
            }
            else
            {
                // Downloads are refused outside the communication states, and the refusal is
                // reported as a fatal error.
                coreManager.NotifyError(ErrorLevel.FatalError, "Download not allowed, CurrentState :" + currentState.ToString());
            }
            return functionAccepted;
        }

        /// <summary>
        /// Upload the corresponding parameters and accolding object\object attributes.
        /// </summary>
        /// <remarks>
        /// Only called by GoOnLineService.
        /// return true if the param exist in the path.
        /// parameterpath depend on the dtm object path.
        /// If only want one instance, send [fdtDTMInstanceRef]%2B4%2B0
        /// </remarks>
        /// <param name="invokeId"></param>
        /// <param name="parameterPath">dtmInstanceID"%"number of channel to be ignored(Start Channel)%"number of Channel to be taken</param>
        /// <returns></returns>
        public bool UploadRequest(string invokeId, string parameterPath)
        {
            bool functionAccepted = false;
            // A refused upload returns false without reporting an error, unlike DownloadRequest.
            if (CanLaunchFunction(DtmFunctions.UploadRequest))
            {
                functionAccepted = communicationManager.UploadRequest(invokeId, parameterPath);
            }
            return functionAccepted;
        }
		
        /// <summary>
        /// volatile, because it is set and read from different threads. While it is true,
        /// OnParameterChanged does not notify the frame, so a parameter read is not answered with a
        /// change event.
        /// </summary>
        volatile bool freezeOnParameterChangedEvent = false;
        /// <summary>
        /// Holds the last successfully built buffer. It is returned on any failure and stays empty
        /// until one succeeds.
        /// </summary>
        string lastGetParametersChangedSent = string.Empty;
        /// <summary>
        /// Retrieve (read) the parameters of the DTM and store them into an xml document.
        /// </summary>
        /// <remarks>
        /// If an error occurs, the last successfully built buffer is returned.
        /// </remarks>
        /// <param name="parameterPath">ex: "DTMinstance_ID%startNodeId%NodeCount" if no parameterNode selected, this string is empty</param>
        /// <returns>empty string if not allowed, the last buffer sent if an error occurs</returns>
        public string GetParameters(string parameterPath)
        {
			try
            {
            if (CanLaunchFunction(DtmFunctions.GetParameters))
            {
                // Set before building the buffer and cleared in finally. It is cleared even when
                // an exception leads to the cached buffer.
                freezeOnParameterChangedEvent = true;
                KeyValuePair<string, string> nameSpace = new KeyValuePair<string, string>("fdt", "x-schema:FDTDataTypesSchema.xml");
                StringBuilder buffer = new StringBuilder("");
                using (XmlWriter writer = Shared.CommonTools.CreateXmlWriter(true, buffer))
                {
                    Shared.CommonTools.StartBuffer(writer, "FDT",
                        "x-schema:DTMParameterSchema.xml",nameSpace);
                    // Written as attributes on the root element, for example
                    // dataSetState="validModified" storageState="transient".
                    writer.WriteAttributeString("dataSetState", "x-schema:FDTDataTypesSchema.xml", dataSetStateToString[currentDataSetState]);
                    writer.WriteAttributeString("storageState", "x-schema:FDTDataTypesSchema.xml", storageStateToString[this.CurrentStorageState]);
                    // The core manager's node information decides which connection information is
                    // appended next.
                    string nodeInfo = coreManager.AppendParametersBuffer(writer);
                    this.communicationManager.AppendNeededConnectionInfo(writer, nodeInfo);
                    Shared.CommonTools.CloseBuffer(writer);
                }
                lastGetParametersChangedSent = buffer.ToString();
                return lastGetParametersChangedSent;
            }
            else
            {
                return string.Empty;
            }
            }
			catch (Exception)
			{
				//LastGetParametersChangedSent is the last sent value will be sent when the error will occured.
                return lastGetParametersChangedSent;
			}
            finally
            {
                freezeOnParameterChangedEvent = false;
            }
        }

        /// <summary>
        /// Write the Set parameters sent by host to the corresponding fields.
        /// </summary>
        /// <remarks>
        /// return true if the operation succed.
        /// return false if does not match the specified xsd.
        /// </remarks>
        /// <param name="parameterPath"></param>
        /// <param name="fdtXmlDocument"></param>
        /// <returns></returns>
        public bool SetParameters(string parameterPath, string fdtXmlDocument)
        {
            bool functionAccepted = false;
            if (CanLaunchFunction(DtmFunctions.SetParameters))
            {
                // A null user level (Config not yet received) and the observer level both refuse
                // the write and give false.
                if (userLevel != null && userLevel != USER_LEVEL_OBSERVER)
                {
                    bool onParameterChangedNeeded;
                    functionAccepted = communicationManager.SetParameters(fdtXmlDocument, out onParameterChangedNeeded);
                    // The data set moves even when the manager rejected the document, for example
                    // Default to ValidModified.
                    ApplyNewDataSetStateFromFunction(DtmFunctions.SetParameters);
                    if (onParameterChangedNeeded)
                    {
                        // A real change marks the data as transient and requests a save before
                        // release.
                        this.CallOnParameterChanged();
                        CurrentStorageState = StorageState.Transient;
                        coreManager.SaveBeforeRelease = true;
                    }
                }
                if (!functionAccepted)
                {
                    try
                    {
                        // Every refusal after the state check, including one due to user level, is
                        // reported to the frame as an invalid buffer.
                        dtmEvents.OnErrorMessage(systemTag, "SetParameters : argument buffer is not valid.");
                    }
                    catch (ExecutionEngineException)
                    {
                        //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
                    }
                    catch (System.Exception)
                    {
                        //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
                    }
                }
            }
            return functionAccepted;
        }
        #endregion

        #region IDtmDeviceDescription Members

        /// <summary>
        /// Perfrom a Verify operation of the DTM.
        /// </summary>
        /// <remarks>
        /// Executed only if the DTM is OnLine. All necessary devices  and DTMs shall be auto-detected.
        /// Developed for devices or channels with integrated plug. When verifying the DTM the connected module shall be detected. 
        /// A mismatch shall be displayed in the returned XML structure.
        /// </remarks>
        /// <returns>true if the operation is accepted by FDTFramework.</returns>
        public bool Verify()
        {
            // Verify, InitCompare and ReleaseCompare skip the state check and go straight to the
            // core manager.
            return coreManager.Verify();
        }

        /// <summary>
        /// Initiate a compare operation between two DTM operating on the same device product type
        /// </summary>
        /// <remarks>
        /// Developed for identifying in the frame that there are two DTMs operating on the same device (e.g. serial or USB), 
        /// before comparing their parameters and same FdtCommunication
        /// </remarks>
        /// <param name="toCompareSystemTag">The system tag of the target DTM</param>
        /// <returns>Compare initiated</returns>
        public bool InitCompare(string toCompareSystemTag)
        {
            return coreManager.InitCompare(toCompareSystemTag);
        }

        /// <summary>
        /// Called when the compare operation has ended
        /// </summary>
        /// <returns>Release completed</returns>
        public bool ReleaseCompare()
        {
            return coreManager.ReleaseCompare();
        }

        /// <summary>
        /// Perfrom a Compare operation of the DTM.
        /// </summary>
        /// <returns>true if the operation is accepted by FDTFramework.</returns>
        bool IDtmDiagnosis.Compare()
        {
			// The explicit IDtmDiagnosis version returns a bool from the core manager. The public
			// version returns the online compare XML from the communication manager.
			return coreManager.Compare();
		}

        /// <summary>
        /// Perfrom a Compare operation of the DTM.
        /// </summary>
        /// <returns>the online compare result.</returns>
        public string Compare()
        {
            return communicationManager.OnlineCompare();
        }

        /// <summary>
        /// Perform a diagnostic request of the DTM.
        /// </summary>
        /// <returns>diagnosis status</returns>
        public string GetDeviceStatus()
        {
            return "";
        }

        #endregion

        #region Import/Export methods

        private string GetImportExportFormat(UCOMIStream stream, string operationType, ref string format)
        {
            string res = string.Empty;
            // The default format is used unless the frame's domain reports its own. An empty or
            // null answer falls back to the default.
            format = DEFAULT_IMPORT_EXPORT_FORMAT;

            string domainId = informationManager.GetFdtDomainId();
            if (!string.IsNullOrEmpty(domainId))
            {
                //we have a domainId, so check if the frameis WorkBench
                format = informationManager.GetRemoteInformation(domainId,IMPORT_EXPORT_FORMAT);

            }
            if (string.IsNullOrEmpty(format))
            {
                format = DEFAULT_IMPORT_EXPORT_FORMAT;
            }

            // Only an import reads the stream here. For an export, only format is used and the
            // result is empty.
            if (operationType == "Import")
            {
                res = coreManager.GetImportFormat(stream, ref format);
            }
            return res;
        }
        /// <summary>
        /// Imports a data set from a stream, in the default or in a custom format.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool Import(UCOMIStream stream)
        {
            bool result = false;
            if (stream != null)
            {
                string fileFormat = null;

                string importedData = GetImportExportFormat(stream, "Import", ref fileFormat);
                // The format may be changed by the core manager while the stream is read, so it is
                // compared only after that call.
                if (fileFormat == DEFAULT_IMPORT_EXPORT_FORMAT)
                {
                    result = ImportStd(fileFormat, importedData);
                }
                else
                {
                    result = ImportCustom(fileFormat, importedData);
                }
            }
            return result;
        }

        private bool ImportStd(string fileFormat, string importedData)
        {
            bool result = false;
            bool functionAccepted = CanLaunchFunction(DtmFunctions.ComSave);

            if (userLevel != null && userLevel != USER_LEVEL_OBSERVER)
            {
                // Imported data replaces the architecture layer's data only for a DTM that was not
                // loaded from storage.
                if (functionAccepted && !isLoaded)
                {
                    result = archiLayer.SetDataToLoad(importedData);
                }
            }
            return result;
        }

        private bool ImportCustom(string fileFormat, string dataToImport)
        {
            return coreManager.Import(dataToImport, fileFormat);
        }

        /// <summary>
        /// Exports the current data set of the DTM to a stream in the specified format.
        /// </summary>
        /// <param name="stream">The stream the data are written into.</param>
        /// <returns>true if the stream has been successfully written; otherwise, false.</returns>
        public bool Export(UCOMIStream stream)
        {
            bool result = false;
            if (stream != null)
            {
                string fileFormat = null;

                GetImportExportFormat(stream, "Export", ref fileFormat);
                if (fileFormat == DEFAULT_IMPORT_EXPORT_FORMAT)
                {
                    result = ExportStd(stream);
                }
                else
                {
                    result = ExportCustom(fileFormat, stream);
                }
            }
            return result;
        }

        /// <summary>
        /// Exports the current data set of the DTM to a stream in the FDT PM format
        /// </summary>
        /// <param name="stream">The stream the data are written into.</param>
        /// <returns>true if the stream has been successfully written; otherwise, false.</returns>
        private bool ExportStd(UCOMIStream stream)
        {
            bool result = false;
            
            bool functionAccepted = CanLaunchFunction(DtmFunctions.ComSave);

            if (userLevel != null && userLevel != USER_LEVEL_OBSERVER)
            {
                if (functionAccepted)
                {
                    string dataToSave = archiLayer.GetDataToSave();
                    // Written as UTF-8 bytes. Passing IntPtr.Zero means the number of bytes
                    // written is not returned.
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(dataToSave);
                    stream.Write(data, data.Length, System.IntPtr.Zero);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Exports the current data set of the DTM to a stream in the specified format
        /// </summary>
        /// <param name="fileFormat">The format of the stream.</param>
        /// <param name="stream">The stream the data are written into.</param>
        /// <returns>true if the stream has been successfully written; otherwise, false.</returns>
        private bool ExportCustom(string fileFormat, UCOMIStream stream)
        {
            return coreManager.Export(stream, fileFormat);
        }

        #endregion

        #region IDtmSingleInstanceDataAccess Members

        public bool StartApplication(string invokeId, string functionCall, string windowTitle)
        {
            bool res = false;

            using (StringReader reader = new StringReader(functionCall))
            using (XmlReader xmlReader = XmlReader.Create(reader))
            {
                // Acceptance only requires an FDTFunctionCall element to be present. The manager's
                // own outcome is not reflected in the result.
                if (xmlReader.ReadToFollowing("FDTFunctionCall"))
                {
                    res = true;
                    this.functionManager.StartApplication(invokeId, functionCall, windowTitle);
                }
            }

            return res;
        }

        public bool ExitApplication(string invokeId)
        {
            return this.functionManager.ExitApplication(invokeId);
        }

        #endregion

        #region IDtmConcurrentFdtDataAccess Members

        public bool CancelRequest(string invokeId)
        {
            return true;
        }

        #endregion

        #region IDtmSingleDeviceDataAccess Members

        public void ItemListRequest(string invokeId)
        {
            // The answer is sent on a separate thread, so the frame receives OnItemListResponse
            // after this call returns.
            System.Threading.Thread th = new System.Threading.Thread(ItemListResponse);
            th.Start(invokeId);
        }

        private void ItemListResponse(object invokeId)
        {
            // Always an empty item list. This needs the container to implement
            // IDtmSingleDeviceDataAccessEvents, otherwise the cast throws on the worker thread.
            string itemListResponseXml = "<FDT xmlns=\"x-schema:DTMItemListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmItemInfoList/></FDT>";

            ((IDtmSingleDeviceDataAccessEvents)this.fdtContainer).OnItemListResponse((string)invokeId, itemListResponseXml);
        }


        public void ReadRequest(string invokeId, string itemSelectionList)
        {
        }

        public void WriteRequest(string invokeId, string itemList)
        {
        }

        #endregion

        #region IDtmSingleInstanceDataAccess methods
        public string GetItemList()
        {
            // The empty list is kept when the service returns nothing. A non-string first entry
            // gives null through the as cast.
            string itemListResponseXml = "<FDT xmlns=\"x-schema:DTMItemListSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmItemInfoList/></FDT>";
            object[] result = this.servicesProvider.ExecuteInternalService("ManageItemListService", new object[] { "Get" });
            if ((result != null) && (result.Length > 0))
            {
                itemListResponseXml = result[0] as string;
            }
            return itemListResponseXml;
        }

        public string Read(string itemSelectionList)
        {
            string itemListResponseXml = string.Empty;
            object[] result = this.servicesProvider.ExecuteInternalService("ManageItemListService", new object[] { "Read" });
            if ((result != null) && (result.Length > 0))
            {
                itemListResponseXml = result[0] as string;
            }
            return itemListResponseXml;
        }

        public string Write(string itemList)
        {
            string itemListResponseXml = string.Empty;
            object[] result = this.servicesProvider.ExecuteInternalService("ManageItemListService", new object[] { "Write", itemList });
            if ((result != null) && (result.Length > 0))
            {
                itemListResponseXml = result[0] as string;
            }
            return itemListResponseXml;
        }
        #endregion

        /// <summary>
        /// Set when a change notification had to wait for an upload or translation to end.
        /// </summary>
        bool pendingOnParameterChanged = false;

        /// <summary>
        /// Sends a pending OnParameterChanged, or one required because data have to be saved before release.
        /// </summary>
        public void FlushOnParameterChanged()
        {
            // Also flushes when a save before release is due, so the frame hears about unsaved
            // changes even without a pending call.
            if (pendingOnParameterChanged || coreManager.SaveBeforeRelease)
            {
                CallOnParameterChanged();
                pendingOnParameterChanged = false;
            }
        }

        /// <summary>
        /// To call to send a OnParameterChanged, do not call onParameterChanged if an upload or a translation
        /// is running, the call is then kept pending.
        /// </summary>
        public void CallOnParameterChanged()
        {
            // Calls made during an upload or a translation are held and sent later by
            // FlushOnParameterChanged.
            if (!uploading && !translating)
            {
                OnParameterChanged();
            }
            else
            {
                pendingOnParameterChanged = true;
            }
        }

        /// <summary>
        /// Call onParameterChanged() of the dtm, WARNING : Never call this function directly 
        /// to send a onParameterChanged, use the CallOnParameterChanged() method instead
        /// </summary>
        private void OnParameterChanged()
        {
            // Suppressed while GetParameters is building its buffer and in states where the event
            // is not allowed. Unlike CallOnParameterChanged, it does not leave such calls pending.
            if (!freezeOnParameterChangedEvent && CanThrowEvent("OnParameterChanged"))
            {
                try//global handling of COM exceptions CET (connecion with Host is lost)
                {
                    // Nothing is sent after release, because the frame may already have dropped
                    // this DTM.
                    if (PrepareToReleaseDone)
                    {
                        //Avoid the error OnParameterChanged if PrepareToRelease is done.
                        return;
                    }
                    dtmEvents.OnParameterChanged(systemTag, string.Empty);
                    // A change to data not yet saved means it must be saved before release.
                    if (this.CurrentStorageState == StorageState.Transient)
                    {
                        coreManager.SaveBeforeRelease = true;
                    }
                }
                catch (ExecutionEngineException)
                {
                    //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
                }
                catch (System.Exception)
                {
                    //We pass because the dtm may be destroyed while doing this (at app exit), and we do not want a popup since we do not care of the reason why the call failed
                }
            }
        }


        /// <summary>
        /// perfoms a getInstanceData() on the configuration service of the AK Core.
        /// </summary>
        /// <returns></returns>
        public string GetDataToCompare()
        {
            return servicesProvider.ExecuteInternalService("GetInstanceData", string.Empty);
        }

        public bool CompareData(string dataToCompare)
        {
            bool isEquals = false;
            string res = this.servicesProvider.ExecuteInternalService("CompareInstanceData", string.Empty);
            if (res != null)
            {
                // A result that is not "true" or "false" (in any case) leaves isEquals false.
                bool.TryParse(res, out isEquals);
            }
            return isEquals;
        }

        public void OnAbort(string communicationReference)
        {
        }

        public void OnConnectResponse(string invokeId, string response)
        {
        }

        public void OnDisconnectResponse(string invokeId, string response)
        {
        }

        public void OnTransactionResponse(string invokeId, string response)
        {
        }

        #region IUIMessaging, INoComUIMessaging Members

        public void RegisterNoComUICallbackMessaging(INoComUICallBackMessaging noComUICallBackMessaging)
        {
            lock (listLockObj)
            {
                // Registering the same id twice keeps the first messenger.
                if (!(uiCallbackNoComMessengerList.ContainsKey(noComUICallBackMessaging.Id)))
                {
                    uiCallbackNoComMessengerList.Add(noComUICallBackMessaging.Id, noComUICallBackMessaging);
                }
                
            }
        }

        public void UnregisterNoComUICallbackMessaging(INoComUICallBackMessaging noComUICallBackMessaging)
        {
            lock (listLockObj)
            {
                if (uiCallbackNoComMessengerList.ContainsKey(noComUICallBackMessaging.Id))
                {
                    uiCallbackNoComMessengerList.Remove(noComUICallBackMessaging.Id);
                }
               
            }
        }

        private void OnEventMessagesOccured(UiEventMessage[] eventMessages)
        {
        
            Dictionary<string, INoComUICallBackMessaging> uiCallbackNoComMessengerListCopy=null;
            lock (listLockObj)
            {
                 // The listeners are called from a copy, outside the lock. This way a listener can
                 // register or unregister without deadlocking.
                 uiCallbackNoComMessengerListCopy = new Dictionary<string, INoComUICallBackMessaging>(uiCallbackNoComMessengerList);
            }
            if((uiCallbackNoComMessengerListCopy != null) && (uiCallbackNoComMessengerListCopy.Count > 0))
            {
                foreach(KeyValuePair<string, INoComUICallBackMessaging> item in uiCallbackNoComMessengerListCopy)
                {
                    bool containsKey = false;
                    lock (listLockObj)
                    {
                        // Each listener is checked again under the lock, so one removed after the
                        // copy was taken is skipped.
                        if ((item.Key != null) && (uiCallbackNoComMessengerList.ContainsKey(item.Key)))
                        {
                            containsKey = true;
                        }

                    }
                    if (containsKey && (item.Value != null))
                    {
                        item.Value.DtmNoComEventOccured(eventMessages);
                    }
                }
            }
            
        }

        
        //This function is used by FDT if MultiSelect 
        public IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests)
        {
            return this.uiMessenger.BeginSendMessages(requests, null, null);
        }

        //This function is used by FDT if MultiSelect && progress
        public UiResponseMessage[] SendNoComMessages(UiRequestMessage[] requests)
        {
            return this.uiMessenger.SendMessages(requests);
        }

        //This function is used for MultiSelect && progress
        public IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests, object progress,bool callbackSendCompleteIsNeeded, object asyncState)
        {
            AsyncCallback completeCallback = null;
            if (callbackSendCompleteIsNeeded)
            {
                // The completion callback is attached only when asked for. Otherwise the response
                // is collected through EndSendNoComMessages.
                completeCallback= new AsyncCallback(NotifyWhenNoCOMAsyncMessageExecutionFinish);
            }
            return this.uiMessenger.BeginSendMessages(requests, completeCallback, asyncState);
        }


        public UiResponseMessage[] EndSendNoComMessages(IAsyncResult asyncResult)
        {
            return this.uiMessenger.EndSendMessages(asyncResult);
        }

        private void NotifyWhenNoCOMAsyncMessageExecutionFinish(IAsyncResult asyncResult)
        {
            if(asyncResult!=null)
            {
                CustomAsyncResult result = (CustomAsyncResult)asyncResult;
                try
                {
                    UiResponseMessage[] responses = (UiResponseMessage[])result.Result;

                    // asyncState is expected to be the progress indicator string. Any cast failure
                    // is swallowed by the catch below.
                    string progressIndicator =((string)(asyncResult.AsyncState));

                    UIDtmNoCOMAsyncResponseEvent respEvent = new UIDtmNoCOMAsyncResponseEvent(
                        "NotUse",
                        progressIndicator,
                        responses);

                    // Unlike OnEventMessagesOccured, this walks the live dictionary without
                    // listLockObj.
                    foreach(var item in this.uiCallbackNoComMessengerList)
                    {
                        if (item.Value != null)
                        {
                            item.Value.DtmAsynchronousResponseOccured(respEvent);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

        }


        #endregion

        //Note: lock avec un double lock !! pourquoi ? ComReleed et ComCloase sont appellées en même temps, 
        //on risque archiLayer diposé alors qu'il faut encore des données d'archi layer.
        object connectionSyncObject = new object();

        object listLockObj = new object();



        #region ZallanexPrivateControlInterface.Interop.ICetControlDtmCore Members

        /// <summary>
        /// ser l'archi layer pour récup des datas modifié
        /// </summary>
        /// <param name="pbstrXmlModification"></param>
        /// <param name="pbRet"></param>
        public void GetLastModification(out string pbstrXmlModification, out bool pbRet)
        {
            pbstrXmlModification = coreManager.GetLastModification();
            pbRet = true;
        }

        /// <summary>
        /// Frame
        /// </summary>
        /// <param name="bstrSystemTag"></param>
        /// <param name="bstrXmlModification"></param>
        /// <param name="pbRet"></param>
        public void OnChildValidateModification(string bstrSystemTag, string bstrXmlModification, out bool pbRet)
        {
            pbRet = false;
        }

        /// <summary>
        /// Dit-on recupérer des informations supplémentaire provenant de l'ARchitecture Layer pour le compare par exemple
        /// </summary>
        /// <param name="bstrParameterPath"></param>
        /// <param name="pbstrXmlControlParameter"></param>
        /// <param name="pbRet"></param>
        public void GetControlParameters(string bstrParameterPath, out string pbstrXmlControlParameter, out bool pbRet)
        {
            pbstrXmlControlParameter = servicesProvider.ExecuteInternalService("GetControlParameters", string.Empty);
            pbRet = true;
        }

        /// <summary>
        /// Same
        /// </summary>
        /// <param name="bstrXmlControlParameter"></param>
        /// <param name="pbRet"></param>

        public void SetControlParameters(string bstrXmlControlParameter, out bool pbRet)
        {
            servicesProvider.ExecuteInternalService("SetControlParameters", bstrXmlControlParameter);
            pbRet = true;
        }

        #endregion

        #region ZallanexPrivateControlInterface.Interop.ICetControlDtmInformation Members


        public void GetControlInterfaceDescription(out string pbstrXmlControlInterfaceDescription, out bool pbRet)
        {
            pbRet = false;
            pbstrXmlControlInterfaceDescription = string.Empty;
            object[] res = servicesProvider.ExecuteInternalService("CetControlInterfaceDescription", new object[] { "CetControlInterfaceDescription" });
            if((res != null) && (res.Length > 0))
            {
                pbstrXmlControlInterfaceDescription = res[0] as string;
                pbRet = true;
            }
        }

        #endregion


        #region ICetControlDtmProfile Members

        /// <summary>
        /// On FDT1.2, like the distributed version, tis fonction is not used, GetArchiLayer() is though called to know the Profile activated by AutoDetect
        /// </summary>
        /// <param name="pbstrXmlActiveProfile"></param>
        /// <param name="pbRet"></param>
        public void GetActiveProfile(out string pbstrXmlActiveProfile, out bool pbRet)
        {
            pbRet = false;
            pbstrXmlActiveProfile = string.Empty;
            object[] res = servicesProvider.ExecuteInternalService("CetControlDtmProfile", new object[] { "GetActiveProfile" });
            if ((res != null) && (res.Length > 0))
            {
                pbstrXmlActiveProfile = res[0] as string;
                pbRet = true;
            }
        }

        /// <summary>
        /// On FDT1.2, like the distributed version, tis fonction is not used
        /// </summary>
        /// <param name="pbstrXmlProfileDescription"></param>
        /// <param name="pbRet"></param>
        public void GetProfileDesciption(out string pbstrXmlProfileDescription, out bool pbRet)
        {
            pbRet = false;
            pbstrXmlProfileDescription = string.Empty;
            object[] res = servicesProvider.ExecuteInternalService("CetControlInterfaceDescription", new object[] { "GetProfileDesciption" });
            if ((res != null) && (res.Length > 0))
            {
                pbstrXmlProfileDescription = res[0] as string;
                pbRet = true;
            }
        }

        /// <summary>
        /// On FDT1.2, like the distributed version, tis fonction is not used
        /// </summary>
        /// <param name="bstrXmlActiveProfile"></param>
        /// <param name="pbRet"></param>
        public void SetActiveProfile(string bstrXmlActiveProfile, out bool pbRet)
        {
            pbRet = false;
            object[] res = servicesProvider.ExecuteInternalService("CetControlDtmProfile", new object[] { "SetActiveProfile", bstrXmlActiveProfile });
            if ((res != null) && (res.Length > 0))
            {
                // Only the string "true" counts as success. A boolean true in res[0] does not
                // match.
                if ("true".Equals(res[0]))
                {
                    pbRet = true;
                }
            }
        }

        #endregion

        #region BrowseValidateAndLaunchDtm
        /// <summary>
        /// Checks the third party dlls and launches the DTM, or aborts the launch.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="appId"></param>
        private void ValidateAndLaunchDtm(object[] result, string appId)
        {
            if (IsThirdPartyDllCheckSumValid(appId, result))
            {
                // A five-entry archive list with entry 2 true carries a load permission in entry
                // 4. When that permission is false, the launch is aborted.
                if (result.Length == 5 && result[2] is bool && ((bool)result[2]) == true && result[4] is bool)
                {
                    bool loadConfigurationAllowed = ((bool)result[4]);
                    if (!loadConfigurationAllowed)
                    {
                        AbortDtmLaunch();
                        return;
                    }
                    LaunchDtmFunction(appId, result);
                }
                else
                {
                    LaunchDtmFunction(appId, result);
                }
            }
            else
            {
                AbortDtmLaunch();
            }
        }

        private void AbortDtmLaunch()
        {
            // Aborting ends any project load, marks the DTM as released and moves it by OnAbort.
            // That is a no-op in any state where OnAbort is not listed.
            load = false;
            PrepareToReleaseDone = true;
            ApplyNewStateFromDtmFunction(DtmFunctions.OnAbort);
        }

        private bool IsThirdPartyDllCheckSumValid(string appId, object[] result)
        {
            // filesManager is rebuilt here from the archive list, because the checksum check needs
            // its bin folder.
            filesManager = new CommonTools.IO.FilesManager(appId, result);
            return new ValidateDllCheckSum().ValidateThirdPartyDll(filesManager.BinFolderAbsolutePath); 
        }

        private void LaunchDtmFunction(string appId, object[] result)
        {
            if (CanLaunchFunction(DtmFunctions.ComInitNew))
            {
                // Only ComInitNew is applied here, moving to NewCreated. InitNew and the
                // environment calls must follow to reach Running.
                isLoaded = false;
                ApplyNewStateFromDtmFunction(DtmFunctions.ComInitNew);
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
