/*
 * Converts a three-letter country code into its numeric code using a fixed in-memory table. The
 * private struct only pairs a code string with a number, and the static list holds one such pair
 * per country. getCountryCode is the only way in: it normalises the caller's string, walks the
 * list from the top, and returns the number from the first entry whose code matches exactly. It
 * returns -1 when nothing matches. The list is filled by the static field initialiser, so it is
 * ready before any lookup runs, and callers need no set-up call.
 */
using System;
using System.Collections.Generic;

namespace TagManager
{
    /// <summary>
    /// Lookup from a three-letter country code to its numeric code. The table is searched linearly,
    /// so its order only matters if a code were listed twice, in which case the first entry wins.
    /// </summary>
    public class CountryCodes
    {
        /// <summary>
        /// One table entry pairing a three-letter code with its numeric code.
        /// </summary>
        private struct CountryCode
        {
            /// <summary>
            /// The three-letter key that getCountryCode compares against the caller's input. The
            /// comparison is an exact match, so this value must already be upper-case with no
            /// padding for a lookup to find it. Because CountryCode is a struct, a foreach variable
            /// or a List indexer yields a copy. The public setter therefore cannot change an entry
            /// already stored in the list.
            /// </summary>
            public string Alpha { get; set; }
            /// <summary>
            /// The value handed back on a match. It is an int, so the leading zeros in the table
            /// literals are gone once stored: the AFG entry holds 4, not "004". A caller that needs
            /// the three-digit form must pad the number itself, for example 4.ToString("D3") gives
            /// "004".
            /// </summary>
            public int UNCode { get; set; }
            /// <summary>
            /// Sets both properties, so each entry built in the table is fully initialised. Nothing
            /// here checks the length, case or range of the arguments. A malformed entry would be
            /// stored as written and would only show up as a lookup that never matches.
            /// </summary>
            public CountryCode(string alph, int code)
            {
                // Stored exactly as passed, with no trimming or case change. The normalising
                // happens only on the lookup side, so an entry added as "gbr" or " GBR" could
                // never be matched by any input.
                this.Alpha = alph;
                // Stored unchanged. Adding an entry with -1 would make a real match look the same
                // as "not found" to callers.
                this.UNCode = code;
            }
        }

