using ParametersManager.Valorizations.Attributes;

namespace OperateV2.Model
{
    public partial class BaseOperateBusinessPresenter
    {
        private const string ConnectedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        private const string SynchronizedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Takes the connection and synchronisation states from the extra-data parameter model, on
        /// which IsOnline rests, and follows their changes; a missing one is left out.
        /// </summary>
        private void InitializeSynchronizeAttribute()
        {
            connectedAttribute = EnvirementPm?.GetElement(ConnectedAttributePath) as IAttribute;
            synchronizedAttribute = EnvirementPm?.GetElement(SynchronizedAttributePath) as IAttribute;
            if (connectedAttribute != null)
            {
                connectedAttribute.ValueChanged += OnConnectedAttributeChanged;
            }
            if (synchronizedAttribute != null)
            {
                synchronizedAttribute.ValueChanged += OnSynchronizeAttributeChanged;
            }
        }
    }
}
