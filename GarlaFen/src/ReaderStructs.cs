/*
 * Holds value types for data taken from a reader: a file entry, an RFID tag packed into one 64-bit
 * number, and a tag reading. RFIDTag parses reader text in several layouts (TR, AVID, 9 digits, 10
 * hex digits, country code plus ID), with an optional trailing 12-digit timestamp, and formats the
 * number back according to tag type and display format. Empty, the all-ones value, is what parsing
 * returns on failure, and ToString turns it into "". Equality looks only at the animal bit,
 * country code and ID, so type and timestamp never affect ==.
 */
using System;
using System.Linq;

namespace GarlaFen
{
    /// <summary>
    /// A null created date, count or field list means the reader did not supply that value.
    /// </summary>
    public struct ReaderFile
    {

        public ReaderFile(string name, object id, DateTime? created = null, int? count = null, string[] fields = null)
        {
            _name = name;
            _id = id;
            _created = created;
            _count = count;
            _fields = fields;
        }

        private string _name;
        private object _id;
        private DateTime? _created;
        private int? _count;
        private string[] _fields;

        public string Name { get { return _name; } }
        public object ID { get { return _id; } }
        public DateTime? CreatedDate { get { return _created; } }
        public int? Count { get { return _count; } }
        public string[] Fields { get { return _fields; } }
    }


    /// <summary>
    /// RFID tag number with its tag type and optional reader stamped date and time
    /// </summary>
    public struct RFIDTag
    {
        /// <summary>
        /// Because == ignores bits 48–62 and the type, any tag whose top bit, 10 country-code bits
        /// and 38 ID bits are all set also compares equal to Empty.
        /// </summary>
        public static readonly RFIDTag Empty = new RFIDTag( UInt64.MaxValue );

        /// <summary>
        /// Reads the first 8 bytes little-endian: byte i fills bits 8i to 8i+7, so
        /// {1,0,0,0,0,0,0,0} gives 1. Extra bytes are ignored.
        /// </summary>
        public RFIDTag( byte[] tagBytes, eTagType tagType = eTagType.Unknown, DateTime? ts = null )
        {
            this.rfid = 0;
            for(int i = 0; i < 8; i++)
            {
                this.rfid = this.rfid + (((ulong)tagBytes[i]) << (i * 8));
            }//end for

            // For FDXA and TRV, only the low 40 bits are kept, which is the 10 hex digits that
            // ToString prints for these types.
            if(tagType == eTagType.FDXA || tagType == eTagType.TRV)
            {
                //Mask to delete last byte
                this.rfid = this.rfid & ((ulong)0xFFFFFFFFFF);
            }//end if

            this.type = tagType;
            this.timestamp = ts;
        }//end constructor

        /// <summary>
        /// Applies the same 40-bit masking as the byte constructor.
        /// </summary>
        public RFIDTag( ulong tagValue, eTagType tagType = eTagType.Unknown, DateTime? ts = null )
        {
            this.rfid = tagValue;

            if(tagType == eTagType.FDXA || tagType == eTagType.TRV)
            {
                //Mask to delete last byte
                this.rfid = this.rfid & ((ulong)0xFFFFFFFFFF);
            }//end if

            this.type = tagType;
            this.timestamp = ts;
        }//end constructor

        public RFIDTag( ushort CCode, ulong ID, eTagType tagType = eTagType.Unknown, DateTime? ts = null )
        {
            // Sets bit 63 (the animal bit), places CCode at bit 38 and ORs ID into the low bits.
            // For example, CCode 999 and ID 12345678 read back as CCode 999 and ID 12345678.
            this.rfid = 0x8000000000000000L | (((ulong)CCode) << 38) | ID;
            this.type = tagType;
            this.timestamp = ts;
        }

        public ushort CCode
        {
            get
            {
                // Country code taken from bits 38–47, giving 0 to 1023.
                return (ushort)((rfid >> 38) & 0x000003FF);
            }
        }

        public ulong ID
        {
            get
            {
                // National ID taken from the low 38 bits.
                return rfid & 0x0000003FFFFFFFFF;
            }
        }

        public bool AnimalBit
        {
            get
            {
                return (rfid & 0x8000000000000000) != 0x00;
            }
        }

        public eTagType Type
        {
            get
            {
                return this.type;
            }
        }

        public DateTime? Timestamp
        {
            get
            {
                return this.timestamp;
            }
        }

        public bool HasTimestamp
        {
            get
            {
                return this.timestamp.HasValue;
            }
        }



        /// <summary>
        /// The 64 bits are reinterpreted as a signed value, so Empty converts to -1.
        /// </summary>
        public static implicit operator long( RFIDTag tag )
        {
            return (long)tag.rfid;
        }

        /// <summary>
        /// No masking is applied; the type is left at its default value and there is no timestamp.
        /// </summary>
        public static implicit operator RFIDTag( long tag )
        {
            return new RFIDTag() { rfid = (ulong)tag };
        }


