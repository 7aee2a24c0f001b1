using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ATS48PlusServicesCommon;
using ATS48PlusServicesCommon.BaseTransferService;
using CommonDtmFunctions.OfflineFdrTransfer;

namespace Ats48PlusProtocolServices.Download
{
  /// <summary>
  /// Offline updated services for the prm transfer service.
  /// </summary>
  public class Ats48PlusPrmFileTransferService : PrmFileTransferService
  {
    /// <summary>
    /// Created on first use by ConfigurationData; never assign it elsewhere, so the property stays
    /// the only way in.
    /// </summary>
    private ConfigurationDataHandler _configurationData;

    /// <summary>
    /// Constructor for the offline to prm transfer service.
    /// </summary>
    /// <param name="serviceOwner">Service owner for the service.</param>
    public Ats48PlusPrmFileTransferService(IArchitectureElement serviceOwner) : base(serviceOwner)
    {
    }

    private ConfigurationDataHandler ConfigurationData
    {
      get
      {
        // Built lazily because _deviceBrick comes from the base class and the cast to IDeviceBrick
        // is only made when a body is first needed.
        return _configurationData ??
               (_configurationData =
                 new ConfigurationDataHandler((RENLAVO.SysDev.Architecture.IDeviceBrick) _deviceBrick));
      }
    }

    /// <summary>
    /// Prepares the prm file body.
    /// </summary>
    /// <returns>Returns the body as byte array.</returns>
    protected override byte[] PreparePrmFileBody()
    {
      // Stays null when encoding or packaging throws, so callers must treat a null body as a
      // failed package.
      byte[] body = null;
      try
      {
        ConfigurationData.EncodeTheDataToDownload();
        body = ConfigurationData.PrepareConfPackageFile();
      }
      catch (Exception)
      {
        // suppressed intentionally
      }

      return body;
    }
  }
}
