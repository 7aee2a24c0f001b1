/*
 * Builds two lookups from a device parameter model. One holds a SafetyCategory per safety type,
 * carrying its popup title and consequence text. The other holds a SafetyParameter per parameter
 * id, tied to the category whose group lists that id. FillSafetyDictionaries clears both, reads
 * five category groups in a fixed order, then applies hazard, avoidance and optional per-value
 * texts from the subgroups of the parameter message group. GenericSafetyDialogBox reads a
 * SafetyParameter's category and statements from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENLAVO.FM.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Attributes;

namespace GUIDeviceLibrary.SafetyPopup
{
	/// <summary>
	/// Safety Messages dictionary, retrieved from Device_PM
	/// </summary>
	public class SafetyMessages
	{
		#region Constants

		private const string _SAFETY_NOTICE_GROUP = "Safety.Notice";
		private const string _SAFETY_DANGER_GROUP = "Safety.Danger";
		private const string _SAFETY_WARNING_GROUP = "Safety.Warning";
		private const string _SAFETY_CAUTION_GROUP = "Safety.Caution";
		private const string _SAFETY_CAUTIONEXCLAM_GROUP = "Safety.CautionWithoutExclamationMark";
		private const string _SAFETY_PARAM_MSG_GROUP = "Safety.ParameterMessage";
		private const string _SAFETY_POPUPTITLE_ATTRIB = "PopupTitle";
		private const string _SAFETY_CONSEQUENCE_ATTRIB = "StatementOfConsequence";
		private const string _SAFETY_PARAMETERID_ATTRIB = "ParameterId";
		private const string _SAFETY_HAZARD_ATTRIB = "StatementOfHazard";
		private const string _SAFETY_AVOIDANCE_ATTRIB = "StatementOfAvoidance";

		#endregion Constants

		#region Member variables

		/// <summary>
		/// Keyed by safety type; each type holds at most one category per fill.
		/// </summary>
		private Dictionary<SafetyParams.eSafetyType, SafetyCategory> m_safetyGroups = new Dictionary<SafetyParams.eSafetyType, SafetyCategory>();
		/// <summary>
		/// Keyed by parameter id. An id listed under several category groups keeps the first
		/// category it was found in.
		/// </summary>
		private Dictionary<string, SafetyParameter> m_safetyParams = new Dictionary<string,SafetyParameter>();

		#endregion Member variables

		#region Constructor

		public SafetyMessages()
		{
		}

		#endregion Constructor

		#region SafetyCategory Class

		/// <summary>
		/// Represents a safety group
		/// </summary>
		public class SafetyCategory
		{
			public SafetyCategory(SafetyParams.eSafetyType type, string title, string statementOfConsequence)
			{
				Type = type;
				Title = title;
				StatementOfConsequence = statementOfConsequence;
			}
			public SafetyParams.eSafetyType Type { get; private set; }
			public string Title { get; private set; }
			public string StatementOfConsequence { get; private set; }
		}
		#endregion SafetyCategory Class

		#region SafetyParameter Class

		/// <summary>
		/// Represents a safety parameter
		/// </summary>
		public class SafetyParameter
		{
			/// <summary>
			/// Starts empty. UpdateSafetyParameters replaces it as a whole, never appending, when
			/// the parameter's message group has subgroups.
			/// </summary>
			public List<SafetyParameterValue> ListOfSafetyParameterValue { get; set; } = new List<SafetyParameterValue>();

			public SafetyParameter(string mnemo, SafetyCategory category)
			{
				Mnemo = mnemo;
				Category = category;
			}
			public string Mnemo { get; private set; }
			public SafetyCategory Category { get; private set; }
			/// <summary>
			/// Stays null until a non-empty text arrives from the parameter message group.
			/// </summary>
			public string StatementOfHazard { get; set; }
			public string StatementOfAvoidance { get; set; }
		}
		#endregion SafetyParameter Class

		#region SafetyParameterValue Class

		/// <summary>
		/// Hazard and avoidance texts tied to one value of a parameter. Either text stays null when
		/// its attribute is missing.
		/// </summary>
		public class SafetyParameterValue
		{
			public SafetyParameterValue(string parameterValue)
			{
				ParameterValue = parameterValue;
			}
			public string ParameterValue { get; set; }
			public string StatementOfHazard { get; set; }
			public string StatementOfAvoidance { get; set; }
		}

		#endregion //SafetyParameterValue Class

		#region Properties

		/// <summary>
		/// Return the safety categories used by this engine
		/// </summary>
		public IDictionary<SafetyParams.eSafetyType, SafetyCategory> SafetyCategories
		{
			// Returns the member dictionary itself, so a later fill is visible through this
			// reference and changes made by callers alter it.
			get {return m_safetyGroups;}
		}

		/// <summary>
		/// Return the safety parameters used by this engine
		/// </summary>
		public virtual IDictionary<string, SafetyParameter> SafetyParameters
		{
			get {return m_safetyParams;}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Retrieves the Safety Parameters from Device PM.
		/// </summary>
		/// <param name="devicePM">Device PM</param>
		public void FillSafetyDictionaries(ParametersManager.Valorizations.Model.IModel devicePM)
		{
			// Both lookups are emptied first, so a null model or missing groups leave them empty
			// rather than holding data from an earlier fill.
			m_safetyGroups.Clear();
			m_safetyParams.Clear();
			if (devicePM != null)
			{
				// Categories are read in the order Notice, Danger, Warning, Caution,
				// CautionWithoutExclamationMark. Because an id keeps its first category, a
				// parameter listed in both the Notice and Danger groups maps to Notice.
				IGroup safetyGroup = devicePM.GetGroup(_SAFETY_NOTICE_GROUP);
				if (safetyGroup != null)
				{
					AddSafetyCategory(SafetyParams.eSafetyType.SafetyNotice, safetyGroup);
				}

				safetyGroup = devicePM.GetGroup(_SAFETY_DANGER_GROUP);
				if (safetyGroup != null)
				{
					AddSafetyCategory(SafetyParams.eSafetyType.SafetyDanger, safetyGroup);
				}

				safetyGroup = devicePM.GetGroup(_SAFETY_WARNING_GROUP);
				if (safetyGroup != null)
				{
					AddSafetyCategory(SafetyParams.eSafetyType.SafetyWarning, safetyGroup);
				}

				safetyGroup = devicePM.GetGroup(_SAFETY_CAUTION_GROUP);
				if (safetyGroup != null)
				{
					AddSafetyCategory(SafetyParams.eSafetyType.SafetyCaution, safetyGroup);
				}

				safetyGroup = devicePM.GetGroup(_SAFETY_CAUTIONEXCLAM_GROUP);
				if (safetyGroup != null)
				{
					AddSafetyCategory(SafetyParams.eSafetyType.SafetyCautionWithoutExclamationMark, safetyGroup);
				}

				// Must run after the category groups, because UpdateSafetyParameters only changes
				// ids that AddSafetyCategory already added.
				safetyGroup = devicePM.GetGroup(_SAFETY_PARAM_MSG_GROUP);
				if (safetyGroup != null)
				{
					IList<IGroup> safetyParams = safetyGroup.GetSubgroups();
					if (safetyParams != null)
					{
						UpdateSafetyParameters(safetyParams);
					}
				}
			}
		}

		/// <summary>
		/// A missing title or consequence attribute gives an empty string.
		/// </summary>
		private void AddSafetyCategory(SafetyParams.eSafetyType type, IGroup safetyGroup)
		{
			string popUpTitle = string.Empty;
			string statementOfConsequence = string.Empty;
			IExtendedAttribute attr = safetyGroup.GetAttribute(_SAFETY_POPUPTITLE_ATTRIB);
			if (attr != null)
			{
				popUpTitle = attr.AsString();
			}
			attr = safetyGroup.GetAttribute(_SAFETY_CONSEQUENCE_ATTRIB);
			if (attr != null)
			{
				statementOfConsequence = attr.AsString();
			}

			SafetyCategory safetyCategory;
			// If the type already has a category, the existing one is kept and the newly read
			// title and consequence are dropped.
			if (!m_safetyGroups.ContainsKey(type))
			{
				safetyCategory = new SafetyCategory(type, popUpTitle, statementOfConsequence);
				m_safetyGroups.Add(type, safetyCategory);
			}
			else
			{
				safetyCategory = m_safetyGroups[type];
			}

			// Populate dictionary with safety parameters
			IList<IParameter> safetyParams = safetyGroup.GetParameters();
			if (safetyParams != null)
			{
				foreach (IParameter safetyParam in safetyParams)
				{
					// Duplicate ids are skipped, never overwritten.
					if (!m_safetyParams.ContainsKey(safetyParam.Id))
					{
						m_safetyParams.Add(safetyParam.Id, new SafetyParameter(safetyParam.Id, safetyCategory));
					}
				}
			}
		}

		/// <summary>
		/// Each subgroup names its parameter through the ParameterId attribute, and subgroups whose
		/// id is not already in the lookup are ignored. Example: a subgroup with ParameterId P1,
		/// hazard H and no avoidance sets P1's hazard to H and leaves its avoidance unchanged.
		/// </summary>
		private void UpdateSafetyParameters(IList<IGroup> safetyParams)
		{
			foreach (IGroup safetyParam in safetyParams)
			{
				string paramId = string.Empty;
				string sofHazard = string.Empty;
				string sofAvoid = string.Empty;

				IExtendedAttribute attr = safetyParam.GetAttribute(_SAFETY_PARAMETERID_ATTRIB);
				if (attr != null)
				{
					paramId = attr.AsString();
				}
				attr = safetyParam.GetAttribute(_SAFETY_HAZARD_ATTRIB);
				if (attr != null)
				{
					sofHazard = attr.AsString();
				}
				attr = safetyParam.GetAttribute(_SAFETY_AVOIDANCE_ATTRIB);
				if (attr != null)
				{
					sofAvoid = attr.AsString();
				}

				if (m_safetyParams.ContainsKey(paramId))
				{
					// Empty texts never overwrite earlier ones.
					if (!string.IsNullOrEmpty(sofHazard))
					{
						m_safetyParams[paramId].StatementOfHazard = sofHazard;
					}

					if (!string.IsNullOrEmpty(sofAvoid))
					{
						m_safetyParams[paramId].StatementOfAvoidance =
							sofAvoid;
					}

					// Update list of safety parameters
					if(safetyParam.GetSubgroups().Count>0)
					{
						// Only when subgroups exist is the whole value list replaced; otherwise
						// the previous list is kept.
						List<SafetyParameterValue> listOfSafetyParameters = GetSafetyParameterValues(safetyParam);
						m_safetyParams[paramId].ListOfSafetyParameterValue = listOfSafetyParameters;
					}
				}
			}
		}

		/// <summary>
		/// Each subgroup with a non-empty Value attribute becomes one entry, in subgroup order, and
		/// subgroups without one are skipped. Unlike UpdateSafetyParameters, a missing hazard or
		/// avoidance attribute leaves null rather than empty text, and an empty attribute text is
		/// stored as it is.
		/// </summary>
		private List<SafetyParameterValue> GetSafetyParameterValues(IGroup group)
		{
			List<SafetyParameterValue> listOfSafetyParameters = new List<SafetyParameterValue>();
			foreach (IGroup currentGroup in group.GetSubgroups())
			{
				string parameterValue = currentGroup.GetAttribute("Value")?.AsString();
				if (!string.IsNullOrEmpty(parameterValue))
				{
					SafetyParameterValue safetyParameter = new SafetyParameterValue(parameterValue);

					IExtendedAttribute attr = currentGroup.GetAttribute(_SAFETY_HAZARD_ATTRIB);
					if (attr != null)
					{
						string sofHazard = attr.AsString();
						safetyParameter.StatementOfHazard = sofHazard;
					}

					attr = currentGroup.GetAttribute(_SAFETY_AVOIDANCE_ATTRIB);
					if (attr != null)
					{
						string sofAvoid = attr.AsString();
						safetyParameter.StatementOfAvoidance = sofAvoid;
					}
					listOfSafetyParameters.Add(safetyParameter);
				}
			}
			return listOfSafetyParameters;
		}


		#endregion Methods
	}
}
