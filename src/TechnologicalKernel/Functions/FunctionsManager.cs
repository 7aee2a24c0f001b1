using CommonTools.IO;
using System.IO;
using System.Xml;
using System;
using Jigfdt.Fdt100;
using System.Drawing;
using TechnologicalKernel.Shared;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using KernelInterfaces.Architecture;
using ApplicationForm = TechnologicalKernel.DtmCore.ApplicationForm;
using TechnologicalKernel.DtmCore;
using System.ComponentModel;

namespace TechnologicalKernel.Functions
{
	#region [FunctionsManager]

	/// <summary>
	/// Class for the Functions micro-service.
	/// </summary>
    internal class FunctionsManager : FdtDtmInterfaceManager, IScreenProvider
	{
		#region [private fields]
		/// <summary>
		/// The data objects of functions.
		/// </summary>
		private IDtmEvents dtmEvents;
		/// <summary>
		/// Null when the container does not implement IFdtActiveX2; OpenScreenModalDlg checks for
		/// that and then returns null.
		/// </summary>
		private IFdtActiveX2 fdtActiveX2;
		/// <summary>
		/// Set by an "as" cast, so it is null when the container lacks IFdtActiveX;
		/// OpenScreenEmbeddedDlg and CloseHMIAsync call it without a check.
		/// </summary>
		private IFdtActiveX fdtActiveX;
		/// <summary>
		/// Null when the container lacks IFdtDialog; OpenScreenMessageDlg calls it without a check.
		/// </summary>
		private IFdtDialog fdtDialog;
		private string guiLabel; //Used for SM TL.
		/// <summary>
		/// Maps functionId to the host invokeId, so only one invocation per functionId can be
		/// pending at a time. Every access is made under a lock on this dictionary.
		/// </summary>
		private readonly Dictionary<string, string/*invokeId*/> invokeFunctionIds;
		private DtmCore.DtmWrapper dtmWrapper; //Used for the new FDT specification 1.2
		private readonly Dictionary<string, Thread> applicationThreads;
		/// <summary>
		/// Not read or written by any of the members below.
		/// </summary>
		private bool notificationInProgess; //Prevent to notify again, when already in progress.

		/// <summary>
		/// List of application windows .
		/// </summary>        
		private readonly Dictionary<string, DtmCore.ApplicationForm> windows;

		#endregion

		#region [public constants]
		/// <summary>
		/// Namespace that must qualify the functionId attribute of FDTFunctionCall, or
		/// ExtractFunctionId finds no id.
		/// </summary>
		public const string NS_FUNCTION_NAMESPACE = "x-schema:DTMFunctionsSchema.xml";
		public const string NS_OPERATION_PHASE_NAMESPACE = "x-schema:FDTOperationPhaseSchema.xml";
		#endregion

		#region [constructor]

		public FunctionsManager(IFdtContainer fdt, string systemTag, FdtDtmVersion fdtVersion, FilesManager filesManagerToUse, 
			DtmCore.DtmWrapper dtmWrapper)
            : base(fdt, systemTag, fdtVersion, filesManagerToUse)
		{
			// Starts as empty rather than null, so the label holds a string before
			// SetSystemGuiLabel is first called.
			this.guiLabel = string.Empty;

			// The container is cast to each optional FDT interface in turn; any cast that fails
			// leaves its field null.
			this.dtmEvents = fdt as IDtmEvents;
			this.fdtActiveX2 = fdt as IFdtActiveX2;
			this.fdtActiveX = fdt as IFdtActiveX;
			this.fdtDialog = fdt as IFdtDialog;
			this.dtmWrapper = dtmWrapper;

			this.invokeFunctionIds = new Dictionary<string, string>();
			this.windows = new Dictionary<string, DtmCore.ApplicationForm>();
			this.applicationThreads = new Dictionary<string, Thread>();

            // The base class converts through this field, so it must be set before any service or
            // event is handled.
            this.fdtDtmDataConvertor = new FunctionsDataConvertor(filesManagerToUse, systemTag);
		}
		#endregion

		#region [Public Methods]		

		#region [FDT interface methods]
		#region [GetFunctions]