        public static bool operator ==( RFIDTag a, RFIDTag b )
        {
            // Type and timestamp are not compared, so the same number read as HDX and as FDXB
            // compares equal.
            return a.AnimalBit == b.AnimalBit && a.ID == b.ID && a.CCode == b.CCode;
        }

        public static bool operator !=( RFIDTag a, RFIDTag b )
        {
            return !( a == b );
        }


        public override bool Equals(object obj)
        {
            if( obj is RFIDTag ) return (RFIDTag)obj == this;
            return false;
        }

        public override int GetHashCode()
        {
            // Built only from CCode and the low 32 bits of ID, so tags that are equal under ==
            // always give the same hash.
            return this.CCode << 22 | (int)this.ID;
        }



        public override string ToString()
        {
            return this.ToString( RfidDisplayFormat._16Digit );
        }

        public string ToString(RfidDisplayFormat format)
        {

            if (this == Empty) return string.Empty;
            switch (this.type)
            {
                case eTagType.HDX:
                case eTagType.FDXB:
                case eTagType.HDXIND:
                case eTagType.FDXBIND:
                case eTagType.Unknown:
                    // Number-style tag types share the display-format switch below; every branch
                    // returns, so control never reaches the FDXA case.
                    switch (format)
                    {
                        case RfidDisplayFormat._15Digit:
                            // CCode 999 and ID 12345678 give "999000012345678" here and "999
                            // 000012345678" in the 16-digit form.
                            return string.Format("{0:d3}{1:d12}", this.CCode, this.ID);

                        case RfidDisplayFormat._16Digit:
                        default:
                            return string.Format("{0:d3} {1:d12}", this.CCode, this.ID);

                        case RfidDisplayFormat._27Digit:
                            // With the animal bit set: the 14 bits from bit 49, the single bit 48,
                            // then the country code and ID. Without it: the top 12 bits and the
                            // low 52 bits.
                            if ((rfid & 0x8000000000000000L) != 0)
                                return string.Format("A {0:d5} {1:d1} {2:d3} {3:d12}",
                                    (ulong)(rfid >> 49) & 0x00003FFF, (ulong)(rfid >> 48) & 0x00000001, CCode, ID);
                            else
                                return string.Format("R {0:d4} {1:d16}", rfid >> 52, (ulong)rfid & 0x0FFFFFFFFFFFFF);

                        case RfidDisplayFormat.Hex:
                            return String.Format("{0:X16}", rfid).ToUpper();
                    }

                case eTagType.FDXA:
                    return String.Format("{0:X10}", rfid).ToUpper();

                case eTagType.AVID:
                    // Values above 999999999 are read as packed byte pairs using BitConverter's
                    // byte order. Smaller values are printed as 9 digits in groups of three, so
                    // 123456789 gives "AVID*123*456*789".
                    if (rfid > 999999999)//Value is huge, assume it's an hex string (Avid 20000000)
                    {
                        byte[] numb = new byte[8];
                        numb = BitConverter.GetBytes(rfid);
                        return string.Format("AVID*{0:D3}*{1:D3}*{2:D3}", ((int)numb[1] << 8) + numb[2], ((int)numb[3] << 8) + numb[4], ((int)numb[6] << 8) + numb[7]);
                    }
                    else
                    {
                        string avidRfid = string.Format("{0:D9}", (ulong)rfid);
                        return string.Format("AVID*{0}*{1}*{2}", avidRfid.Substring(0, 3), avidRfid.Substring(3, 3), avidRfid.Substring(6, 3));
                    }

                case eTagType.TRV:
                    // Prints bits 32–39, 16–31 and 0–15 in hex, so 0x12ABCD5678 gives "TR
                    // 12-ABCD-5678".
                    return String.Format("TR {0:X2}-{1:X4}-{2:X4}",
                        (ushort)((rfid >> 32) & 0x000000FF),
                        (ushort)((rfid >> 16) & 0x0000FFFF),
                        (ushort)(rfid & 0x000000000000FFFF)).ToUpper();
                default:
                    return string.Empty;
            }//end switch
        }

        /// <summary>
        /// Uses BitConverter's byte order, which matches the byte constructor's order on
        /// little-endian platforms.
        /// </summary>
        public byte[] ToArray()
        {
            return BitConverter.GetBytes( this.rfid );
        }

        /// <summary>
        /// FullTagRightAligned reads a full tag as FromString(string) does (the last 15 digits
        /// count). AnyLengthRightAligned also takes a shorter all-digit number as the right end of
        /// the tag: "12345" gives country code 0 and ID 12345.
        /// </summary>
        public enum RFIDParseMode
        {
            FullTagRightAligned,
            AnyLengthRightAligned
        }

        public static RFIDTag FromString(string txt, RFIDParseMode mode)
        {
            // Padding an all-digit string shorter than 15 digits to 15 also stops 9- or 10-digit
            // numbers from being read as AVID or FDXA. Any other input, and FullTagRightAligned,
            // go to FromString unchanged.
            if (mode == RFIDParseMode.AnyLengthRightAligned)
            {
                string digits = txt.Replace(" ", "");
                if (digits.Length > 0 && digits.Length < 15 && digits.All(char.IsDigit))
                    txt = digits.PadLeft(15, '0');
            }
            return FromString(txt);
        }

