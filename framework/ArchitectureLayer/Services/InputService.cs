namespace ArchitectureLayer.Services
{
    /// <summary>
    /// A synchronous service whose work is split in three: the arguments are decoded, the decoded
    /// values are processed, and the outcome is encoded as the result.
    /// </summary>
    public abstract class InputService : SynchronousService
    {
        protected InputService(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return EncodeResult(ExecuteService(DecodeParameters(arguments)));
        }

        /// <summary>Stops the decoding of arguments that their schema refuses.</summary>
        protected static void _OnSchemaValidationFailed(object sender, global::System.Xml.Schema.ValidationEventArgs e)
        {
            throw new global::System.Xml.Schema.XmlSchemaValidationException("The service arguments do not match their schema: " + e.Message, e.Exception);
        }

        protected abstract object[] DecodeParameters(object[] parameters);

        protected abstract object[] ExecuteService(object[] parameters);

        protected abstract object[] EncodeResult(object[] parameters);
    }
}