        /// <summary>
        /// Gets all available functions of the device depending on operationState.
        /// </summary>
        /// <param name="operationState">IN the current device operation state used to retrieve the corressponding available functions.</param>
        /// <returns>Returns the list of functions as an FDT buffer.</returns>
        public string GetFunctions(string operationState)
		{
            // Packs the single operation state in the shape that FromFdtDtmToPS3 expects for
            // GetFunctionsArgs.
            List<string> parameters = new List<string>(1 /*operationState*/);
            parameters.Add(operationState);
            string functionsDtmArgs = this.fdtDtmDataConvertor.FromFdtDtmToPS3(parameters, FunctionsFormatId.GetFunctionsArgs);

            string functionsResult = string.Empty;
            // When conversion yields null or empty, the internal service is never called and an
            // empty string is returned to the host.
            if (!string.IsNullOrEmpty(functionsDtmArgs))
            {
                string pS3GetServicesRet = this.servicesProvider.ExecuteInternalService("GetFunctions", functionsDtmArgs);

                List<string> @params = new List<string>(1);
                @params.Add(pS3GetServicesRet);
                functionsResult = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(@params, FunctionsFormatId.GetFunctionsRet);
            }

            return functionsResult;
		}
		#endregion

		#region [InvokeFunctionRequest]

        /// <summary>
        /// Requests the invocation of a device function.
        /// </summary>
        /// <param name="invokeId">IN the invocation identifier.</param>
        /// <param name="functionCall">IN the function call as an FDT buffer.</param>
        /// <returns>Returns true if the function was started.</returns>
        public bool InvokeFunctionRequest(string invokeId, string functionCall)
		{
            bool retValue = false;
            // Throws through CoreManager when the buffer has no FDTFunctionCall with a namespaced
            // functionId. Nothing has been registered at that point.
            string functionId = this.ExtractFunctionId(functionCall);

            if (!string.IsNullOrEmpty(functionId))
            {
                // The id must be registered before the service runs, because a FunctionFinished
                // event may arrive before the call returns. A second request for the same
                // functionId throws here, since Dictionary.Add rejects duplicates.
                lock (this.invokeFunctionIds)
                {
                    this.invokeFunctionIds.Add(functionId, invokeId);
                }

                try
                {
                    string invokeFunctionArgs = this.fdtDtmDataConvertor.FromFdtDtmToPS3(FunctionsFormatId.InvokeFunctionRequestArgs, functionCall);
                    string ps3ArgsRet = this.servicesProvider.ExecuteInternalService("InvokeFunctionRequest", invokeFunctionArgs);

                    if (!string.IsNullOrEmpty(ps3ArgsRet))
                    {
                        using (XmlReader xmlReader = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, ps3ArgsRet, true, true, true, Path.Combine(this.filesManager.DataFolderAbsolutePath, @"./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/Internal/App/InvokeFunctionRet.xsd")))
                        {
                            if (xmlReader.ReadToFollowing("InvokeFunctionRequestRet"))
                            {
                                // If the attribute is missing or unparsable, TryParse leaves retValue
                                // false, and the call is then treated as not started.
                                Boolean.TryParse(xmlReader.GetAttribute("started"), out retValue);
                            }
                        }
                    }
                }
                finally
                {
                    // Removes the mapping when the function did not start, so that no stale entry
                    // blocks a later request for the same function.
                    if (!retValue)
                    {
                        lock (this.invokeFunctionIds)
                        {
                            this.invokeFunctionIds.Remove(functionId);
                        }
                    }
                }
            }

            return retValue;
		}

        /// <summary>
        /// Extracts the function id from the function call buffer.
        /// </summary>
        /// <param name="functionCall">IN the function call as an FDT buffer.</param>
        /// <returns>Returns the function id.</returns>
        private string ExtractFunctionId(string functionCall)
		{
            string functionId = null;

            using (XmlReader xmlReader = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, functionCall, true, true, true))
            {
                // Scans to the first FDTFunctionCall node. Only the first match is used.
                while (xmlReader.Read())
                {
                    if (xmlReader.Name == "FDTFunctionCall")
                    {
                        functionId = xmlReader.GetAttribute("functionId", NS_FUNCTION_NAMESPACE);
                        break;
                    }
                }
            }

            if (functionId == null)
            {
                CoreManager._ThrowError(3, "Unable to extract the functionId, from the functionCall buffer.");
            }

