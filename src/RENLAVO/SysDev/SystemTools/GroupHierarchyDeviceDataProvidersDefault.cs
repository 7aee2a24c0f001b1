/*
 * Serves hierarchy labels for a device and lets callers subscribe to label changes. A label id's
 * first node selects a registered parameters-manager port, and the rest of the path is resolved by
 * that port to an attribute whose string form is the label. Subscriptions go to a manager that
 * keeps one LabelValueChangedDelegatesInterface per label id. Each interface hooks its attribute's
 * ValueChanged event while it has callers and forwards changes with the device id, label id and
 * new text. A tools object gives the nested classes access to the outer GetLabelAttribute and
 * DeviceId.
 */
using System.Collections.Generic;

using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;

using GroupHierarchyTools.Tools;

namespace RENLAVO.SysDev.SystemTools
{
    public class GroupHierarchyDeviceDataProvidersDefault :
    IHierarchyDeviceDataProvider
    {
        #region CONSTANTS
        protected const string                                                 _FunctionNameSubscribeToLabelValueChanged      = "SubscribeToLabelValueChanged";
        protected const string                                                 _FunctionNameUnSubscribeToLabelValueChanged    = "UnSubscribeToLabelValueChanged";

        protected const string                                                 _ParameterNameLabelId                          = "labelId";
        protected const string                                                 _ParameterNameLabelValueChangedDelegate        = "labelValueChangedDelegate";

        protected const string                                                 _ErrorMsgParameterCanNotBeNull                 = "{0}-{1} : parameter \"{2}\" can not be null.";
        protected const string                                                 _ErrorMsgParameterCanNotBeNullOrEmpty          = "{0}-{1} : parameter \"{2}\" can not be null or empty.";
        #endregion

        #region VARIABLES
        private readonly DeviceLabelValueChangedDelegatesManagerTools          deviceLabelValueChangedDelegatesManagerTools;
        private readonly DeviceLabelValueChangedDelegatesManager               deviceLabelValueChangedDelegatesManager;

        /// <summary>
        /// The constructor replaces this empty default with its argument, which may be null.
        /// </summary>
        private readonly string                                                deviceId                            = string.Empty;
        /// <summary>
        /// Keyed by the first node of a label id; see GetLabelAttribute for how the key is
        /// extracted.
        /// </summary>
        private readonly Dictionary<string, IParametersManagerPort>            labelProviders                      = new Dictionary<string, IParametersManagerPort>();
        #endregion
        #region BUILDERS
        public GroupHierarchyDeviceDataProvidersDefault(string myDeviceId)
        {
            deviceId = myDeviceId;
            // The tools object has to exist before the manager, which stores it and passes it to
            // each per-label interface. The tools object only keeps this reference here and calls
            // back into it later.
            deviceLabelValueChangedDelegatesManagerTools                   = new DeviceLabelValueChangedDelegatesManagerTools(this);
            deviceLabelValueChangedDelegatesManager                        = new DeviceLabelValueChangedDelegatesManager(deviceLabelValueChangedDelegatesManagerTools);
        }
        #endregion BUILDERS

        #region DATA - OPERATING
        protected DeviceLabelValueChangedDelegatesManagerTools MyDeviceLabelValueChangedDelegatesManagerTools
        {
            get
            {
                return deviceLabelValueChangedDelegatesManagerTools;
            }
        }

        protected DeviceLabelValueChangedDelegatesManager      MyDeviceLabelValueChangedDelegatesManager
        {
            get
            {
                return deviceLabelValueChangedDelegatesManager;
            }
        }

        /// <summary>
        /// Exposes the same dictionary instance, so subclasses can add or remove ports directly.
        /// </summary>
        protected IDictionary<string, IParametersManagerPort>  LabelProviders                                   { get { return labelProviders; }}
        #endregion DATA - OPERATING

        #region OPERATING
        /// <summary>
        /// Adds a port or replaces the existing one for a sub-device id; the last call for an id
        /// wins. Interfaces created earlier keep the attribute they resolved when they were
        /// created.
        /// </summary>
        public void                                                    AddLabelProvider(string                providerId,
                                                                                        IParametersManagerPort labelProvider)
        {
            if (labelProviders.ContainsKey(providerId))
            {
                labelProviders[providerId]                                 = labelProvider;
            }
            else
            {
                labelProviders.Add(providerId, 
                                   labelProvider);
            }
        }
        #endregion OPERATING

        #region IHierarchyDeviceDataProvider
        /// <summary>
        /// Quietly ignores a null delegate or a null or empty label id. An id that resolves to no
        /// attribute is also dropped by the manager without notice, so the caller gets no sign that
        /// the subscription did not take.
        /// </summary>
        public virtual void SubscribeToLabelValueChanged(string                          labelId,
                                                         HierarchyLabelValueChangedDelegate
                                                                                         labelValueChangedDelegate)
        {
            bool                   isValidParameterLabelId                                 = !string.IsNullOrEmpty(labelId);

            if (labelValueChangedDelegate != null)
            {
                if (isValidParameterLabelId)
                {
                    deviceLabelValueChangedDelegatesManager.AddDelegate(labelId,
                                                                        labelValueChangedDelegate);
                }
            }
            
        }

        /// <summary>
        /// Makes the same silent checks as subscribing. Removing under a label id with no interface
        /// does nothing.
        /// </summary>
        public virtual void UnSubscribeToLabelValueChanged(string                        labelId,
                                                           HierarchyLabelValueChangedDelegate
                                                                                         labelValueChangedDelegate)
        {
            bool                   isValidParameterLabelId                                 = !string.IsNullOrEmpty(labelId);

            if (labelValueChangedDelegate != null)
            {
                if (isValidParameterLabelId)
                {
                    deviceLabelValueChangedDelegatesManager.RemoveDelegate(labelId,
                                                                           labelValueChangedDelegate);
                }
            }
        }

        /// <summary>
        /// Also served to the nested classes through the tools object, so an override changes the
        /// device id reported with each label change.
        /// </summary>
        public virtual string                                       DeviceId
        {
            get
            {
                return deviceId;
            }
        }

        /// <summary>
        /// Null when no registered port matches the first node of labelId or when the port yields a
        /// null attribute; otherwise the attribute's AsString text.
        /// </summary>
        public virtual string                                       GetLabel(string labelId)
        {
            string                 label                           = null;
            IAttribute             labelAttribute                  = GetLabelAttribute(labelId);

            if (labelAttribute != null)
            {
                label                                              = labelAttribute.AsString();
            }

            return label;
        }
        #endregion IHierarchyDeviceDataProvider

        #region TOOLS
        /// <summary>
        /// Splits labelId with ElementPath: the first node is the key into labelProviders, and the
        /// remaining path goes to that port's GetAttribute. Because the method is virtual and the
        /// manager reaches it through the tools object, an override changes both label reads and
        /// subscriptions.
        /// </summary>
        protected virtual IAttribute                                GetLabelAttribute(string labelId)
        {
            IAttribute             labelAttribute                  = null;

            string                 subDeviceId                     = ElementPath._GetFirstNode(labelId);

            if (labelProviders.ContainsKey(subDeviceId))
            {
                IParametersManagerPort
                                   labelProvider                   = labelProviders[subDeviceId];

                string             internalLabelPath               = ElementPath._RemoveFirstNode(labelId);

                labelAttribute                                     = labelProvider.GetAttribute(internalLabelPath);
            }

            return labelAttribute;
        }
        #endregion

        #region RELEASING
        /// <summary>
        /// Unhooks every hooked attribute and drops all subscriptions. Label ports stay registered,
        /// so later subscriptions work again.
        /// </summary>
        public virtual void                                        Release()
        {
            deviceLabelValueChangedDelegatesManager.Release();
        }
        #endregion

        #region INNER TYPES
        #region TOOLS CLASS
        /// <summary>
        /// Adapter that implements both nested ITools interfaces by forwarding each call to the
        /// owning provider.
        /// </summary>
        protected class DeviceLabelValueChangedDelegatesManagerTools :
            GroupHierarchyDeviceDataProvidersDefault.DeviceLabelValueChangedDelegatesManager.ITools,
            GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface.ITools
        {
            private readonly GroupHierarchyDeviceDataProvidersDefault
                                                                   deviceDataProvider;

            public DeviceLabelValueChangedDelegatesManagerTools(GroupHierarchyDeviceDataProvidersDefault myDeviceDataProvider)
            {
                deviceDataProvider                                                 = myDeviceDataProvider;
            }

            public IAttribute                                      GetLabelAttribute(string labelId)
            {
                return                                             deviceDataProvider.GetLabelAttribute(labelId);
            }

            public string                                          DeviceId
            {
                get
                {
                    return                                         deviceDataProvider.DeviceId;
                }
            }
        }
        #endregion TOOLS CLASS

        #region LABEL CHANGED DELEGATES MANAGER
        /// <summary>
        /// Keeps at most one LabelValueChangedDelegatesInterface per label id and removes it once
        /// its last delegate is removed.
        /// </summary>
        protected class DeviceLabelValueChangedDelegatesManager
        {
            #region INTERFACE
            /// <summary>
            /// Adds attribute lookup on top of the interface-level tools; only the manager needs
            /// it, when it creates an interface.
            /// </summary>
            public interface ITools :
            GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface.ITools
            {
                IAttribute                                         GetLabelAttribute(string labelId);
            }
            #endregion INTERFACE
            #region CONSTANTS
            protected const string                                 _FunctionNameDeviceLabelValueChangedDelegatesManager  = "DeviceLabelValueChangedDelegatesManager";
            protected const string                                 _FunctionNameAddDelegate                              = "AddDelegate";
            protected const string                                 _FunctionNameRemoveDelegate                           = "RemoveDelegate";

            protected const string                                 _ParameterNameMyCommonData                            = "myCommonData";
            protected const string                                 _ParameterNameLabelId                                 = "labelId";
            protected const string                                 _ParameterNameHierarchyLabelValueChangedDelegate      = "hierarchyLabelValueChangedDelegate";

            private const string                                   _ErrorMsgParameterCanNotBeNull                        = "{0}-{1} : parameter \"{2}\" can not be null.";
            private const string                                   _ErrorMsgCanNotFindAttributeFromLabelId               = "{0}-{1} : can not find the attribute from the label id \"{2}\" in the device of id \"{3}\".";
            private const string                                   _ErrorMsgDelegateNotRegistered                        = "{0}-{1} : the delegate \"{2}\" for the label id \"{3}\" from the device of id \"{4}\" is not registered.";
            #endregion
            #region VARIABLES
            /// <summary>
            /// Keyed by the exact label id string passed in.
            /// </summary>
            private readonly Dictionary<string, GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface>
                                                                   labelDelegateInterfaces                               = new Dictionary<string, GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface>();
            private readonly ITools                                tools;
            #endregion VARIABLES

            #region BUILDERS
            public DeviceLabelValueChangedDelegatesManager(ITools myTools)
            {
                tools                                              = myTools;
            }
            #endregion BUILDERS

            #region OPERATING
            /// <summary>
            /// Looks the attribute up on every call, even for a known label id, and does nothing
            /// when the lookup returns null. Only the first subscription for an id stores the
            /// attribute, in a new interface.
            /// </summary>
            public void AddDelegate(string                         labelId,
                                    HierarchyLabelValueChangedDelegate
                                                                   hierarchyLabelValueChangedDelegate)
            {
                IAttribute            labelAttribute               = tools.GetLabelAttribute(labelId);

                if (labelAttribute != null)
                {
                    GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface
                                      labelDelegateInterface       = null;

                    if (labelDelegateInterfaces.ContainsKey(labelId))
                    {
                        labelDelegateInterface                     = labelDelegateInterfaces[labelId];
                    }
                    else
                    {
                        labelDelegateInterface                             = new GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface(tools, labelId, labelAttribute);

                        labelDelegateInterfaces.Add(labelId,
                                                    labelDelegateInterface);
                    }

                    labelDelegateInterface.AddDelegate(hierarchyLabelValueChangedDelegate);
                }
            }

            /// <summary>
            /// When the removed delegate was the last one, the interface has already unhooked its
            /// attribute and is dropped here, so the next AddDelegate for that id builds a fresh
            /// interface.
            /// </summary>
            public void RemoveDelegate(string                         labelId,
                                       HierarchyLabelValueChangedDelegate
                                                                      hierarchyLabelValueChangedDelegate)
            {
                if (labelDelegateInterfaces.ContainsKey(labelId))
                {
                    GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface
                                                                   labelDelegateInterface    = labelDelegateInterfaces[labelId];

                    labelDelegateInterface.RemoveDelegate(hierarchyLabelValueChangedDelegate);

                    if (!labelDelegateInterface.HasDelegates)
                    {
                        labelDelegateInterfaces.Remove(labelId);
                    }
                }
            }

            /// <summary>
            /// Releases every interface before clearing, so no attribute keeps a handler pointing
            /// at an interface that has been forgotten.
            /// </summary>
            public void Release()
            {
                foreach (GroupHierarchyDeviceDataProvidersDefault.LabelValueChangedDelegatesInterface labelDelegateInterface in labelDelegateInterfaces.Values)
                {
                    labelDelegateInterface.Release();
                }

                labelDelegateInterfaces.Clear();
            }
            #endregion OPERATING
        }
        #endregion LABEL CHANGED DELEGATES MANAGER

        #region LABEL VALUE CHANGED DELEGATES INTERFACE
        /// <summary>
        /// Bridges one attribute's ValueChanged event to a multicast of hierarchy delegates for a
        /// single label id. The attribute handler is attached only while at least one delegate is
        /// registered.
        /// </summary>
        protected class LabelValueChangedDelegatesInterface
        {
            #region INTERFACE
            /// <summary>
            /// Supplies the device id reported with each change.
            /// </summary>
            public interface ITools
            {
                string                                             DeviceId
                {
                    get;
                }
            }
            #endregion INTERFACE
            #region CONSTANTS
            protected const string                                 _FunctionNameLabelValueChangedDelegatesInterface          = "LabelValueChangedDelegatesInterface";
            protected const string                                 _FunctionNameDestructorLabelValueChangedDelegatesInterface= "~LabelValueChangedDelegatesInterface";
            protected const string                                 _FunctionNameAddDelegate                                  = "AddDelegate";
            protected const string                                 _FunctionNameRemoveDelegate                               = "RemoveDelegate";

            protected const string                                 _ParameterNameMyCommonData                                = "myCommonData";
            protected const string                                 _ParameterNameMyLabelAttribute                            = "myLabelAttribute";

            private const string                                   _ErrorMsgParameterCanNotBeNull                            = "{0}-{1} : parameter \"{2}\" can not be null.";
            private const string                                   _ErrorMsgSomeDelegatesHaveNotBeenUnsubscribed             = "{0}-{1} : some delegates for the label id \"{2}\" from the device of id \"{3}\" have not been unregistered.";
            private const string                                   _ErrorMsgDelegateAlreadyRegistered                        = "{0}-{1} : the delegate \"{2}\" for the label id \"{3}\" from the device of id \"{4}\" is already registered.";
            private const string                                   _ErrorMsgDelegateNotRegistered                            = "{0}-{1} : the delegate \"{2}\" for the label id \"{3}\" from the device of id \"{4}\" is not registered.";
            #endregion
            #region VARIABLES
            private readonly ITools                                tools;

            private readonly string                                labelId = null;
            private readonly IAttribute                            labelAttribute = null;

            /// <summary>
            /// The multicast doubles as the subscription state: null means there are no callers and
            /// no attribute handler is attached.
            /// </summary>
            private event HierarchyLabelValueChangedDelegate       hierarchyLabelValueChanged;

            private readonly List<HierarchyLabelValueChangedDelegate>
                                                                   hierarchyLabelValueChangedDelegates                  = new List<HierarchyLabelValueChangedDelegate>();
            #endregion VARIABLES

            #region BUILDERS
            public LabelValueChangedDelegatesInterface(ITools myTools, string myLabelId, IAttribute myLabelAttribute)
            {
                tools                                              = myTools;

                labelId                                            = myLabelId;
                labelAttribute                                     = myLabelAttribute;
            }

            /// <summary>
            /// Finalizer that unhooks the attribute when delegates are still registered at
            /// collection time.
            /// </summary>
            ~LabelValueChangedDelegatesInterface()
            {
                if (hierarchyLabelValueChanged != null)
                {
                    Release();
                }
            }
            #endregion BUILDERS

            #region OPERATING
            /// <summary>
            /// Repeat calls do nothing, because the first call sets the multicast to null.
            /// </summary>
            public void Release()
            {
                if (hierarchyLabelValueChanged != null)
                {
                    labelAttribute.ValueChanged                    -= AttributeValueChangedHandler;
                    hierarchyLabelValueChanged = null;
                }
            }

            /// <summary>
            /// True exactly when the multicast is non-null.
            /// </summary>
            public bool HasDelegates
            {
                get
                {
                    bool             hasDelegates = false;

                    if (hierarchyLabelValueChanged != null)
                    {
                        hasDelegates                               = true;
                    }

                    return hasDelegates;
                }
            }

            /// <summary>
            /// The handler is attached just before the first delegate is added, so it is never
            /// attached twice. Adding the same delegate twice makes it fire twice per change and
            /// requires two removals.
            /// </summary>
            public void              AddDelegate(HierarchyLabelValueChangedDelegate
                                                                   labelValueChangeDelegate)
            {
                if (labelValueChangeDelegate != null)
                {
                     if (hierarchyLabelValueChanged == null)
                     {
                         labelAttribute.ValueChanged              += AttributeValueChangedHandler;
                     }

                     hierarchyLabelValueChanged                    += labelValueChangeDelegate;
                }
            }

            public void              RemoveDelegate(HierarchyLabelValueChangedDelegate 
                                                                   labelValueChangeDelegate)
            {
                if (labelValueChangeDelegate != null)
                {
                    // Removing a delegate that is not registered leaves the multicast unchanged.
                    hierarchyLabelValueChanged                     -= labelValueChangeDelegate;

                    // Once the last delegate is gone, the handler is detached so the attribute no
                    // longer calls into this interface.
                    if (hierarchyLabelValueChanged == null)
                    {
                        labelAttribute.ValueChanged                -= AttributeValueChangedHandler;
                    }
                }
            }
            #endregion OPERATING
            #region TOOLS
            /// <summary>
            /// Example: one change on a subscribed attribute calls each delegate, in subscription
            /// order, with the device id, the stored label id and attribute.ToString().
            /// </summary>
            protected void AttributeValueChangedHandler(object sender, IAttribute attribute)
            {
                // Guards against the multicast having been set to null by Release or by the last
                // removal.
                if (hierarchyLabelValueChanged != null)
                {
                    hierarchyLabelValueChanged(tools.DeviceId, labelId, attribute.ToString());
                }
            }
            #endregion TOOLS
        }
        #endregion LABEL VALUE CHANGED DELEGATES INTERFACE
        #endregion INNER TYPES
    }
}
