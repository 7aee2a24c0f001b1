/*
 * A polling service that, while a synchronized-state attribute reads "YES", repeatedly asks the
 * subclass for the drive identifier and compares it with the one captured at startup. BeforeRun
 * sets the poll interval, records the initial identifier and looks up the attribute. Each
 * DoOneStep runs the query on a GetDriveIdentifierThread and waits at most m_TimeOutValue ms. An
 * empty or changed identifier sets the protocol manager's timeout flag and stops the loop.
 * Subclasses supply the interval and the identifier query.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace RENLAVO.SysDev.System
{
     public abstract class CheckForDrivePresenceService : AsynchronousServiceLoop
     {
         #region Miscellaneous Manadatory Attributes

         public const string _SERVICE_ID = "CheckForDrivePresence";

         public const int _TIMEOUT = 5000; // in ms

         private const string _SYNCHRO_ON = "YES";

         private const string _SYNCHRONIZED_PARAM_PATH = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

         protected string m_strDriveIdentifier;
         protected readonly SystemDeviceBrick m_systemDevice;

         // This attribute describe the synchronized state of drive
         private IAttribute m_synchronizedAtt;

         #endregion

         #region Properties

         /// <summary>
         /// Needs to be overriden to determine drive presence check interval
         /// </summary>
         public abstract int GetCheckInterval();

         /// <summary>
         /// Needs to be overriden to get a unique drive identifier from drive service
         /// </summary>
         public abstract string GetDriveIdentifier();

         /// <summary>
         /// Get/Set the timeout value for Synchronizing
         /// </summary>
         protected int m_TimeOutValue = _TIMEOUT;
         #endregion

         public CheckForDrivePresenceService(IServiceOwner serviceOwner)
            :base(_SERVICE_ID, serviceOwner)
         {
             // This is null when the owner is not a SystemDeviceBrick, yet BeforeRun and DoOneStep
             // read it directly, so the owner must be one.
             m_systemDevice = serviceOwner as SystemDeviceBrick;
         }

         public override bool BeforeRun(params object[] arguments)
         {
             // The subclass interval becomes the loop's wait between steps.
             ChangeWaitTime(GetCheckInterval());
             m_strDriveIdentifier = GetDriveIdentifier();

             // synchronized param
             m_synchronizedAtt = m_systemDevice.extraDataParametersManager.GetAttribute(_SYNCHRONIZED_PARAM_PATH);
             
             // Reports failure when no starting identifier was obtained or the attribute path is
             // not found.
             return !(string.IsNullOrEmpty(m_strDriveIdentifier) || m_synchronizedAtt == null);
         }

         public override object[] AfterRun(bool interupted, params object[] arguments)
         {
             return new object[] { };
         }

         protected override void DoOneStep()
         {
             // synchronized state
             if (m_synchronizedAtt.AsString() == _SYNCHRO_ON)
             {
                 // get actual drive identifier
                 string strActualDriveIdentifier = null;
                 var svc = new GetDriveIdentifierThread(this);
                 svc.Start();
                 // The result is empty if the query timed out, threw, or itself returned empty.
                 strActualDriveIdentifier = svc.WaitResult(m_TimeOutValue);

                 // Every kind of empty result is treated as the drive being gone.
                 if (string.IsNullOrEmpty(strActualDriveIdentifier))
                 {
                     m_systemDevice.ProtocolManager.SetTimeoutFlag(true); // timeout
                     Stop();
                     return;
                 }

                 // For example, if "A1" was captured at startup and "B2" is read now, the flag is
                 // set and the loop stops.
                 if (strActualDriveIdentifier != m_strDriveIdentifier)
                 {
                     m_systemDevice.ProtocolManager.SetTimeoutFlag(true); // timeout
                     Stop();
                     return;
                 }
             }
         }

        /// <summary>
        /// A thread that lets the drive identifier request be aborted on timeout
        /// </summary>
        internal class GetDriveIdentifierThread
        {
            private delegate string GetDriveIdentifierDelegate();

            private global::System.Threading.Thread m_thread;

            /// <summary>
            /// The delegate is bound to the service's GetDriveIdentifier, so the query runs on the
            /// worker thread.
            /// </summary>
            private GetDriveIdentifierDelegate m_getDriveIdentifier;

            public string DriveIdentifier { get; private set; }

            public GetDriveIdentifierThread(CheckForDrivePresenceService service)
            {
                m_thread = new global::System.Threading.Thread(DoGetDriveIdentifier);

                m_getDriveIdentifier = service.GetDriveIdentifier;

                // Starting at empty means a wait that ends before the thread writes a value
                // returns empty rather than null.
                DriveIdentifier = string.Empty;
            }

            public void Start()
            {
                m_thread.Start();
            }

            public string WaitResult(int timeOut)
            {
                // Join returns false if the thread is still running after timeOut ms; it is then
                // aborted and DriveIdentifier keeps its earlier value.
                if (!m_thread.Join(timeOut))
                {
                    m_thread.Abort();
                }

                return DriveIdentifier;
            }

            public void DoGetDriveIdentifier()
            {
                try
                {
                    DriveIdentifier = m_getDriveIdentifier.Invoke();
                }
                catch
                {
                    // Exceptions map to empty, which DoOneStep treats like a timeout.
                    DriveIdentifier = string.Empty;
                }
            }
        }
     }
 }
