/*
 * Holds a device's configuration state and exposes it as string attributes keyed by the public
 * constant ids: three ushort counters, four stored flags, two byte states, an active configuration
 * number, four signatures and four configuration names. Each property setter stores a value only
 * when it differs and then reports the change through NotifyAttributeChanged, which forwards to
 * the base type only while NotifyAttributeChanges is true. GetAttributeValue turns fields into
 * strings, and SetAttributeValue parses strings back into them and raises IsModifiedFromDefault.
 * The constructor calls ResetToDefaultValue, so a new instance starts with its counters at
 * DefaultValue and three signatures empty.
 */
using System;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Descriptors.Parameters;
using ArchitectureLayer.Architecture;


namespace CommonParameterTemplates
{
	public class DeviceConfigStateParameters : CustomParameter
	{

		/// <summary>
		/// Gate read by the NotifyAttributeChanged override. Field initializers run before the
		/// constructor body, so it is already true when ResetToDefaultValue runs in the
		/// constructor, and those notifications are forwarded.
		/// </summary>
		private bool m_notifyAttributeChanges = true;

		/// <summary>
		/// Sentinel used only for the three counters, by ResetToDefaultValue,
		/// ResetCountersToDefaultValue and AreCountersAtDefaultValue. It is a public mutable
		/// instance field, so changing it after construction affects later resets and checks but
		/// not values already stored.
		/// </summary>
		public ushort DefaultValue = 0xFFFF;

		#region Counters

		/// <summary>
		/// The counters are ushort, so values parsed in SetAttributeValue must lie in 0..65535; the
		/// default 0xFFFF is the top of that range.
		/// </summary>
		private ushort m_configResetCounter;
		private ushort m_configLoadedCounter;
		/// <summary>
		/// Stored flags for configurations 0 to 3. They start false, and neither reset method
		/// touches them.
		/// </summary>
		private bool m_conf0Stored;
		private bool m_conf1Stored;
		private bool m_conf2Stored;
		private bool m_conf3Stored;

		private ushort m_configSavedCounter;

		/// <summary>
		/// These byte values accept 0..255 when parsed. ResetToDefaultValue leaves them unchanged,
		/// so they are still 0 after construction.
		/// </summary>
		private byte m_multiConfState;
		private byte m_oEMConfState;

		private byte m_activeConfNb;
		#endregion

		#region Signatures

		/// <summary>
		/// The setters compare these strings ordinally and case-sensitively, while
		/// SetAttributeValue compares them ignoring case. ResetToDefaultValue empties three of
		/// them; m_dynamicSignature stays null until it is set.
		/// </summary>
		private string m_configSignature;
		private string m_embeddedEthSignature;
		private string m_optionEthSignature;
		private string m_dynamicSignature;
		#endregion

		#region configuration names

		/// <summary>
		/// The names start null, and GetAttributeValue returns null for them until one is set.
		/// </summary>
		private string m_conf0Name;
		private string m_conf1Name;
		private string m_conf2Name;
		private string m_conf3Name;
		#endregion

		#region Constructors

		/// <summary>
		/// ResetToDefaultValue runs after the base constructor through the property setters. Each
		/// counter goes from 0 to 0xFFFF and each of three signatures from null to empty, and every
		/// one of those changes raises a notification.
		/// </summary>
		public DeviceConfigStateParameters(IParameterDescriptor parameterDescriptor,
									   IKernel kernel)
			: base(parameterDescriptor, kernel)
		{
			ResetToDefaultValue();
		}
		#endregion

		/// <summary>
		/// Turning this off silences every notification routed through this class's override, both
		/// from the property setters and from SetAttributeValue. Values are still stored.
		/// </summary>
		public bool NotifyAttributeChanges
		{
			get 
			{
				return m_notifyAttributeChanges;
			}
			set
			{
				m_notifyAttributeChanges = value;
			}
		}
		#region Counter property

		public ushort ConfigResetCounter
		{
			get
			{
				return m_configResetCounter;
			}
			set
			{
				// An equal value is ignored, so assigning the current value raises no
				// notification; every setter in this class follows the same pattern.
				if (m_configResetCounter != value)
				{
					m_configResetCounter = value;		
					NotifyAttributeChanged(ResetCounter);

				}
			}
		}

