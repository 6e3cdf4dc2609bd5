/*
 * Reads and writes sessions of RFID tag reads, each a TagGroup, as Excel workbooks or CSV text,
 * and keeps a recently used file list in the application settings. Export writes a Count, RFID and
 * Timestamp column followed by one column per user field name. The combined CSV export places a
 * line starting with an apostrophe before each group. The CSV import treats such lines as group
 * boundaries, so several groups can be read back from one file. Both importers use detect_columns
 * to locate the tag, time and count columns by header text, then build each TagRead with
 * read_tag_row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TagManager.Entities;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Microsoft.VisualBasic.FileIO;
using System.Diagnostics.CodeAnalysis;

namespace TagManager
{
    /// <summary>
    /// Utility for storing read session data to various file formats
    /// </summary>
    class FileStorage
    {
        /// <summary>
        /// The recent file list is trimmed only once it reaches MAX_FILES entries, and is then cut
        /// back to MIN_FILES entries, so it can hold 11 entries between trims.
        /// </summary>
        const int MAX_FILES = 12;
        const int MIN_FILES = 10;

        /// <summary>
        /// Builds a single-sheet workbook in memory and streams it to the file only after every row
        /// exists. Each data row gets one cell per entry of FieldNames, taken from FieldData at the
        /// same position, so FieldData must be at least that long.
        /// </summary>
        public static void SaveSession_Excel(TagGroup file, String filename, bool captions = true)
        {
            int row = 0;
            int col = 0;
            using (FileStream output = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                IWorkbook workbook = new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Sheet1");


                if (captions)
                {
                    IRow caption_row = sheet.CreateRow(row);

                    caption_row.CreateCell(col++).SetCellValue("Count");
                    caption_row.CreateCell(col++).SetCellValue("RFID");
                    caption_row.CreateCell(col++).SetCellValue("Timestamp");

                    if (file.FieldNames != null)
                    {
                        foreach (String name in file.FieldNames) caption_row.CreateCell(col++).SetCellValue(name);
                    }

                    // Data rows start below the caption row when captions are written, and at row
                    // 0 otherwise.
                    row++;
                }

                int count = 1;
                foreach (TagManager.Entities.TagRead tag in file.Tags)
                {
                    IRow irow = sheet.CreateRow(row);
                    int cell = 0;
                    irow.CreateCell(cell++).SetCellValue(count++);
                    irow.CreateCell(cell++).SetCellValue(((TagManager.RFIDTag)tag.RFID).ToString(Properties.Settings.Default.Tag_Display_Format));
                    // A read without a timestamp gets an empty cell rather than no cell, so later
                    // columns stay aligned.
                    irow.CreateCell(cell++).SetCellValue(tag.Timestamp.HasValue ? tag.Timestamp.Value.ToString() : "");
                    for (int i = 0; i < file.FieldNames.Count(); i++)
                    {
                        irow.CreateCell(cell++).SetCellValue(tag.FieldData[i]);
                    }
                    row++;
                }
                workbook.Write(output);
            }
        }
        /// <summary>
        /// Shared by the single and combined CSV exports. It writes a header line and then one
        /// numbered line per tag. Only the user field values pass through csv_field; the RFID and
        /// timestamp are written as they are.
        /// </summary>
        private static void print_file_csv(TagGroup file, StreamWriter output)
        {
            var delim = LangManager.GetSeparator();

            string headers = "Count,RFID,Timestamp";
            if (file.FieldNames != null) foreach (String name in file.FieldNames) headers += delim + name;
            output.WriteLine(headers);


            int count = 1;
            foreach (TagManager.Entities.TagRead tag in file.Tags)
            {
                String line = (count++) + delim
                    + ((TagManager.RFIDTag)tag.RFID).ToString(Properties.Settings.Default.Tag_Display_Format) + delim
                    + tag.Timestamp.ToString();
                if (tag.FieldData != null) foreach (String data in tag.FieldData) line = line + delim + csv_field(data);
                output.WriteLine(line);
            }
        }
        /// <summary>
        /// Quotes a value only when it contains a comma or semicolon, the two delimiters the
        /// importer splits on, and doubles any embedded quotes. For example, a;b"c becomes
        /// "a;b""c". A value with quotes but no delimiter, or null, is returned unchanged.
        /// </summary>
        private static String csv_field(String value)
        {
            if (value == null || value.IndexOfAny(new[] { ',', ';' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        public static void SaveSession_CSV(TagGroup file, String filename)
        {
            using (StreamWriter output = new StreamWriter(filename))
            {
                print_file_csv(file, output);
            }
        }
        /// <summary>
        /// Writes the groups one after another into one file, each preceded by a marker line such
        /// as 'North (42 records). import_csv_file reads that marker back as a group name.
        /// </summary>
        public static void SaveSessions_CombinedCsv(TagGroup[] files, String filename)
        {

            using (StreamWriter output = new StreamWriter(filename))
            {
                foreach (TagGroup tg in files)
                {
                    // The leading apostrophe is what import_csv_file uses to recognise a group
                    // header. Wrapping the line in csv_field keeps a name containing a delimiter
                    // in the first field.
                    output.WriteLine(csv_field("'" + tg.Name + " (" + tg.TagCount + " records)"));
                    print_file_csv(tg, output);
                }
            }
        }
        /// <summary>
        /// Chooses the importer by extension alone. The check ignores case, so .CSV and .Txt are
        /// parsed as text, and every other extension goes to the workbook reader.
        /// </summary>
        public static TagGroup[] ImportFile(String filename)
        {
            FileInfo finfo = new FileInfo(filename);
            if (!finfo.Exists) throw new Exception("File does not exist.");

            TagGroup[] tgs;
            if (new string[] { ".csv", ".txt" }.Contains(finfo.Extension.ToLower()))
            {
                tgs = import_csv_file(finfo);
            }
            else
            {
                tgs = import_excel_file(finfo);
            }
            return tgs;
        }

        /// <summary>
        /// Runs as a small state machine over the rows. An apostrophe line starts a new group, the
        /// next row is read as column headers, and the rows after it are tags. Data before any
        /// apostrophe line belongs to a group named after the file. A group that ends with no tags
        /// is dropped.
        /// </summary>
        private static TagGroup[] import_csv_file(FileInfo file_info)
        {
            List<TagGroup> tagfiles = new List<TagGroup>();

            using (TextFieldParser parser = new TextFieldParser(file_info.FullName))
            {
            var row_no = 0;
            parser.SetDelimiters(new string[] { ",", ";" });
            // Behavior for embedded delimite: A field enclosed within double-quote characters 
            // (toss characters out, make field become part of inside) or presence of a single double-quote 
            // inside a quoted field (add single quote infront, embedded quote part of data)
            TagGroup tagFile = new TagGroup();
            int col_tag = -1;
            int col_time = -1;
            int col_count = -1;

            tagFile.Name = file_info.Name;
            tagFile.Tags = new List<TagRead>();
            tagFile.FieldNames = new List<String>();

            while (!parser.EndOfData)
            {
                //Process row
                String[] fields = parser.ReadFields();
                // row_no counts rows from 1 and is used only in the import error message.
                row_no++;

                if (fields.Length == 0) continue;

                if (fields[0].StartsWith("'"))
                {
                    // This is a group header
                    if (tagFile.Tags.Count > 0)
                    {
                        tagFile.TagCount = tagFile.Tags.Count;
                        tagfiles.Add(tagFile);
                    }
                    tagFile = new TagGroup();
                    tagFile.Tags = new List<TagRead>();
                    tagFile.FieldNames = new List<string>();
                    // Resetting col_tag makes the next row be parsed as the new group's column
                    // headers.
                    col_tag = -1;

                    tagFile.Name = fields[0].Substring(1);
                    int endpos = tagFile.Name.LastIndexOf('(');
                    
                    // Trims the name at its last '(' to drop the record count. For example, North
                    // (42 records) becomes North. A '(' at position 0 is kept, because endpos must
                    // be positive.
                    if (endpos > 0) tagFile.Name = tagFile.Name.Substring(0, endpos).Trim();
                    // Note: quietly strip off ' (count records)' if present.
                }
                else if (col_tag < 0)
                {
                    // This is the field headers
                    detect_columns(fields, out col_tag, out col_time, out col_count, tagFile.FieldNames);
                }
                else
                {
                    try
                    {
                        // Any parse failure aborts the whole import, reporting the row number and
                        // the inner message.
                        tagFile.Tags.Add(read_tag_row(fields, col_tag, col_time, col_count));
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("File import error on line " + row_no + ": " + ex.Message);
                    }
                }
            }

            // Closes the last group, since no header row follows it to trigger the add.
            if (tagFile.Tags.Count > 0)
            {
                tagFile.TagCount = tagFile.Tags.Count;
                tagfiles.Add(tagFile);
            }

            return tagfiles.ToArray();
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        private static TagGroup[] import_excel_file(FileInfo file_info)
        {
            IWorkbook workbook;
            try
            {
                // An unreadable or unsupported file makes the import return an empty array instead
                // of throwing.
                workbook = WorkbookFactory.Create(file_info.FullName);
            }
            catch
            {
                workbook = null;
            }

            if (workbook == null || workbook.NumberOfSheets == 0) return new TagGroup[] { };

            // Only the first sheet is read, and it becomes one group named after the file.
            var sheet = workbook.GetSheetAt(0);
            TagGroup tagFile = new TagGroup();
            tagFile.Name = file_info.Name;

            // Try to find the headers first, these'll tell us which field is which
            int col_tag = -1;
            int col_time = -1;
            int col_count = -1;

            int rownum;

            // We'll try first 3 rows, not including initial empty lines.
            int lastrow = sheet.LastRowNum + 1;
            // Rows 0 to 2 are tried as headers. A missing row still uses up one of the three
            // attempts. The loop stops at the first row that yields a tag column, which leaves
            // rownum pointing at that header row.
            for (rownum = 0; rownum < 3 && rownum < lastrow; rownum++)
            {
                IRow headers = sheet.GetRow(rownum);
                if (headers == null) continue;

                List<string> header_list = new List<string>();

                for (int i = 0; i < headers.LastCellNum; i++)
                {
                    ICell cell = headers.GetCell(i);
                    header_list.Add(cell == null ? "" : cell.ToString());
                }

                // FieldNames is rebuilt for each attempt, so only the header row finally chosen
                // supplies the field names.
                tagFile.FieldNames = new List<String>();
                detect_columns(header_list.ToArray(), out col_tag, out col_time, out col_count, tagFile.FieldNames);

                if (col_tag >= 0) break;
            }
            if (col_tag < 0) throw new Exception("No RFID data found in file.");

            tagFile.Tags = new List<TagRead>();

            // Read all subsequent lines as RFID tags.
            for (int i = rownum + 1; i < lastrow; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row == null) continue;
                try
                {
                    // Each cell's text comes from its ToString, just like the parsed CSV strings.
                    tagFile.Tags.Add(read_tag_row(row.ToArray(), col_tag, col_time, col_count));
                }
                catch
                {
                    // The reported line is the zero-based sheet row index.
                    throw new Exception("File import error on line " + i + ".");
                }
            }

            tagFile.TagCount = tagFile.Tags.Count;

            return (new TagGroup[] { tagFile });
        }

        /// <summary>
        /// Classifies the headers case-insensitively. The first header containing RFID, TAG or EID
        /// is the tag column, the first header equal to TIMESTAMP is the time column, and COUNT
        /// counts only in position 0. Every other header, including later tag-like ones, becomes a
        /// user field. For example, Count, EID, Timestamp, Weight gives count 0, tag 1, time 2 and
        /// the user field Weight.
        /// </summary>
        private static void detect_columns(String[] headers, out int tag_col, out int time_col, out int count_col, IList<String> user_fields)
        {
            tag_col = -1;
            time_col = -1;
            count_col = -1;
            for (int i = 0; i < headers.Length; i++)
            {
                string header = headers[i].ToUpper();
                if (tag_col < 0 && (header.Contains("RFID") || header.Contains("TAG") || header.Contains("EID")))
                {
                    tag_col = i;
                }
                else if (time_col < 0 && header == "TIMESTAMP")
                {
                    time_col = i;
                }
                else if (i == 0 && header == "COUNT")
                {
                    count_col = i;
                }
                else
                {
                    user_fields.Add(headers[i]);
                }
            }
        }

        /// <summary>
        /// Turns one row into a TagRead. The tag column must parse to a non-empty RFID or the row
        /// throws. The count column is ignored. Every remaining column is added to FieldData in its
        /// original order, so the values line up with the field names that detect_columns
        /// collected.
        /// </summary>
        private static TagRead read_tag_row(object[] row, int tag_col, int time_col, int count_col)
        {
            RFIDTag rfid = RFIDTag.Empty;
            List<String> fields = new List<string>();
            DateTime? timestamp = null;
            for (int i = 0; i < row.Length; i++)
            {
                String data = row[i].ToString();
                if (i == tag_col)
                {
                    rfid = RFIDTag.FromString(data, RFIDTag.RFIDParseMode.FullTagRightAligned);
                    if (rfid == RFIDTag.Empty)
                        throw new Exception("Invalid RFID");
                }
                else if (i == time_col)
                {
                    // DateTime.Parse uses the current culture. A row with an empty timestamp cell
                    // leaves the timestamp unset.
                    timestamp = String.IsNullOrWhiteSpace(data) ? (DateTime?)null : DateTime.Parse(data);
                }
                else if (i == count_col)
                {
                    // Record counter
                }
                else
                {
                    fields.Add(data);
                }
            }
            TagRead tr = new TagRead();
            tr.RFID = rfid;
            tr.Timestamp = timestamp;
            tr.FieldData = fields;
            return tr;
        }

        public static IList<string> RecentFiles()
        {
            // Returns the stored list, or an empty array when nothing has been saved yet.
            TagManager.Entities.Settings s = DatabaseManager.Instance.GetParameterValues("Application", "RecentFiles");
            return s.UserValues != null ? s.UserValues : new string[] { };
        }

        public static void AddRecentFile(String filename)
        {
            // Moves the file to the front of the list, removing any earlier entry with exactly the
            // same string (the comparison is case-sensitive), then trims the list and saves it.
            // For example, a list of 11 grows to 12 and is cut to 10.
            TagManager.Entities.Settings s = DatabaseManager.Instance.GetParameterValues("Application", "RecentFiles");
            List<String> rfs = new List<String>();
            if (s.UserValues != null)
            {
                rfs.AddRange(s.UserValues);
            }
            rfs.RemoveAll(x => x == filename);
            rfs.Insert(0, filename);
            if (rfs.Count >= MAX_FILES)
            {
                while (rfs.Count > MIN_FILES) rfs.RemoveAt(MIN_FILES);
            }
            s.UserValues = rfs;
            DatabaseManager.Instance.SaveParameterValues(s);
        }
        public static void RemoveRecentFiles(String[] filenames)
        {
            TagManager.Entities.Settings s = DatabaseManager.Instance.GetParameterValues("Application", "RecentFiles");
            List<String> rfs = new List<String>();
            // With nothing stored there is nothing to remove, so nothing is saved.
            if (s.UserValues == null) return;
            rfs.AddRange(s.UserValues);
            foreach (String fn in filenames)
            {
                rfs.RemoveAll(x => x == fn);
            }
            s.UserValues = rfs;
            DatabaseManager.Instance.SaveParameterValues(s);
        }
    }
}
