/*
 * Sets four footprint attributes of the system device's extra-data parameters, one pair for the
 * current language and one pair for the code "1033", from two hash dictionaries supplied by the
 * subclass, and then runs the base service. Each attribute is first cleared to an empty string. If
 * a language has no entry in a dictionary, its attribute is left empty instead of keeping an
 * earlier value.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Languages;
using RENLAVO.SysDev.System;

namespace CommonDtmServices.HelpValidation
{
    public abstract class SetHelpFileFootPrintDataService : SetHelpFileFootPrintData
    {
        /// <summary>
        /// Keyed by the language id returned by the languages manager, plus "1033" for the English
        /// pair; values are written unchanged into the attributes.
        /// </summary>
        protected abstract Dictionary<string, string> ProgrammingManualHashKeyList { get; }
        protected abstract Dictionary<string, string> OnlineHelpHashKeyList { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="SetHelpFileFootPrintDataService"/> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        protected SetHelpFileFootPrintDataService(IArchitectureElement serviceOwner): base(serviceOwner)
        {
        }

        /// <summary>
        /// Method that performs all the actions.
        /// </summary>
        /// <param name="arguments">Event value</param>
        /// <returns>
        /// Not used.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Attributes are updated before the base DoExecute is called, and the base result is
            // returned as is.
            SetHelpFileFootPrint();
            return base.DoExecute(arguments);
        }

        private void SetHelpFileFootPrint()
        {
            var programingManualFootPrint = SystemDevice?.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProgramingManualFootPrint");
            var onlineHelpFileFootPrint = SystemDevice?.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmHelpFootPrint");
            var programingManualFootPrintEn = SystemDevice?.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProgramingManualFootPrintEn");
            var onlineHelpFileFootPrintEn = SystemDevice?.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmHelpFootPrintEn");

            // When SystemDevice is null, all four attributes are null and the method only reads
            // the dictionaries.
            programingManualFootPrint?.ChangeFrom(this, string.Empty);
            onlineHelpFileFootPrint?.ChangeFrom(this, string.Empty);
            programingManualFootPrintEn?.ChangeFrom(this, string.Empty);
            onlineHelpFileFootPrintEn?.ChangeFrom(this, string.Empty);

            var currentLanguage = GetCurrentLanguage();
            // If the current language is itself "1033", the same entry is written to both the
            // current-language and the English attributes.
            if (ProgrammingManualHashKeyList.TryGetValue(currentLanguage, out var footPrint))
            {
                programingManualFootPrint?.ChangeFrom(this, footPrint);
            }
            if (OnlineHelpHashKeyList.TryGetValue(currentLanguage, out var helpFootPrint))
            {
                onlineHelpFileFootPrint?.ChangeFrom(this, helpFootPrint);
            }
            
            const string englishHashCode = "1033";
            if (ProgrammingManualHashKeyList.TryGetValue(englishHashCode, out var helpFileEn))
            {
                programingManualFootPrintEn?.ChangeFrom(this, helpFileEn);
            }
            if (OnlineHelpHashKeyList.TryGetValue(englishHashCode, out var helpEn))
            {
                onlineHelpFileFootPrintEn?.ChangeFrom(this, helpEn);
            }
        }

        private string GetCurrentLanguage()
        {
            const string englishHashCode = "1033";
            var currentLanguage = englishHashCode;
            // Uses the first languages manager found; if there is none, the language stays "1033".
            var languagesManagers = kernel.ElementsProvider.GetElements<ILanguagesManager>();
            if (languagesManagers.Count >= 1)
            {
                currentLanguage = languagesManagers[0].GetCurrentLanguageId();
            }
            return currentLanguage;
        }
    }
}
