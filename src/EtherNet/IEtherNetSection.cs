#region USING DEIFINITION

using System;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using KernelInterfaces.Techno;
using EtherNet.AdvanceEtherNet;

#endregion USING DEIFINITION

namespace EtherNet
{
    /// <summary>
    /// Exposes the header and data buffers of one configuration section.
    /// </summary>
    public interface IEtherNetSection
    {
        /// <summary>
        /// This provides the whole Header buffer
        /// </summary>
        /// <returns></returns>
        Byte[] GetHeader();

        /// <summary>
        /// this provides the sction data buffer
        /// </summary>
        /// <returns></returns>
        Byte[] GetData();
    }


}
