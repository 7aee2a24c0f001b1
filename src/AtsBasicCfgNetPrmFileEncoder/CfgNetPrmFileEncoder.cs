namespace AtsBasicCfgNetPrmFileEncoder
{
    #region Using Directives

    using System;
    using AtsBasicParameterFileEncoders;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;
    using System.Text.RegularExpressions;

    #endregion

    /// <summary>
    /// Дополнительная логика для шифратора, который обрабатывает только значения параметров, id которых
    /// не содержит фрагмента вида P0** или P1**. Имя атрибута должно начинаться с Custom/Conf0.
    /// </summary>
    public class CfgNetPrmFileEncoder : AtsBasicFileEncoder
    {
        #region Fields

        /// <summary>
        /// Matches a capital P followed by three digits from 000 to 199 anywhere in the id, so
        /// "XP150A" matches but "P200" and "p150" do not.
        /// </summary>
        private readonly Regex _regularExpression = new Regex(@"[P][0-1][0-9][0-9]");
        
        #endregion

        #region Protected overrided methods

        /// <summary>
        /// Обработка и запись в буфер параметров, id которых не содержит фрагмента вида P0** или P1**,
        /// имя атрибута должно начинаться с Custom/Conf0.
        /// </summary>
        /// <param name="attribute">Атрибут.</param>
        /// <param name="attributeValue">Значение атрибута параметра.</param>
        /// <param name="confName">Имя атрибута параметра.</param>
        /// <param name="currentUsecase">Текущий вариант использования.</param>
        protected override void UpdateAttribute(IAttribute attribute, object attributeValue, string confName, string currentUsecase)
        {
            // Any exception, such as a null confName, a null id or a name without '/', is
            // swallowed, so the attribute is just not written.
            try
            {
                // "Custom/Conf0/X" splits into "Custom", "Conf0", "X". Comparison is
                // case-sensitive.
                var splittedConfName = confName.Split('/');
                // Only attributes whose parent is a parameter are written.
                var parameter = attribute?.Parent as IParameter;

                if (parameter != null)
                {
                    var id = parameter.Id;
                    var isMatched = _regularExpression.IsMatch(id);

                    // A name with no '/' has one segment, so index 1 throws and is caught below.
                    if (splittedConfName.Length != 0 && splittedConfName[0] == "Custom" &&
                        splittedConfName[1] == "Conf0" && (!isMatched))
                    {
                        base.UpdateAttribute(attribute, attributeValue, confName, currentUsecase);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
