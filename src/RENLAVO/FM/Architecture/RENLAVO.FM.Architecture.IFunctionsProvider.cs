using System;
using System.Collections.Generic;

using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Services;
using GUILibraryInterfaces.DialogBox;
using GUIManager.Architecture;


namespace RENLAVO.FM.Architecture
{
    /// <summary>
    /// Defines the operations for adding, deleting and query functions models as well as execution a functions.
    /// </summary>
    public interface IFunctionsProvider : IFunctionalPort, IAccessible
    {
        #region methods

        /// <summary>
        /// Changes the functions state
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="functionModelId">function id to change</param>
        /// <param name="attributePath">attribute path  to change</param>
        /// <param name="newState">new state name</param>
        void ChangeFunctionState(string modelId, string functionModelId, string attributePath, string newState);


        /// <summary>
        /// Gets the function state
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="functionModelId">function id to get</param>
        /// <param name="attributePath">attribute path to get</param>
        /// <returns>new state name</returns>
        object GetFunctionState(string modelId, string functionModelId, string attributePath);


        /// <summary>
        /// Returns function list
        /// </summary>
        /// <param name="operationPhase">operation phase used to fiter functions, null or "" if all</param>
        /// <returns>function list as xml string</returns>
        string GetFunctionsList(string operationPhase);


        /// <summary>
        /// Loads the functions model.
        /// </summary>
        /// <param name="modelId">Model identifier.</param>
        /// <param name="functionsModelFilePath">functions functions model path</param>
        /// <param name="dependenciesFilePath">dependencies file path path</param>
        /// <returns>New model  functions model identifier name </returns>
        string LoadFunctionsModelFile(string modelId, string functionsModelFilePath, string dependenciesFilePath);


        /// <summary>
        /// Loads the functions model.
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="moduleId">module id</param>
        /// <param name="functionsModelFilePath">functions functions model buffer</param>
        /// <param name="dependenciesFilePath">dependencies file buffer path</param>
        /// <returns>New model  functions model identifier name </returns>
        string LoadFunctionsModelBuffer(string modelId, string moduleId, string functionsModelFilePath, string dependenciesFilePath);


        /// <summary>
        /// Loads the functions model.
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="functionsModelBuffer">functions functions model buffer</param>
        /// <param name="dependenciesBuffer">dependencies file buffer</param>
        /// <returns>New model  functions model identifier name </returns>
        string LoadFunctionsModelBuffer(string modelId, string functionsModelBuffer, string dependenciesBuffer);


        /// <summary>
        /// Register a service to activate when function is intend to be executed.
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="functionModelId">function id to associate</param>
        /// <param name="serviceId">service id to active</param>
        void RegisterFunctionService(string modelId, string functionModelId, string serviceId);


        /// <summary>
        /// Requests the execution of a functions : call the associated service.
        /// </summary>
        /// <param name="functionDtmId">functions functions model id</param>
        /// <param name="operationPhase">operation phase used to filter functions, 
        /// null or empty string if all functions are requested</param>
        /// <returns>
        /// Null or empty string if no function state change request,
        /// otherwise function ID='newState' pairs
        /// </returns>
        string RequestFunctionExecution(int functionDtmId, string operationPhase);


        /// <summary>
        /// Sets the user profile.
        /// </summary>
        /// <param name="userProfile">user profile identifier value</param>
        void SetUserProfile(string userProfile);


        /// <summary>
        /// Unloads a functions model.
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        void UnloadFunctionsModel(string modelId);


        /// <summary>
        /// Unregister a service given a functions model id
        /// and a function model id.
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="functionModelId">function identifier</param>
        void UnregisterFunctionService(string modelId, string functionModelId);


        /// <summary>
        /// Gets the service id associated with a functions functions model id
        /// </summary>
        /// <param name="functionDtmId">functions functions model id </param>
        /// <returns>service id</returns>
        string GetFunctionService(int functionDtmId);


        #region Functions Enable/Disable
        /// <summary>
        /// Enables the notifications
        /// </summary>
        /// <param name="enabled">True: register dependencies</param>
        void EnableNotifications(bool enabled);


        /// <summary>
        /// Disable all functions
        /// </summary>
        void DisableAllFunctions();


        /// <summary>
        /// Prohibit all functions
        /// </summary>
        void ProhibitAllFunctions();


        /// <summary>
        /// Register functions functions model defining buttons and their GUI used context
        /// </summary>
        /// <param name="modelId">functions  functions model Id</param>
        /// <param name="uiOwner">GUI window used identification</param>
        void RegisterDialogBoxFunctions(string modelId, OwnerUI uiOwner);


        /// <summary>
        /// Unregister functions functions model defining buttons and their GUI used context
        /// </summary>
        /// <param name="modelId">functions functions model id</param>
        /// <param name="uiOwner">GUI window used identification</param>
        void UnregisterDialogBoxFunctions(string modelId, OwnerUI uiOwner);


