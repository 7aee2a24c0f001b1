using Operate.Model;

namespace ValdaDor.Operate
{
    /// <summary>
    /// Business presenter for the Fortis produts
    /// </summary>
    public class FortisOperateBusinessPresenter : global::Operate.Model.BusinessPresenter
    {
        /// <summary>
        /// Instantiate the business model for Fortis
        /// </summary>
        public override BusinessModel InitializeBusinessModel()
        {
            // The operate panel's data model is a FortisOperateModel tied to this presenter.
            return new FortisOperateModel(this);
        }
    }
}
