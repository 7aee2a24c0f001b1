/*
 * A security parameter handler that adds no behavior to its base class beyond keeping its own
 * reference to the handler manager passed to the constructor.
 */
using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmComponent.DtmOperations;
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using RENLAVO.FM;
using FortisParametersManager.Properties;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using System.Security.Cryptography;

namespace FortisParametersManager
{
    class FortisSecurityParameterHandler : DtmSecurityParameterHandler
    {
        private IBaseHandlerManager _baseHandlerManager;
        public FortisSecurityParameterHandler(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
            // Stored as given, without casting it to a more specific manager interface.
            _baseHandlerManager = baseHandlerManager;
        }
    }
}