        public static RFIDTag FromString(string txt, bool strict_length=true)
        {
            DateTime? ts = null;

            const string STS_STR_FORMAT = "yyMMddHHmmss";
            bool ts_success = false;

            // remove leading stx/'I' and all spaces
            txt = txt.TrimStart('\x02', 'I');
            txt = txt.Replace(" ", "");

            // Only these lengths can carry a 12-character yyMMddHHmmss timestamp; for example, a
            // 15-digit tag followed by 12 timestamp digits is 27 characters long.
            if (txt.Length == 21 ||
                txt.Length == 22 ||
                txt.Length >= 26)
            {
                string str_ts = txt.Substring(txt.Length - 12);

                try { ts = DateTime.ParseExact(str_ts, STS_STR_FORMAT, System.Globalization.CultureInfo.InvariantCulture); ts_success = true; }
                catch { }

                //Remove rfid added when returning the command
                if (ts_success)
                {
                    txt = txt.Substring(0, txt.Length - 12);
                }
                else if (txt.Length == 34)
                {
                    txt = txt.Substring(0, txt.Length - 12);
                }
                else
                {
                    ts = null;
                }
            }

            // Every "TR" and every dash is removed; exactly 10 hex digits must remain, or Empty is
            // returned.
            if (txt.StartsWith("TR"))
            {
                txt = txt.Replace("TR", "").Replace("-", "");
                return txt.Length == 10 ? new RFIDTag(Convert.ToUInt64(txt, 16), eTagType.TRV, ts) : Empty;
            }

            // After "AVID" and the asterisks are removed, exactly 9 digits must remain.
            if (txt.StartsWith("AVID"))
            {
                txt = txt.Replace("AVID", "").Replace("*", "");
                return txt.Length == 9 ? new RFIDTag(UInt64.Parse(txt), eTagType.AVID, ts) : Empty;
            }

            // remove stx, etx, leading INLAXH zeros
            txt = txt.TrimStart('\x02', 'I', 'L', 'X', '#', 'H');
            // A string that is exactly 10 characters keeps a leading A or F, because that letter
            // can be a hex digit of an FDXA number.
            if (txt.Length != 10) txt = txt.TrimStart('\x02', 'I', 'L', 'A', 'X', '#', 'H', 'F');

            if (txt.Length == 9)
            {
                UInt64 num;
                // Any 9-digit number fits in UInt32; a non-digit character makes this return
                // Empty.
                try { num = UInt32.Parse(txt); }
                catch { return Empty; }

                return new RFIDTag(num, eTagType.AVID, ts);
            }


            // Ten characters are read as hexadecimal and stored as FDXA, which keeps the low 40
            // bits.
            if (txt.Length == 10)
            {
                UInt64 value;
                try { value = Convert.ToUInt64(txt, 16); }
                catch { return Empty; }

                return new RFIDTag(value, eTagType.FDXA, ts); // fdx-a Destron
            }

            // This is a bit risky, we do not know if the string is always stx/etx delimited
            // if we need stx/etx this below must be changed

            if (txt.Length < 15)
                return Empty;

            // Only the last 15 characters count. For example, a 22-digit string whose final 12
            // digits are not a valid timestamp keeps all 22 digits, and the first 7 are dropped
            // here.
            txt = txt.Substring(txt.Length - 15);

            ushort ccode;
            UInt64 number;
            
            try
            {
                 // The first 3 digits become the country code and the next 12 become the ID; a
                 // non-digit character returns Empty.
                 ccode= ushort.Parse(txt.Substring(0, 3));
                 number = UInt64.Parse(txt.Substring(3, 12));
            }catch(FormatException)
            {
                return Empty;
            }

            // A country code plus ID string carries no type information, so the tag is marked
            // Unknown.
            return new RFIDTag(ccode, number, eTagType.Unknown, ts);
        }


        #region everything else?

        private eTagType type;
        /// <summary>
        /// The packed 64-bit tag value that all the accessors and formatters read.
        /// </summary>
        private UInt64 rfid;


        private DateTime? timestamp;


        #endregion

    }


    /// <summary>
    /// The reading's own Timestamp is stored separately from any timestamp inside Tag; Fields can
    /// be replaced after construction.
    /// </summary>
    public struct TagRead
    {
        private RFIDTag _tag;
        private DateTime? _timestamp;
        private string[] _fields;

        public TagRead(RFIDTag Tag, DateTime? Timestamp = null, string[] Fields = null)
        {
            _tag = Tag;
            _timestamp = Timestamp;
            _fields = Fields;
        }

        public RFIDTag Tag { get { return _tag; } }
        public DateTime? Timestamp { get { return _timestamp; } }
        public string[] Fields { get { return _fields; } set { _fields = value; } }
    }
}