		public ushort ConfigLoadedCounter
		{
			get
			{
				return m_configLoadedCounter;
			}
			set
			{
				if (m_configLoadedCounter != value)
				{
					m_configLoadedCounter = value;				 
					NotifyAttributeChanged(LoadedCounter);

				}
			}

		}

		public bool Conf0Stored
		{
			get
			{
				return m_conf0Stored;
			}
			set
			{
				if (m_conf0Stored != value)
				{
					m_conf0Stored = value;
					NotifyAttributeChanged(Conf0StoredCounter);

				}
			}

		}
		public bool Conf1Stored
		{
			get
			{
				return m_conf1Stored;
			}
			set
			{
				if (m_conf1Stored != value)
				{
					m_conf1Stored = value;
					NotifyAttributeChanged(Conf1StoredCounter);

				}
			}

		}
		public bool Conf2Stored
		{
			get
			{
				return m_conf2Stored;
			}
			set
			{
				if (m_conf2Stored != value)
				{
					m_conf2Stored = value;
					NotifyAttributeChanged(Conf2StoredCounter);

				}
			}

		}
		public bool Conf3Stored
		{
			get
			{
				return m_conf3Stored;
			}
			set
			{
				if (m_conf3Stored != value)
				{
					m_conf3Stored = value;
					NotifyAttributeChanged(Conf3StoredCounter);

				}
			}

		}
		public ushort ConfigSavedCounter
		{
			get
			{
				return m_configSavedCounter;
			}
			set
			{
				if (m_configSavedCounter != value)
				{
					m_configSavedCounter = value;
					NotifyAttributeChanged(SavedCounter);

				}
			}

		}

		public byte MultiConfState
		{
			get
			{
				return m_multiConfState;
			}
			set
			{
				if (m_multiConfState != value)
				{
				
					m_multiConfState = value;
					NotifyAttributeChanged(MultiConfCounter);

				}
			}

		}

		public byte OEMConfState
		{
			get
			{
				return m_oEMConfState;
			}
			set
			{
				if (m_oEMConfState != value)
				{
					m_oEMConfState = value;
					NotifyAttributeChanged(OemConfCounter);

				}
			}

		}

		public byte ActiveConfNb
		{
			get
			{
				return m_activeConfNb;
			}
			set
			{
				if (m_activeConfNb != value)
				{
					m_activeConfNb = value;					
					NotifyAttributeChanged(ActiveConfCounter);

				}
			}

		}

		#endregion

		#region Signatures property

		public string ConfigSignature
		{
			get
			{
				return m_configSignature;
			}
			set
			{
				// For strings the != test is ordinal and case-sensitive, so "ABC" replacing "abc"
				// does notify here, whereas SetAttributeValue treats that case-only change as
				// equal.
				if (m_configSignature != value)
				{
					m_configSignature = value;
					NotifyAttributeChanged(ConfigurationSignature);

				}
			}

		}
		public string EmbeddedEthSignature
		{
			get
			{
				return m_embeddedEthSignature;
			}
			set
			{
				if (m_embeddedEthSignature != value)
				{
					m_embeddedEthSignature = value;				
					NotifyAttributeChanged(EmbeddedEthernetSignature);

				}
			}

		}
		public string OptionEthSignature
		{
			get
			{
				return m_optionEthSignature;
			}
			set
			{
				if (m_optionEthSignature != value)
				{
					m_optionEthSignature = value;
					NotifyAttributeChanged(OptionEthernetSignature);

				}
			}

		}
		public string DynamicSignature
		{
			get
			{
				return m_dynamicSignature;
			}
			set
			{
				if (m_dynamicSignature != value)
				{
					m_dynamicSignature = value;
					NotifyAttributeChanged(DynamicConfSignature);

				}
			}

		}
		#endregion

		#region configuration names

		public string Conf0Name
		{
			get
			{
				return m_conf0Name;
			}
			set
			{
				if (m_conf0Name != value)
				{
					m_conf0Name = value;
					NotifyAttributeChanged(Configuration0Name);

				}
			}
		}

		public string Conf1Name
		{
			get
			{
				return m_conf1Name;
			}
			set
			{
				if (m_conf1Name != value)
				{
					m_conf1Name = value;
					NotifyAttributeChanged(Configuration1Name);
				}
			}
		}

		public string Conf2Name
		{
			get
			{
				return m_conf2Name;
			}
			set
			{
				if (m_conf2Name != value)
				{
					m_conf2Name = value;
					NotifyAttributeChanged(Configuration2Name);
			
				}
			}
		}