        /// <summary>
        /// The numbers are written with leading zeros for alignment only; in C# a leading zero does
        /// not make a literal octal, so 004 is simply 4 and 010 is 10. The table is built once per
        /// process and never changed afterwards. Every entry holds an upper-case code with no
        /// surrounding spaces, which is the form getCountryCode normalises its input to before
        /// comparing.
        /// </summary>
        private static List<CountryCode> codes = new List<CountryCode>()
        {
            new CountryCode("AFG", 004),
            new CountryCode("ALA", 248),
            new CountryCode("ALB", 008),
            new CountryCode("DZA", 012),
            new CountryCode("ASM", 016),
            new CountryCode("AND", 020),
            new CountryCode("AGO", 024),
            new CountryCode("AIA", 660),
            new CountryCode("ATA", 010),
            new CountryCode("ATG", 028),
            new CountryCode("ARG", 032),
            new CountryCode("ARM", 051),
            new CountryCode("ABW", 533),
            new CountryCode("AUS", 036),
            new CountryCode("AUT", 040),
            new CountryCode("AZE", 031),
            new CountryCode("BHS", 044),
            new CountryCode("BHR", 048),
            new CountryCode("BGD", 050),
            new CountryCode("BRB", 052),
            new CountryCode("BLR", 112),
            new CountryCode("BEL", 056),
            new CountryCode("BLZ", 084),
            new CountryCode("BEN", 204),
            new CountryCode("BMU", 060),
            new CountryCode("BTN", 064),
            new CountryCode("BOL", 068),
            new CountryCode("BIH", 070),
            new CountryCode("BWA", 072),
            new CountryCode("BVT", 074),
            new CountryCode("BRA", 076),
            new CountryCode("VGB", 092),
            new CountryCode("IOT", 086),
            new CountryCode("BRN", 096),
            new CountryCode("BGR", 100),
            new CountryCode("BFA", 854),
            new CountryCode("BDI", 108),
            new CountryCode("KHM", 116),
            new CountryCode("CMR", 120),
            new CountryCode("CAN", 124),
            new CountryCode("CPV", 132),
            new CountryCode("CYM", 136),
            new CountryCode("CAF", 140),
            new CountryCode("TCD", 148),
            new CountryCode("CHL", 152),
            new CountryCode("CHN", 156),
            new CountryCode("HKG", 344),
            new CountryCode("MAC", 446),
            new CountryCode("CXR", 162),
            new CountryCode("CCK", 166),
            new CountryCode("COL", 170),
            new CountryCode("COM", 174),
            new CountryCode("COG", 178),
            new CountryCode("COD", 180),
            new CountryCode("COK", 184),
            new CountryCode("CRI", 188),
            new CountryCode("CIV", 384),
            new CountryCode("HRV", 191),
            new CountryCode("CUB", 192),
            new CountryCode("CYP", 196),
            new CountryCode("CZE", 203),
            new CountryCode("DNK", 208),
            new CountryCode("DJI", 262),
            new CountryCode("DMA", 212),
            new CountryCode("DOM", 214),
            new CountryCode("ECU", 218),
            new CountryCode("EGY", 818),
            new CountryCode("SLV", 222),
            new CountryCode("GNQ", 226),
            new CountryCode("ERI", 232),
            new CountryCode("EST", 233),
            new CountryCode("ETH", 231),
            new CountryCode("FLK", 238),
            new CountryCode("FRO", 234),
            new CountryCode("FJI", 242),
            new CountryCode("FIN", 246),
            new CountryCode("FRA", 250),
            new CountryCode("GUF", 254),
            new CountryCode("PYF", 258),
            new CountryCode("ATF", 260),
            new CountryCode("GAB", 266),
            new CountryCode("GMB", 270),
            new CountryCode("GEO", 268),
            new CountryCode("DEU", 276),
            new CountryCode("GHA", 288),
            new CountryCode("GIB", 292),
            new CountryCode("GRC", 300),
            new CountryCode("GRL", 304),
            new CountryCode("GRD", 308),
            new CountryCode("GLP", 312),
            new CountryCode("GUM", 316),
            new CountryCode("GTM", 320),
            new CountryCode("GGY", 831),
            new CountryCode("GIN", 324),
            new CountryCode("GNB", 624),
            new CountryCode("GUY", 328),
            new CountryCode("HTI", 332),
            new CountryCode("HMD", 334),
            new CountryCode("VAT", 336),
            new CountryCode("HND", 340),
            new CountryCode("HUN", 348),
            new CountryCode("ISL", 352),
            new CountryCode("IND", 356),
            new CountryCode("IDN", 360),
            new CountryCode("IRN", 364),
            new CountryCode("IRQ", 368),
            new CountryCode("IRL", 372),
            new CountryCode("IMN", 833),
            new CountryCode("ISR", 376),
            new CountryCode("ITA", 380),
            new CountryCode("JAM", 388),
            new CountryCode("JPN", 392),
            new CountryCode("JEY", 832),
            new CountryCode("JOR", 400),
            new CountryCode("KAZ", 398),
            new CountryCode("KEN", 404),
            new CountryCode("KIR", 296),
            new CountryCode("PRK", 408),
            new CountryCode("KOR", 410),
            new CountryCode("KWT", 414),
            new CountryCode("KGZ", 417),
            new CountryCode("LAO", 418),
            new CountryCode("LVA", 428),
            new CountryCode("LBN", 422),
            new CountryCode("LSO", 426),
            new CountryCode("LBR", 430),
            new CountryCode("LBY", 434),
            new CountryCode("LIE", 438),
            new CountryCode("LTU", 440),
            new CountryCode("LUX", 442),
            new CountryCode("MKD", 807),
            new CountryCode("MDG", 450),
            new CountryCode("MWI", 454),
            new CountryCode("MYS", 458),
            new CountryCode("MDV", 462),
            new CountryCode("MLI", 466),
            new CountryCode("MLT", 470),
            new CountryCode("MHL", 584),
            new CountryCode("MTQ", 474),
            new CountryCode("MRT", 478),
            new CountryCode("MUS", 480),
            new CountryCode("MYT", 175),
            new CountryCode("MEX", 484),
            new CountryCode("FSM", 583),
            new CountryCode("MDA", 498),
            new CountryCode("MCO", 492),
            new CountryCode("MNG", 496),
            new CountryCode("MNE", 499),
            new CountryCode("MSR", 500),
            new CountryCode("MAR", 504),
            new CountryCode("MOZ", 508),
            new CountryCode("MMR", 104),
            new CountryCode("NAM", 516),
            new CountryCode("NRU", 520),
            new CountryCode("NPL", 524),
            new CountryCode("NLD", 528),
            new CountryCode("ANT", 530),
            new CountryCode("NCL", 540),
            new CountryCode("NZL", 554),
            new CountryCode("NIC", 558),
            new CountryCode("NER", 562),
            new CountryCode("NGA", 566),
            new CountryCode("NIU", 570),
            new CountryCode("NFK", 574),
            new CountryCode("MNP", 580),
            new CountryCode("NOR", 578),
            new CountryCode("OMN", 512),
            new CountryCode("PAK", 586),
            new CountryCode("PLW", 585),
            new CountryCode("PSE", 275),
            new CountryCode("PAN", 591),
            new CountryCode("PNG", 598),
            new CountryCode("PRY", 600),
            new CountryCode("PER", 604),
            new CountryCode("PHL", 608),
            new CountryCode("PCN", 612),
            new CountryCode("POL", 616),
            new CountryCode("PRT", 620),
            new CountryCode("PRI", 630),
            new CountryCode("QAT", 634),
            new CountryCode("REU", 638),
            new CountryCode("ROU", 642),
            new CountryCode("RUS", 643),
            new CountryCode("RWA", 646),
            new CountryCode("BLM", 652),
            new CountryCode("SHN", 654),
            new CountryCode("KNA", 659),
            new CountryCode("LCA", 662),
            new CountryCode("MAF", 663),
            new CountryCode("SPM", 666),
            new CountryCode("VCT", 670),
            new CountryCode("WSM", 882),
            new CountryCode("SMR", 674),
            new CountryCode("STP", 678),
            new CountryCode("SAU", 682),
            new CountryCode("SEN", 686),
            new CountryCode("SRB", 688),
            new CountryCode("SYC", 690),
            new CountryCode("SLE", 694),
            new CountryCode("SGP", 702),
            new CountryCode("SVK", 703),
            new CountryCode("SVN", 705),
            new CountryCode("SLB", 090),
            new CountryCode("SOM", 706),
            new CountryCode("ZAF", 710),
            new CountryCode("SGS", 239),
            new CountryCode("SSD", 728),
            new CountryCode("ESP", 724),
            new CountryCode("LKA", 144),
            new CountryCode("SDN", 729),
            new CountryCode("SUR", 740),
            new CountryCode("SJM", 744),
            new CountryCode("SWZ", 748),
            new CountryCode("SWE", 752),
            new CountryCode("CHE", 756),
            new CountryCode("SYR", 760),
            new CountryCode("TWN", 158),
            new CountryCode("TJK", 762),
            new CountryCode("TZA", 834),
            new CountryCode("THA", 764),
            new CountryCode("TLS", 626),
            new CountryCode("TGO", 768),
            new CountryCode("TKL", 772),
            new CountryCode("TON", 776),
            new CountryCode("TTO", 780),
            new CountryCode("TUN", 788),
            new CountryCode("TUR", 792),
            new CountryCode("TKM", 795),
            new CountryCode("TCA", 796),
            new CountryCode("TUV", 798),
            new CountryCode("UGA", 800),
            new CountryCode("UKR", 804),
            new CountryCode("ARE", 784),
            new CountryCode("GBR", 826),
            new CountryCode("USA", 840),
            new CountryCode("UMI", 581),
            new CountryCode("URY", 858),
            new CountryCode("UZB", 860),
            new CountryCode("VUT", 548),
            new CountryCode("VEN", 862),
            new CountryCode("VNM", 704),
            new CountryCode("VIR", 850),
            new CountryCode("WLF", 876),
            new CountryCode("ESH", 732),
            new CountryCode("YEM", 887),
            new CountryCode("ZMB", 894),
            new CountryCode("ZWE", 716)
        };

