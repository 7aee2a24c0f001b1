/*
 * Runs the base key decryption flow under the FirmwareUpdateKeyDecryptionService id and adds no
 * behaviour, so the KeyType argument picks the key file.
 */
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using JetBrains.Annotations;

namespace CommonDtmServices.CyberSecurity
{
public class FirmwareUpdateKeyDecryptionService : BaseKeyDecryptionService
{
private const string ServiceId = "FirmwareUpdateKeyDecryptionService";

public FirmwareUpdateKeyDecryptionService([NotNull] IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
{
}
}
}