		public string Conf3Name
		{
			get
			{
				return m_conf3Name;
			}
			set
			{
				if (m_conf3Name != value)
				{
					m_conf3Name = value;
					NotifyAttributeChanged(Configuration3Name);
				}
			}
		}
		#endregion


		#region Attributes Methods

		public const string ResetCounter = "ConfigResetCounter";
		public const string LoadedCounter = "ConfigLoadedCounter";
		public const string SavedCounter = "ConfigSavedCounter";
		public const string MultiConfCounter = "MultiConfState";
		public const string OemConfCounter = "OEMConfState";
		public const string ActiveConfCounter = "ActiveConfNb";
		public const string Conf0StoredCounter = "Conf0Stored";
		public const string Conf1StoredCounter = "Conf1Stored";
		public const string Conf2StoredCounter = "Conf2Stored";
		public const string Conf3StoredCounter = "Conf3Stored";

		public const string ConfigurationSignature = "ConfigSignature";
		public const string EmbeddedEthernetSignature = "EmbeddedEthSignature";
		public const string OptionEthernetSignature = "OptionEthSignature";
		public const string DynamicConfSignature = "DynamicSignature";

		public const string Configuration0Name = "Conf0Name";
		public const string Configuration1Name = "Conf1Name";
		public const string Configuration2Name = "Conf2Name";
		public const string Configuration3Name = "Conf3Name";


		/// <summary>
		/// An unknown id yields null; this override does not consult the base type. Numbers are
		/// rendered with ToString() and booleans as "True" or "False", which are forms that
		/// ushort.Parse, byte.Parse and bool.Parse accept in SetAttributeValue, so a value read
		/// here can be written back.
		/// </summary>
		public override string GetAttributeValue(string attributeId)
		{
			string attributeValue = null;

			switch (attributeId)
			{
					//Counters
				case ResetCounter:
					attributeValue = ConfigResetCounter.ToString();
          
					break;
				case LoadedCounter:
					attributeValue = ConfigLoadedCounter.ToString();					
					break;
				case SavedCounter:
					attributeValue = ConfigSavedCounter.ToString();					
					break;
				case MultiConfCounter:
					attributeValue = MultiConfState.ToString();					
					break;
				case OemConfCounter:
					attributeValue = OEMConfState.ToString();					
					break;
				case ActiveConfCounter:
					attributeValue = ActiveConfNb.ToString();					
					break;
				case Conf0StoredCounter:
					attributeValue = Conf0Stored.ToString();					
					break;
				case Conf1StoredCounter:
					attributeValue = Conf1Stored.ToString();					
					break;
				case Conf2StoredCounter:
					attributeValue = Conf2Stored.ToString();					
					break;
				case Conf3StoredCounter:
					attributeValue = Conf3Stored.ToString();					
					break;
					//Signatures                    
				case ConfigurationSignature:
					// A null signature still yields null. An empty one, as left by
					// ResetToDefaultValue, yields an empty string.
					if (ConfigSignature != null)
					{
						attributeValue = ConfigSignature;
					}

					break;
				case DynamicConfSignature:
					if (DynamicSignature != null)
					{
						attributeValue = DynamicSignature;
					}

					break;
				case EmbeddedEthernetSignature:
					if (EmbeddedEthSignature != null)
					{
						attributeValue = EmbeddedEthSignature;
					}

					break;
				case OptionEthernetSignature:
					if (OptionEthSignature != null)
					{
						attributeValue = OptionEthSignature;
					}

					break;
					//Configuration names
				case Configuration0Name:
					if (Conf0Name != null )
					{
						attributeValue = Conf0Name;
					}

					break;
				case Configuration1Name:
					if (Conf1Name != null)
					{
						attributeValue = Conf1Name;
					}

					break;
				case Configuration2Name:
					if (Conf2Name != null)
					{
						attributeValue = Conf2Name;
					}

					break;
				case Configuration3Name:
					if (Conf3Name != null)
					{
						attributeValue = Conf3Name;
					}

					break;

			}
			return attributeValue;
		}

		/// <summary>
		/// Detect if counters are set to default value (0xFFFF)
		/// 
		/// No counter equal to default value : that mean no config have been saved or reseted
		/// </summary>
		public bool AreCountersAtDefaultValue()
		{
			// True only when all three counters equal DefaultValue. For example,
			// ConfigSavedCounter at 3 with the other two at 0xFFFF gives false.
			return (ConfigResetCounter == DefaultValue && ConfigLoadedCounter == DefaultValue && ConfigSavedCounter == DefaultValue);
		}