        /// <summary>
        /// Returns the numeric code for a three-letter code, or -1 when no entry matches. Input is
        /// trimmed and upper-cased first, so " gbr " finds the entry for "GBR" and returns 826. A
        /// null argument throws from Trim. An empty or whitespace-only string becomes empty,
        /// matches nothing, and yields -1.
        /// </summary>
        public static int getCountryCode(string alphaCode)
        {
            // Trim strips whitespace only at the two ends, including tabs and newlines, so
            // "\tusa\n" still reaches the table as "USA". Spaces inside the string are kept, so "G
            // BR" stays five characters and ends in -1. Assigning back to the parameter leaves the
            // caller's own string untouched, since strings are immutable and the parameter is
            // passed by value.
            alphaCode = alphaCode.Trim();
            // ToUpperInvariant ignores the current culture. The codes in the table are plain A-Z letters, so
            // ordinary input compares as expected.
            alphaCode = alphaCode.ToUpperInvariant();
            // A plain linear scan in list order. Each lookup costs time in proportion to how far
            // down the table its entry sits. "USA" is near the end, so finding 840 first passes
            // over most entries. A code that is absent visits every entry before falling through
            // to -1. Nothing in this class modifies the list, so the enumeration is not
            // interrupted by changes made here.
            foreach (CountryCode code in CountryCodes.codes)
            {
                // Ordinal string equality, so an input that still differs in case or length after
                // normalising falls through to -1.
                if (alphaCode == code.Alpha)
                {
                    // Leaves the method at the first exact match without looking at later entries.
                    // A code listed twice can therefore never reach its second number. For input
                    // "aut", the normalised "AUT" matches its entry and the method returns 40.
                    return code.UNCode;
                }
            }
            // -1 can never be a real code here, because every value in the table is positive.
            return -1;
        }


    }
}
