using System;

namespace Operate.Common
{
    /// <summary>
    /// Store common parameter control information to display in view
    /// </summary>
    [Serializable]
    public class ParamControlInfo
    {
        /// <summary>
        /// Values and limits are held as display text, not numbers, so formatting and unit stay
        /// with the view.
        /// </summary>
        public String Id { get; set; }

        public String Code { get; set; }

        /// <summary>
        /// Define Long Label value for the corresponding paramater
        /// </summary>          
        public String LongLabel { get; set; }

        /// <summary>
        /// Define Value for the corresponding paramater
        /// </summary>          
        public String Value { get; set; }

        /// <summary>
        /// Define Unit for the corresponding paramater
        /// </summary>            
        public String Unit { get; set; }

        /// <summary>
        /// Define FactorySetting for the corresponding paramater
        /// </summary>          
        public string FactoryValue { get; set; }

        /// <summary>
        /// Define Minimum Value for the corresponding paramater
        /// </summary>          
        public string MinValue { get; set; }

        /// <summary>
        /// Define Maximum Value for the corresponding paramater
        /// </summary>          
        public string MaxValue { get; set; }
        
        /// <summary>
        /// Define if custom setting has been modified.
        /// </summary>
        public bool ModifiedCv { get; set; }

        /// <summary>
        /// Define if factory setting has been modified.
        /// </summary>
        public bool ModifiedFs { get; set; }

        /// <summary>
        /// Path to parameter
        /// </summary>
        public String ParameterFullPath { get; set; }

        /// <summary>
        /// Define the to defined if paramater needs to be hidden
        /// </summary>        
        public bool IsParameterHidden { get; set; }
    }
}
