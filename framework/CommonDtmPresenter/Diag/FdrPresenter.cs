namespace CommonDtmPresenter.Diag
{
    /// <summary>The diagnostics page of the fast device replacement (FDR): its status and error.</summary>
    public class FdrPresenter : AdvancedGenericEthernetPresenter
    {
        protected override string ConfigurationName => "DiagAdvancedFDR";
    }
}
