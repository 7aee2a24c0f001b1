/*
 * Defines a single public string constant whose value equals its name.
 */
using System;

namespace DevicesDomainTechnoInterfaces.Techno.Comm.CANopen
{
    public class TechnoCANopenServices
    {
        public const String OnEDSFileChanged = "OnEDSFileChanged";
    }
}
