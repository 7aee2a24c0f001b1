// Part of the stand-in for the certificate manager library (DD.CertificateManager): makes the empty
// certificate info of a certificate type, for the persistence manager to fill.
namespace DD.CertificateManager.PersistenceManagement
{
    using System;

    public class CertificateInfoFactory
    {
        private readonly CertificateTypes certificateType;

        public CertificateInfoFactory(CertificateTypes certificateType)
        {
            this.certificateType = certificateType;
        }

        public ICertificateInfo GetCertificateInfo()
        {
            switch (certificateType)
            {
                case CertificateTypes.BCert:
                    return new BCertCertificateInfo();
                default:
                    throw new NotSupportedException(certificateType.ToString());
            }
        }
    }
}
