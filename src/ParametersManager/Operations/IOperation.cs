namespace ParametersManager.Operations
{
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// An operation on attributes that a parameters manager offers, found by its signature.
    /// </summary>
    public interface IOperation
    {
        OperationSignature Signature { get; }

        IAttribute Execute(params IAttribute[] arguments);
    }
}
