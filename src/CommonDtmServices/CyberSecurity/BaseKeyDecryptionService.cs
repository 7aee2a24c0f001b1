/*
 * Reads a KeyType from the first argument, has PublicKeyPersistenceManager decrypt that key file
 * using DtmIdentifier and the kernel's bin path, and splits the ASCII text at '|' into a key and a
 * vector. Subclasses only give the service id, and DtmIdentifier must be set before execution or
 * the result holds null.
 */
using System;
using System.Security;
using ArchitectureLayer;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using DD.CertificateManager.PersistenceManagement;
using RENLAVO.SysDev.Architecture;
using JetBrains.Annotations;

namespace CommonDtmServices.CyberSecurity
{
public abstract class BaseKeyDecryptionService : SynchronousService
{
private const char Separator = '|';
private const int KeyIndex = 0;
private const int VectorIndex = 1;

protected string DtmIdentifier { get; set; }
protected KeyType KeyFileType { get; set; }

protected BaseKeyDecryptionService([NotNull] string serviceId, [NotNull] IDeviceBrick serviceOwner) : base(
serviceId, (IServiceOwner)serviceOwner)
{
}

protected override object[] DoExecute(params object[] arguments)
{
VectorAndKeyInfo vectorAndKeyInfo = null;

// A null or undefined key type returns null itself, not a one-element array holding null.
if (arguments[0] == null || !Enum.IsDefined(typeof(KeyType), arguments[0]))
{
return null;
}

try
{
KeyFileType = (KeyType)Enum.Parse(typeof(KeyType), arguments[0].ToString());
var executablePath = kernel?.GetFullAbsoluteBinPath(string.Empty);
if (!string.IsNullOrEmpty(DtmIdentifier) && !string.IsNullOrEmpty(executablePath))
{
var persistenceManager = new PublicKeyPersistenceManager();
var success = Convert.ToBoolean(persistenceManager.Initialize(DtmIdentifier, executablePath));

if (success)
{
var decryptedKeyAndVector = persistenceManager.DecryptPublicKeyFile((int)KeyFileType);
var response = System.Text.Encoding.ASCII.GetString(decryptedKeyAndVector, 0, decryptedKeyAndVector.Length);

// Text without '|' leaves the result null; for "abc|def|ghi", the key is "abc", the vector is
// "def" and the rest is dropped.
if (response.Contains(Separator.ToString()))
{
var splittedKeyValue = response.Split(Separator);
vectorAndKeyInfo = new VectorAndKeyInfo(splittedKeyValue[KeyIndex], splittedKeyValue[VectorIndex]);
}
}
}
}
catch (Exception)
{
//Do not implement
}

// Any exception caught above also ends here, as an array whose single element is null.
return new object[]
{
vectorAndKeyInfo
};
}
}

public class VectorAndKeyInfo
{
private readonly SecureString m_Key = new SecureString();

/// <summary>
/// Only the key is copied character by character into a SecureString; the vector stays a plain
/// string.
/// </summary>
public VectorAndKeyInfo(string key, string vector)
{
var keyString = key;
foreach (var chr in keyString)
{
m_Key.AppendChar(chr);
}
Key = m_Key;
Vector = vector;
}

public SecureString Key { get; private set; }
public string Vector { get; private set; }
}
}