		/// <summary>
		/// Change only counters to default value
		/// used after new configuration saved on device
		/// </summary>
		public void ResetCountersToDefaultValue()
		{
			// The reset goes through the setters, so each counter not already at DefaultValue
			// raises its own notification. Stored flags, states, signatures and names are kept.
			ConfigLoadedCounter = DefaultValue;
			ConfigResetCounter = DefaultValue;
			ConfigSavedCounter = DefaultValue;

		}
		/// <summary>
		/// Called by the constructor. Besides the counters, it empties only the configuration,
		/// embedded and option signatures; DynamicSignature, the names, the stored flags, both
		/// states and ActiveConfNb keep their current values.
		/// </summary>
		public void ResetToDefaultValue()
		{
			ConfigLoadedCounter = DefaultValue;
			ConfigResetCounter = DefaultValue;
			ConfigSavedCounter = DefaultValue;
			ConfigSignature = string.Empty;
			EmbeddedEthSignature = String.Empty;
			OptionEthSignature = String.Empty;
			
			
		}

		public override bool SetAttributeValue(string attributeId, string attributeValue)
		{
			return SetAttributeValue(attributeId, attributeValue, true);
		}

		/// <summary>
		/// Parses attributeValue into the attribute's type and stores it through the matching
		/// property. The result is true only when the stored value changed; an unknown id, or a
		/// value equal to the current one, gives false. This method only ever sets
		/// IsModifiedFromDefault to true and never clears it.
		/// </summary>
		public override bool SetAttributeValue(string attributeId, string attributeValue, bool persistedValueChanged)
		{
			bool attributeExists = false;
			switch (attributeId)
			{
					// common to all conf
				case ResetCounter:
					// ushort.Parse throws on null, on non-numeric text and on values outside
					// 0..65535 (OverflowException). In those cases the counter stays unchanged and
					// the exception reaches the caller.
					ushort resetCounterValue = ushort.Parse(attributeValue);
					if (resetCounterValue != ConfigResetCounter)
					{
						ConfigResetCounter = resetCounterValue;
						attributeExists = true;
						NotifyAttributeChanged(ResetCounter);
					}
					// The flag test compares against 0, not DefaultValue. Writing "65535" raises
					// IsModifiedFromDefault, while writing "0" leaves it as it was.
					if (ConfigResetCounter != 0)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case LoadedCounter:
					ushort loadedCounterValue = ushort.Parse(attributeValue);
					if (loadedCounterValue != ConfigLoadedCounter)
					{
						ConfigLoadedCounter = loadedCounterValue;
						attributeExists = true;
						NotifyAttributeChanged(LoadedCounter);
					}
					if (ConfigLoadedCounter != 0)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case SavedCounter:
					ushort savedCounterValue = ushort.Parse(attributeValue);
					if (savedCounterValue != ConfigSavedCounter)
					{
						ConfigSavedCounter = savedCounterValue;
						attributeExists = true;
						NotifyAttributeChanged(SavedCounter);
					}
					if (ConfigSavedCounter != 0)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case MultiConfCounter:
					// byte.Parse accepts 0..255; "256" throws OverflowException before anything is
					// stored.
					byte multiConfValue = byte.Parse(attributeValue);
					if (multiConfValue != MultiConfState)
					{
						MultiConfState = multiConfValue;
						attributeExists = true;
						NotifyAttributeChanged(MultiConfCounter);
					}
					if (MultiConfState != 0)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case OemConfCounter:
					byte oemConfValue = byte.Parse(attributeValue);
					if (oemConfValue != OEMConfState)
					{
						OEMConfState = oemConfValue;
						attributeExists = true;
						NotifyAttributeChanged(OemConfCounter);
					}
					if (OEMConfState != 0)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case ActiveConfCounter:
					byte activeConfValue = byte.Parse(attributeValue);
					if (activeConfValue != ActiveConfNb)
					{
						ActiveConfNb = activeConfValue;
						attributeExists = true;
						NotifyAttributeChanged(ActiveConfCounter);
					}
					if (ActiveConfNb != 0)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Conf0StoredCounter:
					// bool.Parse accepts "True" or "False" in any case, with surrounding white
					// space, and throws FormatException on anything else, such as "1".
					bool conf0StoredValue = bool.Parse(attributeValue);
					if (conf0StoredValue != Conf0Stored)
					{
						Conf0Stored = conf0StoredValue;
						attributeExists = true;
						NotifyAttributeChanged(Conf0StoredCounter);
					}
					// Only a true flag raises IsModifiedFromDefault; parsing "False" leaves it
					// unchanged.
					if (Conf0Stored)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Conf1StoredCounter:
					bool conf1StoredValue = bool.Parse(attributeValue);
					if (conf1StoredValue != Conf1Stored)
					{
						Conf1Stored = conf1StoredValue;
						attributeExists = true;
						NotifyAttributeChanged(Conf1StoredCounter);
					}
					if (Conf1Stored)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Conf2StoredCounter:
					bool conf2StoredValue = bool.Parse(attributeValue);
					if (conf2StoredValue != Conf2Stored)
					{
						Conf2Stored = conf2StoredValue;
						attributeExists = true;
						NotifyAttributeChanged(Conf2StoredCounter);
					}
					if (Conf2Stored)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Conf3StoredCounter:
					bool conf3StoredValue = bool.Parse(attributeValue);
					if (conf3StoredValue != Conf3Stored)
					{
						Conf3Stored = conf3StoredValue;
						attributeExists = true;
						NotifyAttributeChanged(Conf3StoredCounter);
					}
					if (Conf3Stored)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case ConfigurationSignature:
					// The comparison ignores case, so "ab12" replacing "AB12" counts as equal: the
					// old casing is kept and the result is false. String.Equals treats two nulls
					// as equal, and null versus empty as different.
					if (!String.Equals(ConfigSignature, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						ConfigSignature = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(ConfigurationSignature);
					}
					// Any non-null value raises the flag, including an empty one. After
					// construction ConfigSignature is empty, so writing "" changes nothing yet
					// still sets IsModifiedFromDefault.
					if (ConfigSignature != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case DynamicConfSignature:
					// DynamicSignature starts null, so a first write of any non-null value, even
					// an empty one, counts as a change and returns true.
					if (!String.Equals(DynamicSignature, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						DynamicSignature = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(DynamicConfSignature);
					}
					if (DynamicSignature != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case EmbeddedEthernetSignature:
					if (!String.Equals(EmbeddedEthSignature, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						EmbeddedEthSignature = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(EmbeddedEthernetSignature);
					}
					if (EmbeddedEthSignature != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case OptionEthernetSignature:
					// Like the other signatures, this value is compared ignoring case and is
					// assigned only when it differs.
					if (!String.Equals(OptionEthSignature, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						OptionEthSignature = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(OptionEthernetSignature);
					}
					if (OptionEthSignature != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Configuration0Name:
					// A null attributeValue over a non-null name stores null and returns true. It
					// leaves IsModifiedFromDefault untouched, because the null check below then
					// fails.
					if (!String.Equals(Conf0Name, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						Conf0Name = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(Configuration0Name);
					}
					if (Conf0Name != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Configuration1Name:
					if (!String.Equals(Conf1Name, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						Conf1Name = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(Configuration1Name);
					}
					if (Conf1Name != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Configuration2Name:
					if (!String.Equals(Conf2Name, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						Conf2Name = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(Configuration2Name);
					}
					if (Conf2Name != null)
					{
						IsModifiedFromDefault = true;
					}
					break;
				case Configuration3Name:
					if (!String.Equals(Conf3Name, attributeValue, StringComparison.InvariantCultureIgnoreCase))
					{
						Conf3Name = attributeValue;
						attributeExists = true;
						NotifyAttributeChanged(Configuration3Name);
					}
					if (Conf3Name != null)
					{
						IsModifiedFromDefault = true;
					}
					break;

				default:
					attributeExists = false;
					break;
			}

			return attributeExists;
		}


		/// <summary>
		/// Every change notification in this class passes through here. While
		/// NotifyAttributeChanges is false, ids are dropped rather than queued, so nothing is
		/// replayed when it is switched back on.
		/// </summary>
		protected override void NotifyAttributeChanged(string attributeId)
		{
			if (m_notifyAttributeChanges)
			{
				base.NotifyAttributeChanged(attributeId);
			}
			
		}
		#endregion
	}

}