        /// <summary>
        /// Display a complex dialog box using panelId parameter
        /// </summary>
        /// <param name="panelId">Dialog box panel id.</param>
        /// <param name="userData">Complex list of data regarding the dialog box management.</param>
        /// <returns>complex list of data regarding the dialog box management.</returns>
        object[] DisplayComplexDialogBox(string panelId, params object[] userData);


        /// <summary>
        /// Display a complex dialog box without border using panelId parameter
        /// </summary>
        /// <param name="panelId">Dialog box panel id.</param>
        /// <param name="userData">Complex list of data regarding the dialog box management.</param>
        /// <returns>complex list of data regarding the dialog box management.</returns>
        object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData);


        /// <summary>
        /// Display a message dialog box.
        /// Message, title and buttons are defined by the settings
        /// </summary>
        /// <param name="settings">Settings of message box to display</param>
        /// <param name="textLinesList">Lines of text to display</param>
        /// <returns></returns>
        MsgBt DisplayMessageDialogBox(MsgConf settings, List<string> textLinesList);


        /// <summary>
        /// Displays the safety popup.
        /// </summary>
        /// <param name="safetyParams">The safety parameters.</param>
        /// <returns>result of the pop up dialog.</returns>
        [Obsolete("Use the method object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams)")]
        object[] DisplaySafetyPopup(SafetyParams safetyParams);


        /// <summary>
        /// Displays a file dialog box.
        /// Accepts a FileDialogSettings parameter that contains the customization variables for the FileDialog.
        /// </summary>
        /// <param name="fileDialogSettings">Parameters regarding the file dialog box design.</param>
        /// <returns>file dialog result</returns>
        object[] DisplayFileDialogBox(FileDialogSettings fileDialogSettings);


        /// <summary>
        /// Displays the safety popup.
        /// </summary>
        /// <param name="showBorder">if false the dialog will be displayed without frame, otherwise the dialog will be displayed with the standard frame</param>
        /// <param name="safetyParams">The safety parameters.</param>
        /// <returns>result of the pop up dialog.</returns>
        object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams);


        /// <summary>
        /// Displays the safety popup config.
        /// </summary>
        /// <param name="safetyMessagesSafetyParameter">safety parameters</param>
        /// <param name="ePopupButtonType">type of popup to display</param>
        /// <returns>result of the pop up dialog</returns>
        [Obsolete("Use the method object[] DisplaySafetyPopupParameter(object showBorder, SafetyParams safetyParams, object ePopupButtonType)")]
        object[] DisplaySafetyPopupParameter(object safetyMessagesSafetyParameter, object ePopupButtonType);


        /// <summary>
        /// Displays the safety popup config.
        /// </summary>
        /// <param name="showBorder">if false the dialog will be displayed without frame, if true the dialog will be displayed with the standard frame.</param>
        /// <param name="safetyMessagesSafetyParameter">safety parameters.</param>
        /// <param name="ePopupButtonType">type of popup to display.</param>
        /// <returns>result of the pop up dialog.</returns>
        object[] DisplaySafetyPopupParameter(object showBorder, object safetyMessagesSafetyParameter, object ePopupButtonType);


        /// <summary>
        /// Disables the function.
        /// </summary>
        /// <param name="functionsNames">functions names list</param>
        void DisableFunctions(params string[] functionsNames);


        /// <summary>
        /// Enables the functions / functions list
        /// </summary>
        /// <param name="functionsNames">functions names list</param>
        void EnableFunctions(params string[] functionsNames);


        /// <summary>
        /// Hides the functions.
        /// </summary>
        /// <param name="functionsNames">functions names list</param>
        void HideFunctions(params string[] functionsNames);


        /// <summary>
        /// Shows the functions.
        /// </summary>
        /// <param name="functionsNames">functions names list</param>
        void ShowFunctions(params string[] functionsNames);


        /// <summary>
        /// Suspends all functions
        /// </summary>
        void SuspendAllFunctions();


        /// <summary>
        /// Restore all functions
        /// </summary>
        void RestoreAllFunctions();


        #endregion


        #region Functions executing


        /// <summary>
        /// Execute function passed as parameter in the context of the specified Launcher.
        /// </summary>
        /// <param name="functionId">Requested function Id.</param>
        /// <param name="asynchronousServiceLauncher">Launcher client executing the function.</param>
        /// <returns></returns>
        bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher);


        /// <summary>
        /// Execute function passed as parameter in the context of the specified Launcher.
        /// </summary>
        /// <param name="functionId">Requested function Id.</param>
        /// <param name="asynchronousServiceLauncher">Launcher client executing the function.</param>
        /// <param name="serviceResult">service result.</param>
        /// <returns></returns>
        bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher, out ServiceResult serviceResult);
        #endregion


        #endregion // IFMFunctionsProvider methods        
    }
}
