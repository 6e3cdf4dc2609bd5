/*
 * Keeps an ID reader's settings as three packed integer words plus a few plain values, and exposes
 * each option as a property that reads or rewrites its own bits. Each word and string has a
 * current copy and an _Orig copy. The whole-word setters and Set_ methods store a value read from
 * the device into both copies. The single-option setters change only the current copy, so the
 * matching _HasChanged property turns true. Every change raises PropertyChanged for bound screens
 * unless m_bCanRaiseEvent is false, as it is during construction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace GarlaFen
{
	/// <summary>
	/// This is the class you can use to read/write all settings available on your ID reader.
	/// </summary>
	public class ReaderSettings : INotifyPropertyChanged
	{
		#region Bit masks ***********************************************************************
		/// <summary>
		/// Masks for the IdCodeFormat word: InitialCharacter uses bits 0-2, RecordDelimiter bits 3,
		/// 4 and 7, and TagTypeIdentifierStyle bits 5-6. The setters OR enum values in without
		/// shifting, so each enum value must already sit inside its mask.
		/// </summary>
		const int MASK_InitialCharacter        = 0x0007;
		const int MASK_RecordDelimiter         = 0x0098;
		const int MASK_TagTypeIdentifierStyle  = 0x0060;
		const int MASK_CountryCodeIsNumeric    = 0x0100;
		const int MASK_LeadingZero             = 0x0200;
		const int MASK_RawFormat               = 0x0400;
		const int MASK_SendCommandPrompt       = 0x0800;
		const int MASK_SendDuplicatesNew       = 0x3000; // Bits 12&13
		/// <summary>
		/// TransmitHexa, SendDuplicates and TimeStamp sit at bits 16, 18 and 19, above 16 bits;
		/// they survive loading because the IdCodeFormat setter keeps the low 24 bits.
		/// </summary>
		const int MASK_TransmitHexa            = 0x10000;
		const int MASK_SendDuplicates          = 0x40000;
		const int MASK_TimeStamp               = 0x80000;

		/// <summary>
		/// This is the only mask for the IdCodeMemorySetings word, covering bits 4-7 for
		/// SearchDuplicates; the other bits of the low byte keep their loaded values.
		/// </summary>
		const int MASK_SearchDuplicates        = 0x00F0;

		/// <summary>
		/// Masks for the VariousSettings word, which the whole-word setter cuts to 16 bits; bits
		/// not covered here are carried through unchanged by the option setters.
		/// </summary>
		const int MASK_PowerOnReading          = 0x0001;
		const int MASK_BluetoothOn             = 0x0004;
		const int MASK_BluetoothMasterMode     = 0x0040;
		const int MASK_BluetoothPairing        = 0x0080;
		const int MASK_ContinuousReading       = 0x0400;
		#endregion
		
		/// <summary>
		/// There is one lock per packed word, taken around each clear-then-OR step so that two
		/// threads changing different options of the same word do not lose each other's bits. The
		/// getters and _Orig copies are read without locking.
		/// </summary>
		private object m_oLock_VariousSettings = new object();
		private object m_oLockIdCodeMemorySetings = new object();
		private object m_oLockIdCodeFormat = new object();

		/// <summary>
		/// While false, OnPropertyChanged drops every notification; the constructor holds it false
		/// while filling defaults, and BeginUpdate sets it false too.
		/// </summary>
		private bool m_bCanRaiseEvent;
		/// <summary>
		/// Accepts exactly twelve characters, each a hex digit in either case or '?'; it is
		/// anchored at both ends, so longer or shorter strings fail.
		/// </summary>
		private Regex m_oValidateBluetoothPairingID;

		/// <summary>
		/// Each _Orig field holds the value last loaded as the device's value, and the matching
		/// _HasChanged property compares it with the current field to tell whether that group
		/// differs.
		/// </summary>
		int m_iIdCodeFormat;
		int m_iIdCodeFormat_Orig;
		/// <summary>
		/// The fill and free levels have no _Orig copy; their _HasChanged properties always return
		/// false.
		/// </summary>
		int m_iIdBufferFreeLevel;
		int m_iVariousSettings;
		int m_iVariousSettings_Orig;
		int m_iIdMemoryFillLevel;
		int m_iIdCodeMemorySetings;
		int m_iIdCodeMemorySetings_Orig;
		int m_iTimeOn;
		int m_iTimeOn_Orig;

		/// <summary>
		/// The pairing ID is always stored upper-case, so the ordinal comparison in
		/// BluetoothPairingID_HasChanged is not thrown off by input case.
		/// </summary>
		string m_sBluetoothPairingID;
		string m_sBluetoothPairingID_Orig;
		
		string m_sBluetoothReaderName;
		string m_sBluetoothReaderName_Orig;
		

		/// <summary>
		/// Ctor
		/// </summary>
		public ReaderSettings()
		{
			// Raising stays off until the last line, so the defaults below notify nobody. The
			// whole-word setters leave current and _Orig equal, so every _HasChanged reads false
			// on a new instance.
			m_bCanRaiseEvent = false;
			m_oValidateBluetoothPairingID  = new Regex(@"^[0-9A-F?]{12}$", RegexOptions.IgnoreCase);

			IdCodeFormat = 0x000000;
			IdBufferFreeLevel = -1;
			VariousSettings = 0x00000;
			IdMemoryFillLevel = -1;
			IdCodeMemorySetings = 0x00;
			Set_BluetoothReaderName(String.Empty);
			Set_BluetoothPairingID(String.Empty);
			m_bCanRaiseEvent = true;
		}
		/// <summary>
		/// When you are setting several settings at once, call BeginUpdate before doing anything.
		/// Then the events won't be raised before you call EndUpdate
		/// </summary>
		public void BeginUpdate()
		{
			// Only the flag changes. Notifications requested while it is false are dropped, not
			// queued, so nothing missed is replayed later.
			m_bCanRaiseEvent = false;
		}
		/// <summary>
		/// End the update. Then the events will be raised
		/// </summary>
		public void EndUpdate()
		{
			// Re-enables notifications for later changes only.
			m_bCanRaiseEvent = true;
		}
		/// <summary>
		/// Used to know if we can rase events now
		/// </summary>
		public bool CanRaiseEvents
		{
			get { return m_bCanRaiseEvent; }
		}
		/// <summary>
		/// Raise the event that one of the settings has changed
		/// </summary>
		/// <param name="propertyName">The name of the setting that has changed</param>
		protected  void OnPropertyChanged(string propertyName)
		{
			// Both the flag and a null check on PropertyChanged gate the call, so with no
			// subscribers no event arguments are built.
			if (m_bCanRaiseEvent && PropertyChanged != null)
			{
				try
				{
					// Any exception thrown by a subscriber is caught and discarded, so a failing
					// handler never aborts the setter that changed the value. Subscribers after it
					// in the invocation list are not called for that change.
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
				catch (Exception)
				{
				}
			}
		}


		public event PropertyChangedEventHandler PropertyChanged;
		#region IdCodeFormat ******************************************************************

		/// <summary>
		/// Define what Initial character is transmited at the beginning of every ID tag
		/// </summary>
		public InitialCharacterValues InitialCharacter
		{
			// Casts the masked bits straight to the enum without shifting, so the enum values are
			// the in-word bit patterns; for example, a word of 0x0203 reads as 3.
			get { return (InitialCharacterValues)((m_iIdCodeFormat & MASK_InitialCharacter)); }

			set
			{
				// Comparing through the getter first means that assigning the current value
				// neither touches the word nor raises an event, and does not mark IdCodeFormat as
				// changed.
				if (InitialCharacter != value)
				{
					int iValue = (int)value;
					lock (m_oLockIdCodeFormat)
					{
						// Clears the three bits before ORing so that the old choice cannot merge
						// with the new one; for example, word 0x0205 set to 3 becomes 0x0200 and
						// then 0x0203.
						m_iIdCodeFormat &= ~MASK_InitialCharacter;
						m_iIdCodeFormat |= iValue;
					}

					OnPropertyChanged("InitialCharacter");
				}
			}
		}
		/// <summary>
		/// Define what Record delimiter character is transmited at the end of every ID tag
		/// </summary>
		public RecordDelimiterCharacterValues RecordDelimiterCharacter
		{
			get
			{
				// The delimiter bits are not contiguous (3, 4 and 7), so the enum values must use
				// that spread; for example, a word of 0x00A8 reads back as 0x88.
				return (RecordDelimiterCharacterValues)((m_iIdCodeFormat & MASK_RecordDelimiter));
			}

			set
			{
				if (RecordDelimiterCharacter != value)
				{
					int iValue = (int)value;
					lock (m_oLockIdCodeFormat)
					{
						// Example: word 0x0027 set to 0x18 loses nothing on clearing, because 0x27
						// shares no bits with 0x98, and becomes 0x003F after the OR.
						m_iIdCodeFormat &= ~MASK_RecordDelimiter;
						m_iIdCodeFormat |= iValue;
					}

					OnPropertyChanged("RecordDelimiterCharacter");
				}
			}
		}
		/// <summary>
		/// Define how to encode the type of the ID tag
		/// </summary>
		public TagTypeIdentifierValues TagTypeIdentifier
		{
			get { return (TagTypeIdentifierValues)(m_iIdCodeFormat & MASK_TagTypeIdentifierStyle); }

			set
			{
				if (TagTypeIdentifier != value)
				{
					int iValue = (int)value;
					lock (m_oLockIdCodeFormat)
					{
						// Example: word 0x0067 set to 0x20 is cleared to 0x0007, then ORed to
						// 0x0027.
						m_iIdCodeFormat &= ~MASK_TagTypeIdentifierStyle;
						m_iIdCodeFormat |= iValue;
					}

					OnPropertyChanged("TagTypeIdentifier");
				}
			}
		}
		/// <summary>
		/// Should we transmit the CountryCode has numeral, or RAW 
		/// </summary>
		public bool CountryCodeIsNumeric
		{
			get { return (m_iIdCodeFormat & MASK_CountryCodeIsNumeric) == MASK_CountryCodeIsNumeric; }

			set
			{
				if (CountryCodeIsNumeric != value)
				{
					lock (m_oLockIdCodeFormat)
					{
						// Sets or clears only this bit. The current word changes but
						// m_iIdCodeFormat_Orig does not, so IdCodeFormat_HasChanged becomes true;
						// for example, 0x0000 becomes 0x0100 against an _Orig of 0.
						if (value == true)   m_iIdCodeFormat |= MASK_CountryCodeIsNumeric;
						else				 m_iIdCodeFormat &= ~MASK_CountryCodeIsNumeric;
					}
					OnPropertyChanged("CountryCodeIsNumeric");
				}
			}
		}
		/// <summary>
		/// Should we add a leading '0' to the CountryCode?
		/// </summary>
		public bool LeadingZero
		{
			get { return (m_iIdCodeFormat & MASK_LeadingZero) == MASK_LeadingZero; }

			set
			{
				if (LeadingZero != value)
				{
					lock (m_oLockIdCodeFormat)
					{
						// Turning the bit back off restores the earlier word, so
						// IdCodeFormat_HasChanged returns to false whenever the word again equals
						// the loaded one.
						if (value == true)   m_iIdCodeFormat |= MASK_LeadingZero;
						else                 m_iIdCodeFormat &= ~MASK_LeadingZero;
					}
					OnPropertyChanged("LeadingZero");
				}
			}
		}
		/// <summary>
		/// In RAW format, after the RAW-Id-Code is transmited the reader transmits
		/// the serial number of the tag which was received
		/// </summary>
		public bool RawFormat
		{
			get { return (m_iIdCodeFormat & MASK_RawFormat) == MASK_RawFormat; }

			set
			{
				if (RawFormat != value)
				{
					lock (m_oLockIdCodeFormat)
					{
						if (value == true)  m_iIdCodeFormat |= MASK_RawFormat;
						else                m_iIdCodeFormat &= ~MASK_RawFormat;
					}
					OnPropertyChanged("RawFormat");
				}
			}
		}
		/// <summary>
		/// The reader transmit the command prompt string "_ACK>" at end of every ID tag
		/// </summary>
		public bool SendCommandPrompt
		{
			get { return (m_iIdCodeFormat & MASK_SendCommandPrompt) == MASK_SendCommandPrompt; }

			set
			{
				if (SendCommandPrompt != value)
				{
					// Without braces, the lock covers only the if/else, so the event below is
					// raised after the lock is released, just as in the braced setters.
					lock (m_oLockIdCodeFormat)
						if (value == true)  m_iIdCodeFormat |= MASK_SendCommandPrompt;
						else				m_iIdCodeFormat &= ~MASK_SendCommandPrompt;
					OnPropertyChanged("SendCommandPrompt");
				}
			}
		}
		/// <summary>
		/// Never, or always transmit the duplicated tag when reading the tag several time
		/// in a row
		/// </summary>
		public SendDuplicatesNew SendDuplicatesNew
		{
			// Two bits (12-13) give the patterns 0x0000, 0x1000, 0x2000 and 0x3000; an enum value
			// must equal one of these unshifted patterns to read back as itself.
			get { return (SendDuplicatesNew)(m_iIdCodeFormat & MASK_SendDuplicatesNew); }

			set
			{
				if (SendDuplicatesNew != value)
				{
					int iValue = (int)value;
					lock (m_oLockIdCodeFormat)
					{
						m_iIdCodeFormat &= ~MASK_SendDuplicatesNew;
						m_iIdCodeFormat |= iValue;
					}

					OnPropertyChanged("SendDuplicatesNew");
				}
			}
		}
		/// <summary>
		/// Should we transmit the tag in hexadecimal?
		/// </summary>
		public bool TransmitHexa
		{
			get { return (m_iIdCodeFormat & MASK_TransmitHexa) == MASK_TransmitHexa; }

			set
			{
				if (TransmitHexa != value)
				{
					lock (m_oLockIdCodeFormat)
						if (value == true) m_iIdCodeFormat |= MASK_TransmitHexa;
						else               m_iIdCodeFormat &= ~MASK_TransmitHexa;
					OnPropertyChanged("TransmitHexa");
				}
			}
		}
		/// <summary>
		/// Laying a ISO-FDX-B transponder in a steel cab may asymmetrically erased portions
		/// of data carried frame A and therefore incorrectly transmit the received tag code.
		/// To avoid this, enable the dependent parameter SEND DUPLICATES and enter the period up to 99 tenths of a second
		/// </summary>
		public bool SendDuplicates
		{
			// SendDuplicates (bit 18) and SendDuplicatesNew (bits 12-13) are separate fields of
			// the same word; setting one leaves the other untouched.
			get { return (m_iIdCodeFormat & MASK_SendDuplicates) == MASK_SendDuplicates; }

			set
			{
				if (SendDuplicates != value)
				{
					lock (m_oLockIdCodeFormat)
						if (value == true)   m_iIdCodeFormat |= MASK_SendDuplicates;
						else                 m_iIdCodeFormat &= ~MASK_SendDuplicates;
					OnPropertyChanged("SendDuplicates");
				}
			}
		}
		/// <summary>
		/// This option is useful in case of continuous reading where we remove and put back the tag
		/// several time without removing the antenna
		/// </summary>
		public bool TimeStamp
		{
			get { return (m_iIdCodeFormat & MASK_TimeStamp) == MASK_TimeStamp; }

			set
			{
				if (TimeStamp != value)
				{
					lock (m_oLockIdCodeFormat)
						if (value == true)   m_iIdCodeFormat |= MASK_TimeStamp;
						else                 m_iIdCodeFormat &= ~MASK_TimeStamp;
					OnPropertyChanged("TimeStamp");
				}
			}
		}
		#endregion
		#region IdBufferFreeLevel - ******************************************************************

		/// <summary>
		/// Get the number of space left on the reader (expressed in bytes)
		/// </summary>
		public int MemoryFreeLevel
		{
			get
			{
				// Returns the same field as IdBufferFreeLevel, so both names always read the same
				// value; it changes only through IdBufferFreeLevel or Set_IdBufferFreeLevel.
				return m_iIdBufferFreeLevel;
			}
		}

		#endregion
		#region VariousSettings *****************************************************************
		/// <summary>
		/// Switch on the reader as soon as battery is insert
		/// </summary>
		public bool PowerOnReading
		{
			get { return (m_iVariousSettings & MASK_PowerOnReading) == MASK_PowerOnReading; }

			set
			{
				if (PowerOnReading != value)
				{
					// Same pattern on VariousSettings: the word changes but
					// m_iVariousSettings_Orig does not, so VariousSettings_HasChanged stays true
					// until the word again equals the loaded value.
					lock (m_oLock_VariousSettings)
						if (value == true) m_iVariousSettings |= MASK_PowerOnReading;
						else               m_iVariousSettings &= ~MASK_PowerOnReading;
					OnPropertyChanged("PowerOnReading");
				}
			}
		}
		/// <summary>
		/// Switch on the Bluetooth emetter. (for example il switch the LED on the reader
		/// from GREEN to RED)
		/// </summary>
		public bool BluetoothOn
		{
			get { return (m_iVariousSettings & MASK_BluetoothOn) == MASK_BluetoothOn; }

			set
			{
				if (BluetoothOn != value)
				{
					lock (m_oLock_VariousSettings)
						if (value == true) m_iVariousSettings |= MASK_BluetoothOn;
						else               m_iVariousSettings &= ~MASK_BluetoothOn;
					OnPropertyChanged("BluetoothOn");
				}
			}
		}
		/// <summary>
		/// Defines Slave or Master mode for Bluetooth connection
		/// </summary>
		public bool BluetoothMasterMode
		{
			get { return (m_iVariousSettings & MASK_BluetoothMasterMode) == MASK_BluetoothMasterMode; }

			set
			{
				if (BluetoothMasterMode != value)
				{
					lock (m_oLock_VariousSettings)
						if (value == true) m_iVariousSettings |= MASK_BluetoothMasterMode;
						else               m_iVariousSettings &= ~MASK_BluetoothMasterMode;
					OnPropertyChanged("BluetoothMasterMode");
				}
			}
		}

		/// <summary>
		/// Bit 7 of VariousSettings. It only changes the stored word and is independent of the
		/// BluetoothPairingID string.
		/// </summary>
		public bool BluetoothPairing
		{
			get { return (m_iVariousSettings & MASK_BluetoothPairing) == MASK_BluetoothPairing; }

			set
			{
				if (BluetoothPairing != value)
				{
					lock (m_oLock_VariousSettings)
						if (value == true) m_iVariousSettings |= MASK_BluetoothPairing;
						else               m_iVariousSettings &= ~MASK_BluetoothPairing;
					OnPropertyChanged("BluetoothPairing");
				}
			}
		}

		public bool ContinuousReading
		{
			// Bit 10 of VariousSettings, set and cleared like the other single-bit options.
			get { return (m_iVariousSettings & MASK_ContinuousReading) == MASK_ContinuousReading; }

			set
			{
				if (ContinuousReading != value)
				{
					lock (m_oLock_VariousSettings)
						if (value == true) m_iVariousSettings |= MASK_ContinuousReading;
						else               m_iVariousSettings &= ~MASK_ContinuousReading;
					OnPropertyChanged("ContinuousReading");
				}
			}
		}
		#endregion
		#region IdMemoryFillLevel ***************************************************************

		public int MemoryFillLevel
		{
			get
			{
				// Reads the same field as IdMemoryFillLevel; this alias has no setter.
				return m_iIdMemoryFillLevel;
			}
		}
		#endregion
		#region IdCodeMemorySetings *************************************************************

		/// <summary>
		/// Defines how ISO-FDX-A and ISO-FDX-B tag are recognized during Animal Reading and Animal Code Transfer.
		/// 0: Reading OFF
		/// 2: Both families are recognized (a)
		/// 4: Only ISO-FDX-A Type A Family is recognized.
		/// 6: Only ISO-FDX-A Type B Family is recognized.
		/// 8: Only ISO-FDX-B Type A Family is recognized.
		/// 10: Only ISO-FDX-B Type B Family is recognized.
		/// (a) In case of Animal Code Transfert Memory Full may occur, see request 0x49
		/// </summary>
		public SearchDuplicatesLevel SearchDuplicates
		{
			// Returns bits 4-7 unshifted, so a value read this way is always between 0x00 and 0xF0
			// in steps of 0x10.
			get { return (SearchDuplicatesLevel)(m_iIdCodeMemorySetings & MASK_SearchDuplicates); }

			set
			{
				if (SearchDuplicates != value)
				{
					int iValue = (int)value;
					lock (m_oLockIdCodeMemorySetings)
					{
						// Clearing the high nibble then ORing keeps the low four bits as loaded;
						// for example, 0x13 set to 0x20 gives 0x03 and then 0x23.
						m_iIdCodeMemorySetings &= ~MASK_SearchDuplicates;
						m_iIdCodeMemorySetings |= iValue;
					}

					OnPropertyChanged("SearchDuplicates");
				}
			}
		}
		#endregion
		#region IdCodeFormat ********************************************************************

		/// <summary>
		/// When getter, get all 'colors format' parameters, regardles of the specific parameter
		/// that has changed the IdCodeFormat
		/// When setter, lazy setter: only apply the setting, without sending it
		/// to the reader. To send it to the reader, you must use the Set_IdCodeFormat() method
		/// </summary>
		public int IdCodeFormat
		{
			get { return m_iIdCodeFormat; }

			set
			{
				// Loading a whole word discards bits above 24 and sets both copies, so
				// IdCodeFormat_HasChanged becomes false and any pending single-option edits are
				// overwritten; for example, 0x01080203 is stored as 0x00080203.
				m_iIdCodeFormat = (value & 0x00FFFFFF);
				m_iIdCodeFormat_Orig = (value & 0x00FFFFFF);

				// Raises one event per option derived from the word so that each bound option
				// refreshes; no event is raised under the name IdCodeFormat itself.
				OnPropertyChanged("InitialCharacter");
				OnPropertyChanged("RecordDelimiterCharacter");
				OnPropertyChanged("TagTypeIdentifier");
				OnPropertyChanged("CountryCodeIsNumeric");
				OnPropertyChanged("LeadingZero");
				OnPropertyChanged("RawFormat");
				OnPropertyChanged("SendCommandPrompt");
				OnPropertyChanged("SendDuplicatesNew");
				OnPropertyChanged("TransmitHexa");
				OnPropertyChanged("SendDuplicates");
				OnPropertyChanged("TimeStamp");
			}
		}
		/// <summary>
		///  Indicate if one of the IdCodeFormat parameters has changed
		/// </summary>
		public Boolean IdCodeFormat_HasChanged
		{
			get
			{
				// This is a whole-word comparison, so toggling an option and then toggling it back
				// leaves the result false.
				return (m_iIdCodeFormat != m_iIdCodeFormat_Orig);
			}
		}

		#endregion
		#region IdBufferFreeLevel ***************************************************************
		/// <summary>
		/// Changing this setting doesn't change anything on the reader
		/// </summary>
		public int IdBufferFreeLevel
		{
			get { return m_iIdBufferFreeLevel; }

			set
			{
				// There is no equality check here, so every assignment raises the event even when
				// the value is unchanged; Set_IdBufferFreeLevel behaves the same way.
				m_iIdBufferFreeLevel = value;
				OnPropertyChanged("IdBufferFreeLevel");
			}
		}
		/// <summary>
		/// Useless: this setting is read from the reader, not write
		/// </summary>
		public Boolean IdBufferFreeLevel_HasChanged
		{
			get { return false; }
		}
		public void Set_IdBufferFreeLevel(int new_IdBufferFreeLevel)
		{
			m_iIdBufferFreeLevel = new_IdBufferFreeLevel;
			OnPropertyChanged("IdBufferFreeLevel");
		}
		#endregion
		#region VariousSettings *****************************************************************

		/// <summary>
		/// When getter, get all 'various settings' parameters, regardles of the specific
		/// parameter that has changed the VariousSettings
		/// When setter, lazy setter: only apply the setting, without sending it
		/// to the reader. To send it to the reader, you must use the Set_VariousSettings() method
		/// </summary>
		public int VariousSettings
		{
			get { return m_iVariousSettings; }

			set
			{
				// Keeps the low 16 bits in both copies, so VariousSettings_HasChanged becomes
				// false; for example, 0x12345 is stored as 0x2345.
				m_iVariousSettings = value & 0x0000FFFF;
				m_iVariousSettings_Orig = value & 0x0000FFFF;

				// Raises one event per bit option; no event is raised under the name
				// VariousSettings.
				OnPropertyChanged("PowerOnReading");
				OnPropertyChanged("BluetoothOn");
				OnPropertyChanged("BluetoothMasterMode");
				OnPropertyChanged("BluetoothPairing");
				OnPropertyChanged("ContinuousReading");
			}
		}
		/// <summary>
		/// Indicate if one of the VariousSettings parameters has changed
		/// </summary>
		public Boolean VariousSettings_HasChanged
		{
			get { return (m_iVariousSettings != m_iVariousSettings_Orig); }
		}

		#endregion
		#region IdMemoryFillLevel ***************************************************************
		/// <summary>
		/// Get the number of space left on the reader (expressed in bytes)
		/// </summary>
		public int IdMemoryFillLevel
		{
			get { return m_iIdMemoryFillLevel; }

			set
			{
				// Like IdBufferFreeLevel, this stores the value and raises the event without
				// comparing it to the old one.
				m_iIdMemoryFillLevel = value;
				OnPropertyChanged("IdMemoryFillLevel");
			}
		}
		/// <summary>
		/// Useless: this command is read from the reader, not write
		/// </summary>
		public Boolean IdMemoryFillLevel_HasChanged
		{
			get { return false; }
		}

		public void Set_IdMemoryFillLevel(int new_iIdMemoryFillLevel)
		{
			m_iIdMemoryFillLevel = new_iIdMemoryFillLevel;
			OnPropertyChanged("IdMemoryFillLevel");
		}
		#endregion
		#region IdCodeMemorySetings *************************************************************
		/// <summary>
		/// When getter, get all 'search duplicate and reading type' parameters, regardles of the specific
		/// parameter that has changed the IdCodeMemorySetings
		/// When setter, lazy setter: only apply the setting, without sending it
		/// to the reader. To send it to the reader, you must use the Set_IdCodeMemorySetings() method
		/// </summary>
		public int IdCodeMemorySetings
		{
			get { return m_iIdCodeMemorySetings; }

			set
			{
				// Keeps the low byte in both copies; for example, 0x1A3 is stored as 0xA3, and
				// IdCodeMemorySetings_HasChanged becomes false.
				m_iIdCodeMemorySetings = value & 0xFF;
				m_iIdCodeMemorySetings_Orig = value & 0xFF;

				OnPropertyChanged("SearchDuplicates");
			}
		}
		/// <summary>
		/// Indicate if one of the IdCodeMemorySetings parameters has changed
		/// </summary>
		public Boolean IdCodeMemorySetings_HasChanged
		{
			get { return (m_iIdCodeMemorySetings != m_iIdCodeMemorySetings_Orig); }
		}
		#endregion
		#region TimeOn ***************************************************************
		/// <summary>
		/// Define the time that the reader is still ON without doing anything
		/// </summary>
		public int TimeOn
		{
			get { return m_iTimeOn; }

			set
			{
				// Unlike Set_TimeOn, this setter neither clamps nor touches m_iTimeOn_Orig. The
				// value is stored as given, and TimeOn_HasChanged compares it with the loaded one.
				if (m_iTimeOn != value)
				{
					m_iTimeOn = value;
					OnPropertyChanged("TimeOn");
				}
			}
		}
		/// <summary>
		/// Has the setting changed? If yes, it will be transmited to the reader
		/// </summary>
		public bool TimeOn_HasChanged
		{
			get { return (m_iTimeOn != m_iTimeOn_Orig); }
		}
		/// <summary>
		/// Method used to set the internal variable to the same value as the reader.
		/// That doesn't change the reader, but makes sure that the TimeOn isn't empty and haven't change
		/// for now.
		/// </summary>
		/// <param name="new_TimeOn">Value to set</param>
		public void Set_TimeOn(int new_TimeOn)
		{
			// Clamps to 0-255 before storing into both copies: 300 becomes 255, -5 becomes 0, and
			// TimeOn_HasChanged then reads false.
			if (new_TimeOn < 0) new_TimeOn = 0;
			else if (new_TimeOn > 255) new_TimeOn = 255;
			m_iTimeOn = new_TimeOn;
			m_iTimeOn_Orig = new_TimeOn;
			
			OnPropertyChanged("TimeOn");
		}

		#endregion

		#region BluetoothPairingID ***************************************************************
		/// <summary>
		/// Getter and Setter of the 'pairingID'.
		/// The setter will raise an ArgumentOutOfRangeException if the value is invalid
		/// </summary>
		public String BluetoothPairingID
		{
			get{return m_sBluetoothPairingID;}
			set
			{
				// The comparison ignores case, so a value differing only in case from the stored
				// one is skipped entirely, with no validation and no event.
				if ( String.Compare(m_sBluetoothPairingID, value, true) != 0 )
				{
					// A null or empty value skips the pattern and clears the ID. Any other value
					// must match the twelve-character pattern, or the setter throws before the
					// field changes, leaving the old ID in place.
					if (!String.IsNullOrEmpty(value) && !m_oValidateBluetoothPairingID.IsMatch(value))
						throw new ArgumentOutOfRangeException("BluetoothPairingID", "This is not a valid Bluetooth device address");

					// Stores the value upper-case, so "00a0b1c2d3e4" becomes "00A0B1C2D3E4". Only
					// the current field changes, so BluetoothPairingID_HasChanged becomes true.
					m_sBluetoothPairingID = (value ?? String.Empty).ToUpper();
					OnPropertyChanged("BluetoothPairingID");
				}
			}
		}
		/// <summary>
		/// Has the pairingId changed and must be send to the reader?
		/// </summary>
		public bool BluetoothPairingID_HasChanged
		{
            // Uses an ordinal comparison, which works regardless of input case because both the
            // setter and Set_BluetoothPairingID store upper-case.
            get { return (m_sBluetoothPairingID != m_sBluetoothPairingID_Orig); }
		}
		/// <summary>
		/// Set the pairingID setting, without sending it to the reader
		/// </summary>
		/// <param name="new_BluetoothPairingID"></param>
		public void Set_BluetoothPairingID(String new_BluetoothPairingID)
		{
			// No pattern check is applied here, and the argument must be non-null since ToUpper is
			// called on it. Both copies are set, so BluetoothPairingID_HasChanged becomes false.
			m_sBluetoothPairingID = new_BluetoothPairingID.ToUpper();
			m_sBluetoothPairingID_Orig = new_BluetoothPairingID.ToUpper();
			OnPropertyChanged("BluetoothPairingID");
		}
		#endregion
		#region BluetoothReaderName ***************************************************************
		public String BluetoothReaderName
		{
			get { return m_sBluetoothReaderName; }

			set
			{
				// Uses a case-sensitive comparison, so a rename that changes only letter case
				// counts as a change, unlike BluetoothPairingID; no validation is applied.
				if  (String.Compare(m_sBluetoothReaderName, value, false) != 0 )
				{
					m_sBluetoothReaderName = value;
					OnPropertyChanged("BluetoothReaderName");
				}
			}
		}
		/// <summary>
		/// Indicate if one of the BluetoothSetting parameters has changed
		/// </summary>
		public bool BluetoothReaderName_HasChanged
		{
			// Only the property setter can make this true, since Set_BluetoothReaderName always
			// sets both copies to the same string.
			get { return m_sBluetoothReaderName != m_sBluetoothReaderName_Orig; }
		}
		/// <summary>
		/// Set the new value without sending it to the reader using the SetBLuetoothReaderName command
		/// </summary>
		/// <param name="new_sBluetoothReaderName">The new value</param>
		public void Set_BluetoothReaderName(String new_sBluetoothReaderName)
		{
			// Sets both copies, so BluetoothReaderName_HasChanged becomes false; the string is
			// stored as given, with no case change.
			m_sBluetoothReaderName = new_sBluetoothReaderName;
			m_sBluetoothReaderName_Orig = new_sBluetoothReaderName;
			OnPropertyChanged("BluetoothReaderName");
		}

		#endregion
	}
}