            return functionId;
		}
		#endregion
        	
		#region [PrivateDialogEnabled]
        /// <summary>
        /// Controls the HMI master the user interface based on the boolean "enable" parameter.
        /// The Device combines the "enable" parameter with its internal behavior to determine if its HMI shall be enabled.     
        /// </summary>
        /// <param name="enabled">IN Indicates if the HMI must be enabled or not.</param>
        /// <returns>Returns true if the request was take in account.</returns>
        public bool PrivateDialogEnabled(bool enabled)
		{
            // Sends "true" or "false" in lower case, the form that XML boolean text takes.
            string privateDialogEnabledArgs = enabled.ToString(this.defaultCulture).ToLower(this.defaultCulture);           
            string dtmArgs = this.fdtDtmDataConvertor.FromFdtDtmToPS3(FunctionsFormatId.EnablePrivateDialogArgs, privateDialogEnabledArgs);
            string ps3ArgsRet = this.SendInternalService("EnablePrivateDialog", dtmArgs);
            bool retValue = false;
            using (XmlReader xmlReader = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, ps3ArgsRet, true, true, true, Path.Combine(this.filesManager.DataFolderAbsolutePath, @"./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/Internal/App/EnablePrivateDialogRet.xsd")))
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.Name == "EnablePrivateDialogRet")
					{
						// Boolean.Parse throws when "successed" is absent. The attribute name has
						// to match the EnablePrivateDialogRet schema as spelled.
						retValue = Boolean.Parse(xmlReader.GetAttribute("successed"));
                        break;
					}
                }
            }

			return retValue;
		}

		#endregion

		#region [SetSystemGuiLabel]
        /// <summary>
        /// The tools provide this interface function to the device. 
        /// The device publish the user information which identify the tools connected to the device. 
        /// Like the FDT specification, a unique identifier is tied to the physical element which contain the device DTM
        /// </summary>
        /// <param name="systemGuiLabel">IN system label</param>
        /// <returns>Returns true if the request was take in account.</returns>
        public bool SetSystemGuiLabel(string systemGuiLabel)
		{
			// The label is stored before the call, so it is kept even when the service rejects it.
			this.guiLabel = systemGuiLabel;
            string setSystemGuiLabelArgs = this.fdtDtmDataConvertor.FromFdtDtmToPS3(FunctionsFormatId.SetSystemGuiLabelArgs, this.guiLabel);
            string ps3ArgsRet = this.SendInternalService("SetSystemGuiLabel", setSystemGuiLabelArgs);
            bool retValue = false;
            using (XmlReader xmlReader = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, ps3ArgsRet, true, true, true, Path.Combine(this.filesManager.DataFolderAbsolutePath, @"./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/Internal/App/SetSystemGuiLabelRet.xsd")))
            {
                while (xmlReader.Read())
                {
                    // There is no break here, so if several matching elements exist, the last one
                    // decides the result.
                    if (xmlReader.Name == "SetSystemGuiLabelRet")
                    {
                        retValue = Boolean.Parse(xmlReader.GetAttribute("success"));
                    }
                }
            }

            return retValue;
		}

		#endregion
		#endregion		
		
		#region [OnFunctionsListChanged]

		/// <summary>
		/// Runs the host notification on its own thread so that the caller does not wait on the
		/// container.
		/// </summary>
		private void NotifyAsynchronouslyFunctionsListChanged()
		{
			object[] args = new object[] { this.systemTag };
			Thread trd = new Thread(this.OnFunctionChanged);
			trd.Start(args);
		}

		/// <summary>
		/// Notify the list off functionality of this Dtm was changed.
		/// </summary>
		/// <param name="args">A method parameter provided because direct call in a thread is not supported.</param>
		private void OnFunctionChanged(object args)
		{
			// Unpacks the tag so the method fits ParameterizedThreadStart, but the call below uses
			// the field systemTag.
			string tag = (string)((object[])args)[0];			

			try
			{               
                // Failures from the container are swallowed, so a listener that has gone away
                // cannot break the notification.
                this.dtmEvents.OnFunctionChanged(this.systemTag);
			}
			catch (System.ExecutionEngineException)
			{                                                               
			}
			catch (Exception)
			{                                                               
			}
			finally
			{                
			}
		}
		#endregion
		
		#region [OnInvokedFunctionFinished]

		private void NotifyFunctionFinished(string functionFinishedEventArgs)
		{            
            string functionId = null;
            bool success = false;

            using (XmlReader xmlReader = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, functionFinishedEventArgs, true, true, true, Path.Combine(this.filesManager.DataFolderAbsolutePath, @"./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Events/FunctionFinishedArgs.xsd")))
            {
                while (xmlReader.Read())
                {
                    // The attribute names "functionId" and "success" follow the
                    // FunctionFinishedArgs schema. Boolean.Parse throws if "success" is missing.
                    if (xmlReader.Name == "FunctionFinishedArgs")
                    {
                        functionId = xmlReader.GetAttribute("functionId");
                        success = Boolean.Parse(xmlReader.GetAttribute("success"));
                    }
                }
            }

            if (functionId == null)
			{
                CoreManager._ThrowError(2, "Function id of the finished function is null.");
			}			

			// The lock is taken so that InvokeFunctionRequest cannot add or remove an entry while
			// this event is being handled.
			lock (this.invokeFunctionIds)
			{
				try
				{
                    try
                    {
                        if (this.dtmEvents != null)
                            this.dtmEvents.OnInvokedFunctionFinished(this.invokeFunctionIds[functionId], success);
                    }
                    finally
                    {
                        if (this.invokeFunctionIds != null)
                            this.invokeFunctionIds.Remove(functionId);
                    }
				}
				catch (System.ExecutionEngineException)
				{                                                               
				}				
				catch (Exception)
				{
				}
				finally
				{
					
				}
			}
		}
		#endregion	
		#endregion	

		#region [Private Methods]		

		#region [OpenService]

		/// <summary>
		/// Server callback to retreive the GUI of the application service.
		/// </summary>
		/// <param name="serviceId">IN The id of the service.</param>
		/// <returns>Returns the GUI of the application service.</returns>
		private delegate IScreen GetGraphicalScreenDel(string serviceId);
		#endregion

		#region [OpenScreen]
		/// <summary>
		/// Sets the environment on request.
		/// </summary>
		/// <param name="ps3FunctionCall">IN The function call.</param>
		/// <returns>Returns a a return code as buffer.</returns>
		private string OpenScreenModalDlg(string ps3FunctionCall)
		{
            // Converts the internal call into FDT arguments. It returns null when the container
            // offers no IFdtActiveX2.
            string fdtOpenScreenInModalWindowArgs = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(FunctionsFormatId.OpenScreenInModalWindowArgs, ps3FunctionCall);

            string ps3OpenScreenInModalWindowRet = null;
            if (this.fdtActiveX2 != null)
            {
                // The boolean result goes back through the converter as "True" or "False", the
                // output of bool.ToString().
                bool retValue = this.fdtActiveX2.OpenDialogActiveXControlRequest(this.systemTag, fdtOpenScreenInModalWindowArgs);
                ps3OpenScreenInModalWindowRet = this.fdtDtmDataConvertor.FromFdtDtmToPS3(FunctionsFormatId.OpenScreenInModalWindowRet, retValue.ToString());
            }
			return ps3OpenScreenInModalWindowRet;
		}
		
		/// <summary>
		/// Sets the environment on request.
		/// </summary>
		/// <param name="ps3FunctionCall">IN The function call.</param>
		/// <returns>Returns a a return code as buffer.</returns>
		private string OpenScreenEmbeddedDlg(string ps3FunctionCall)
		{
            string fdtOpenScreenInEmbbeddedWindowArgs = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(FunctionsFormatId.OpenScreenInEmbbeddedWindowArgs, ps3FunctionCall);
			
			bool retValue = this.fdtActiveX.OpenActiveXControlRequest(this.systemTag, fdtOpenScreenInEmbbeddedWindowArgs);
			
			return this.fdtDtmDataConvertor.FromFdtDtmToPS3(FunctionsFormatId.OpenScreenInEmbbeddedWindowRet, retValue.ToString());
		}

		/// <summary>
		/// Sets the environment on request.
		/// </summary>
		/// <param name="ps3FunctionCall">IN The function call.</param>
		/// <returns>Returns a a return code as buffer.</returns>
		private string OpenScreenMessageDlg(string ps3FunctionCall)
		{
            string fdtOpenScreenMessageInModalWindowArgs = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(FunctionsFormatId.OpenScreenMessageInModalWindowArgs, ps3FunctionCall);
			
			string retValue = this.fdtDialog.UserDialog(this.systemTag, fdtOpenScreenMessageInModalWindowArgs);
			
			return this.fdtDtmDataConvertor.FromFdtDtmToPS3(FunctionsFormatId.OpenScreenMessageInModalWindowRet, retValue);
		}

		/// <summary>
		/// Loads the use width of screen, who's link with the function.
		/// </summary>
		/// <param name="functionId">IN the function's id</param>
		/// <returns>Returns true if the request was take in account.</returns>
        public bool LoadUseOfScreen(string functionId)
        {
            // Returns false without any screen work when the GetServiceId response is null or
            // empty.
            bool retValue = false;
            //1)Retreive the service id attached to the function
            //Create the request message
            StringBuilder getServiceRequest = new StringBuilder();

            using (XmlWriter xw = TechnologicalKernel.Shared.CommonTools.CreateXmlWriter(true, getServiceRequest))
            {
                xw.WriteStartDocument();
                xw.WriteStartElement("GetServiceIdArgs");
                xw.WriteAttributeString("functionId", functionId);
                xw.WriteEndElement();
                xw.WriteEndDocument();

                xw.Flush();
                xw.Close();
            }

            //send the service request to the services mgr, and receive the service Id
            string getServiceResponse = this.servicesProvider.ExecuteInternalService("GetServiceId", getServiceRequest.ToString());

            string serviceId;

			if (!string.IsNullOrEmpty(getServiceResponse))
			{

				using (XmlReader xr = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, getServiceResponse, true, true, true))
				{
					// If GetServiceIdRet is absent, GetAttribute returns null, and that null
					// serviceId is passed on.
					xr.ReadToFollowing("GetServiceIdRet");
					serviceId = xr.GetAttribute("serviceId");
				}

				//2)Get the callback to the application service screen construction method through the services manager
				//loads the gui in the target container as an hmi
				retValue = this.servicesProvider.GetGraphicalServiceScreen(serviceId);
			}
         

            return retValue;
        }

		/// <summary>
		/// Loads the use width of screen, who's link with the function.
		/// </summary>
		/// <param name="functionId">IN the function's id</param>
		/// <param name="controSize">The size of the controller</param>
		/// <returns>Returns true if the request was take in account.</returns>
        [Obsolete("Use LoadUseOfScreen(string functionId, out string panelId)")]
        public bool LoadUseOfScreen(string functionId, out Size controSize)
        {
            bool retValue = false;
            // This default size is returned whenever the service lookup gives an empty response.
            controSize = new Size(700, 500);

            //1)Retreive the service id attached to the function
            //Create the request message
            StringBuilder getServiceRequest = new StringBuilder();

            using (XmlWriter xw = TechnologicalKernel.Shared.CommonTools.CreateXmlWriter(true, getServiceRequest))
            {
                xw.WriteStartDocument();
                xw.WriteStartElement("GetServiceIdArgs");
                xw.WriteAttributeString("functionId", functionId);
                xw.WriteEndElement();
                xw.WriteEndDocument();

                xw.Flush();
                xw.Close();
            }

            //send the service request to the services mgr, and receive the service Id
            string getServiceResponse = this.servicesProvider.ExecuteInternalService("GetServiceId", getServiceRequest.ToString());

			string serviceId;
			if (!string.IsNullOrEmpty(getServiceResponse))
			{
				using (XmlReader xr = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, getServiceResponse, true, true, true))
				{
					xr.ReadToFollowing("GetServiceIdRet");
					serviceId = xr.GetAttribute("serviceId");
				}

				//2)Get the callback to the application service screen construction method through the services manager
				//loads the gui in the target container as an hmi
				retValue = this.servicesProvider.GetGraphicalServiceScreen(serviceId, out controSize);
			}
          
            return retValue;
        }

        /// <summary>
        /// If the service is linked with a graphical window the method rreturns the graphical panelId
        /// </summary>
        /// <param name="functionId">IN the function's id</param>
        /// <param name="panelId">Out Panel identifier</param>
        /// <returns>Returns true if the request was take in account.</returns>
		/// <summary>
		/// Creates the screen of a panel id through the architecture layer (the GUI manager's
		/// registered panel); null when no panel of that id can be created.
		/// </summary>
		public object CreateScreen(string panelId)
		{
			return this.servicesProvider.CreateGraphicalServiceScreen(panelId);
		}

		public bool LoadUseOfScreen(string functionId, out string panelId)
		{
			panelId = string.Empty;
			
			bool retValue = false;

			//1)Retreive the service id attached to the function
			//Create the request message
			StringBuilder getServiceRequest = new StringBuilder();

			using (XmlWriter xw = TechnologicalKernel.Shared.CommonTools.CreateXmlWriter(true, getServiceRequest))
			{
				xw.WriteStartDocument();
				xw.WriteStartElement("GetServiceIdArgs");
				xw.WriteAttributeString("functionId", functionId);
				xw.WriteEndElement();
				xw.WriteEndDocument();

				xw.Flush();
				xw.Close();
			}

			//send the service request to the services mgr, and receive the service Id
			string getServiceResponse = this.servicesProvider.ExecuteInternalService("GetServiceId", getServiceRequest.ToString());

			string serviceId;
			if (!string.IsNullOrEmpty(getServiceResponse))
			{
				using (XmlReader xr = TechnologicalKernel.Shared.CommonTools.CreateXmlReader(this.filesManager, getServiceResponse, true, true, true))
				{
					xr.ReadToFollowing("GetServiceIdRet");
					serviceId = xr.GetAttribute("serviceId");
					// The panel id is the serviceId itself. It is set before the screen is built,
					// so it is returned even when the build fails.
					panelId = serviceId;

					//2)Get the callback to the application service screen construction method through the services manager
					//loads the gui in the target container as an hmi					
					retValue = this.servicesProvider.GetGraphicalServiceScreen(serviceId);
				}
			}			

			return retValue;
		}
		#endregion

		#endregion	

		#region [Functions in order to support the new FDT 1.2 specifications.]

		#region [ActiveX services.]

		#region [CloseHMI services.]
		/// <summary>
		/// Closing runs on a separate thread and the method returns false at once, so the result
		/// never reports whether the close succeeded.
		/// </summary>
		public bool CloseHMI(string invokeId)
		{
			Thread trd = new Thread(this.CloseHMIAsync);
			trd.Start(invokeId);

			return false;
		}

		private void CloseHMIAsync(object args)
		{
			string invokeId = args as string;

			if (!String.IsNullOrEmpty(invokeId))
			{
				this.fdtActiveX.CloseActiveXControlRequest(invokeId);
			}
		}
		#endregion

		#region [BeforeCloseHMI services.]
		public bool BeforeCloseHMI()
		{
			bool retValue = false;
			//Forward the request to services manager.
			string args = servicesProvider.ExecuteInternalService("CancelActionService", "BeforeCloseHMI");
			
			//Return the response.
			if (!string.IsNullOrEmpty(args))
			{
				// The response must be the plain text "true" or "false". Anything else leaves the
				// result false.
				Boolean.TryParse(args, out retValue);
			}

			return retValue;
		}
		#endregion

		#region [OnHmiRelease services.]
		public void OnHmiRelease(string invokeId)
		{			
			try
			{
                if (this.dtmEvents != null)
                    dtmEvents.OnApplicationClosed(invokeId);
			}
			catch (System.ExecutionEngineException)
			{
				//notifying a closing event is an async method, so if the caller app is closing,
				//an exception will be thrown on the target object, the remote object may not exisit anymore.				                
			}
			catch (Exception)
			{
				//Same remark as above.                
			}
		}

		private void OnHmiReleaseAsync(object args)
		{
			string invokeId = args as string;

			if (!String.IsNullOrEmpty(invokeId))
			{
				dtmEvents.OnApplicationClosed(invokeId);
			}
		}
		#endregion
		#endregion		

		#region [external service call back.]
		public override string ExecuteExternalService(string serviceId, string serviceArgs)
		{
			string serviceresult = null;

			//Identify service.
			if (serviceId.CompareTo("OpenScreenInModalWindow") == 0)
			{
				serviceresult = OpenScreenModalDlg(serviceArgs);
			}
			else if (serviceId.CompareTo("OpenScreenMessageInModalWindow") == 0)
			{
				serviceresult = OpenScreenMessageDlg(serviceArgs);
			}
			else if (serviceId.CompareTo("OpenScreenInEmbbeddedWindow") == 0)
			{
				// This inner check repeats the outer one, so the else branch below never runs.
				if (serviceId.CompareTo("OpenScreenInEmbbeddedWindow") == 0)
				{
					serviceresult = OpenScreenEmbeddedDlg(serviceArgs);
				}
				else
				{
					serviceresult = null;
                    CoreManager._ThrowError(1, "Unknown service : " + serviceId.ToString());
				}
			}

			//return result.
			return serviceresult;
		}
		#endregion

		#region [Event call back.]
		public override void OnEvent(string eventId, string eventArgs)
		{
			//Identify event.
			if (eventId.CompareTo("FunctionsListChanged") == 0)
			{
				// Runs synchronously on the calling thread, even though
				// NotifyAsynchronouslyFunctionsListChanged exists for this purpose.
				this.OnFunctionChanged(new object[] { this.systemTag });
			}
			else if (eventId.CompareTo("FunctionFinished") == 0)
			{
				this.NotifyFunctionFinished(eventArgs);
			}
			else
			{
                // Any event id other than FunctionsListChanged or FunctionFinished is reported as
                // an error.
                CoreManager._ThrowError(1, "Unknow event : " + eventId.ToString());
			}
		}
		#endregion

		#region [StartApplication services.]
		public bool StartApplication(string invokeId, string functionCall, string windowTitle)
		{
			object[] parameters = new object[] { invokeId, functionCall, windowTitle };

			// Runs the OpenNewWindow function on a new thread in order to run application.
			var applicationThread = new Thread(this.StartApplicationAsync);
			applicationThread.Start(parameters);

			// Returns true as soon as the thread starts, before the window exists.
			return true;
		}

		/// <summary>
		/// Open new window to run a fdt application.
		/// </summary>
		/// <param name="parameters">IN parameters.</param>
		private void StartApplicationAsync(object parameters)
		{
			object[] p = (object[])parameters;

			string invokeId = (string)p[0];
			string functionCall = (string)p[1];
			string windowTitle = (string)p[2];

            // When the invokeId already has a window, it is brought to the front from this new
            // thread rather than the thread that owns the form. No second window is created.
            if (this.windows.ContainsKey(invokeId))
            {
                this.windows[invokeId].BringToFront();
            }
            else
            {
                // Create a new window.
                ApplicationForm newWindow = new ApplicationForm();
                this.windows.Add(invokeId, newWindow);
                this.applicationThreads[invokeId] = Thread.CurrentThread;
                newWindow.Text = windowTitle;
                newWindow.FormClosed += new FormClosedEventHandler(OnWindowclosed);
                newWindow.Closing += new CancelEventHandler(newWindow_Closing);

                // Create HMIactiveX.
                HMIActiveX hmi = new HMIActiveX();
                hmi.Init(invokeId, functionCall, this.dtmWrapper);
                newWindow.invokeId = invokeId;
                newWindow.SetEmbeddedHMI(hmi);
                newWindow.Show();
                newWindow.BringToFront();
                // Runs a message loop on this thread, which stays blocked until the form closes.
                // ExitApplication joins this thread.
                Application.Run(newWindow);
            }
		}
		#endregion

		#region [ExitApplication services.]
		public bool ExitApplication(string invokeId)
		{
			bool retValue = false;
			ApplicationForm appForm = null;

			//Check if the window already exist.
			if (windows.ContainsKey(invokeId))
			{
				appForm = windows[invokeId];

				// The form can refuse to close, and in that case the entry and the thread are left
				// in place.
				if (appForm.CanClose())
				{					
					appForm.CloseApplicationForm();
					// Notifies the host directly, in addition to any FormClosed event that closing
					// the form may raise.
					OnWindowclosed(windows[invokeId], null);
					windows.Remove(invokeId);
					retValue = true;

					// Waits for the message loop of this application to end, unless called from it.
					Thread appThread;
					if (this.applicationThreads.TryGetValue(invokeId, out appThread))
					{
						this.applicationThreads.Remove(invokeId);
						if (appThread != Thread.CurrentThread)
						{
							appThread.Join();
						}
					}
				}
			}

			return retValue;
		}

		private void newWindow_Closing(object sender, CancelEventArgs e)
		{
			ApplicationForm appForm = (ApplicationForm)sender;
			// The closing flag prevents ExitApplication from running again while the form is
			// already closing on its own.
			if (!appForm.closing)
			{
				this.ExitApplication(appForm.invokeId);
			}
		}
		#endregion

		#region [OnApplicationClosed services.]
		private void OnWindowclosed(object sender, FormClosedEventArgs e)
		{
			ApplicationForm appForm = (ApplicationForm)sender;

			try
			{
                if (this.dtmEvents != null)
                    dtmEvents.OnApplicationClosed(appForm.invokeId);
			}
			catch (System.ExecutionEngineException)
			{
				//notifying a closing event is an async method, so if the caller app is closing,
				//an exception will be thrown on the target object, the remote object may not exisit anymore.				                
			}
			catch (Exception)
			{
				//Same remarkas above.                
			}
		}
		#endregion
		#endregion

	}

	#endregion
}
