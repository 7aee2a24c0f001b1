/*
 * Extends the topology service so that a switch between standard and expert mode reloads the
 * drive's services module. It does this by adding the module's key to both the unload and load
 * sets before the base applies the update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices.Topology
{
    public class AtsBasicTopologyServices : TopologyService
    {
        #region Private Variables

        private readonly SystemDeviceBrick _systemDevice;

        #endregion
        #region Constructors

        public AtsBasicTopologyServices(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            _systemDevice = serviceOwner as SystemDeviceBrick;
        }
        #endregion

        protected override void BeforeTopologyUpdate(Dictionary<string, string> devicesToBeUnloaded, Dictionary<string, string> devicesToBeLoaded)
        {
            try
            {
                // Puts the same key and module path in both dictionaries. Keys already present are
                // left as they are, and null dictionaries are skipped.
                if (_systemDevice.ModeChangingBetweenStandardAndExpert)
                {
                    if (devicesToBeUnloaded != null && !devicesToBeUnloaded.ContainsKey("DEV#Drive$DEV#Services"))
                    {
                        devicesToBeUnloaded.Add("DEV#Drive$DEV#Services", "data\\AtsBasicDtm.ServiceModule");
                    }

                    if (devicesToBeLoaded != null && !devicesToBeLoaded.ContainsKey("DEV#Drive$DEV#Services"))
                    {
                        devicesToBeLoaded.Add("DEV#Drive$DEV#Services", "data\\AtsBasicDtm.ServiceModule");
                    }
                }
              
                
                // Because the base call sits inside the try, its exceptions are swallowed too, and
                // a null system device skips it entirely.
                base.BeforeTopologyUpdate(devicesToBeUnloaded, devicesToBeLoaded);
            }
            catch (Exception)
            {

            }
        }
        #region Private Methods

        /// <summary>
        /// Strips every brace, so "{AB12}" becomes "AB12"; other characters keep their order.
        /// </summary>
        private string GetModuleName(string attributeValue)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in attributeValue)
            {
                switch (c)
                {
                    case '{':
                    case '}':
                        continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion
    }
}
