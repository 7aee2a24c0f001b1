/*
 * Runs the base key decryption flow under the ProfilePasswordKeyDecryptionService id and adds no
 * behaviour, so the KeyType argument picks the key file.
 */
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using JetBrains.Annotations;

namespace CommonDtmServices.CyberSecurity
{
public class ProfilePasswordKeyDecryptionService : BaseKeyDecryptionService
{
private const string ServiceId = "ProfilePasswordKeyDecryptionService";

public ProfilePasswordKeyDecryptionService([NotNull] IDeviceBrick serviceOwner)
: base(ServiceId, serviceOwner)
{
}
}
}
