/*
 * Moves tag-read sessions (TagGroup) between the application and files, and keeps the recent-files
 * list. The writers emit a Count, RFID, Timestamp header plus the group's field names. Each
 * TagRead then gets one row with a 1-based count, the tag in the user's display format, its time
 * and its field data. ImportFile sends .csv and .txt files to a delimited parser that splits
 * groups at apostrophe title lines, and everything else to NPOI. Both paths find columns with
 * detect_columns and build reads with read_tag_row. The recent list lives in the
 * Application/RecentFiles settings record, accessed through DatabaseManager.
 */
namespace TagManager
{
    using System;
    using System.Collections.Generic;
    using GarlaFen;
    using System.Windows.Forms;
    using System.IO;
    using System.Linq;
	using TagManager.Properties;
    using TagManager.Entities;
    using TagRead = TagManager.Entities.TagRead;
	using NPOI.XSSF.UserModel;
	using NPOI.HSSF.UserModel;

	internal class FileStorage
    {
		private const int MAX_FILES = 12;
		private const int MIN_FILES = 10;
		
		/// <summary>
		/// Save the list of files as an Excel file to the given file: .xls names get the old
		/// binary format, any other name XLSX.
		/// </summary>
		/// <param name="file"></param>
		/// <param name="filename"></param>
		/// <param name="captions"></param>
		public static void SaveSession_Excel(TagGroup file, string filename, bool captions = true)
		{			
			// rownum carries on across the header and data rows. With captions the header is row 0
			// and data starts at row 1; without captions data starts at row 0.
			int rownum = 0;			
			int colnum;
			// FileMode.Create overwrites an existing file. The workbook is built in memory and
			// written to the stream only at the end.
			using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				NPOI.SS.UserModel.IWorkbook xslxWorkbook = Path.GetExtension(filename).ToLower() == ".xls" ? (NPOI.SS.UserModel.IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
				NPOI.SS.UserModel.ISheet sheet = xslxWorkbook.CreateSheet("Sheet1");
				if (captions)
				{
					NPOI.SS.UserModel.IRow hr = sheet.CreateRow(rownum);
					colnum = 0;
					hr.CreateCell(colnum++).SetCellValue("Count");
					hr.CreateCell(colnum++).SetCellValue("RFID");
					hr.CreateCell(colnum++).SetCellValue("Timestamp");
					if (file.FieldNames != null)
					{
						foreach (string field in file.FieldNames)
							hr.CreateCell(colnum++).SetCellValue(field);
					}
					rownum++;
				}

				int count = 1;
				foreach (TagRead read in file.Tags)
				{
					NPOI.SS.UserModel.IRow r = sheet.CreateRow(rownum);
					colnum = 0;
					r.CreateCell(colnum++).SetCellValue(count++);
					// The cast turns the stored long back into an RFIDTag so it can be formatted
					// with the Tag_Display_Format setting, the same one the CSV writer uses.
					r.CreateCell(colnum++).SetCellValue(((RFIDTag)read.RFID).ToString(TagManager.Properties.Settings.Default.Tag_Display_Format));
					r.CreateCell(colnum++).SetCellValue(read.Timestamp.HasValue ? read.Timestamp.Value.ToString() : "");
					// Field data is written by position, one cell per field name. Missing
					// FieldData entries are written as empty cells.
					for (int j = 0; j < file.FieldNames.Count(); j++)
						r.CreateCell(colnum++).SetCellValue(j < read.FieldData.Count() ? read.FieldData[j] : "");
					rownum++;
				}
				xslxWorkbook.Write(fs);
			}
		}

		private static string quote_csv(string value)
		{
			if (value == null || value.IndexOfAny(new[] { ',', ';', '"' }) < 0)
				return value;
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		private static void print_file_csv(TagGroup file, StreamWriter output)
		{
			// The separator comes from LangManager.GetSeparator. import_csv_file accepts both
			// comma and semicolon when reading the file back.
			string SEP = LangManager.GetSeparator();
			string hdr = "Count" + SEP + "RFID" + SEP + "Timestamp";
			if (file.FieldNames != null)
				foreach (string field in file.FieldNames)
					hdr += SEP + quote_csv(field);
			output.WriteLine(hdr);
			int count = 1;
			foreach (TagRead read in file.Tags)
			{							
				// A null timestamp becomes an empty string through Nullable.ToString. Unlike the
				// Excel writer, every FieldData entry is written.
				string row = (count++) + SEP + quote_csv(((RFIDTag)read.RFID).ToString(TagManager.Properties.Settings.Default.Tag_Display_Format)) + SEP + quote_csv(read.Timestamp.ToString());
				if(read.FieldData != null)
					foreach (string field in read.FieldData)
						row += SEP + quote_csv(field);
				output.WriteLine(row);
			}
		}

		/// <summary>
		/// Save the file as a CSV file with calculated field names
		/// </summary>
		/// <param name="file"></param>
		/// <param name="filename"></param>
		public static void SaveSession_CSV(TagGroup file, string filename)
        {            
            using (StreamWriter output = new StreamWriter(filename))
            {
				print_file_csv(file, output);
			}
        }		

		/// <summary>
		/// Save multiple files as CSV
		/// </summary>
		/// <param name="files"></param>
		/// <param name="filename"></param>
		public static void SaveSessions_CombinedCsv(TagGroup[] files, string filename)
		{
			using (StreamWriter output = new StreamWriter(filename))
			{
				foreach (TagGroup file in files)
				{
					// Each group is preceded by a title line starting with an apostrophe, for
					// example "'Paddock 3 (25 records)". The importer uses that marker to start a
					// new group and drops the text from the last "(" onwards.
					output.WriteLine(quote_csv("'" + file.Name + " (" + file.TagCount.ToString() + " records)"));
					print_file_csv(file, output);					
				}				
			}
		}		
		
		// 
		// Functions for importing external data are not considered high quality yet! (by far)
		//            

		/// <summary>
		/// Import the given saved form file, deducing the type of file it is.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static TagGroup[] ImportFile(string filename)
		{
			FileInfo f = new FileInfo(filename);
			if(!f.Exists)
				throw new Exception("File does not exist.");
			// The extension is compared in lower case, so .CSV also counts as delimited text.
			// Every other extension goes to the Excel path.
			if (new[] { ".csv", ".txt" }.Contains(f.Extension.ToLower()))
				return import_csv_file(f);
			else
				return import_excel_file(f);
		}		

		// import .txt / .csv files with guessed column delimiters and multiple form support
		private static TagGroup[] import_csv_file(FileInfo file_info)
		{
			List<TagGroup> ret = new List<TagGroup>();
			
			using (var reader = new Microsoft.VisualBasic.FileIO.TextFieldParser(file_info.FullName))
			{
			int line_num = 0;
			reader.SetDelimiters(new string[] { ",", ";" });

			// A default group named after the file collects rows that come before any title line,
			// as in a file written by SaveSession_CSV.
			TagGroup current_file = new TagGroup();
			int i_tag = -1, i_time = -1, i_recnum = -1;
			
			current_file.Name = file_info.Name;
			current_file.Tags = new List<TagRead>();
			current_file.FieldNames = new List<string>();
			
			while (!reader.EndOfData)
			{
				string[] row = reader.ReadFields();
				line_num++;
				if (row.Length == 0)
					continue;
				// Groups without tag rows are dropped, here and after the loop, so a title line
				// followed by nothing leaves no empty group.
				if (row[0].StartsWith("'"))
				{
					// encountered new section - if we have a current section then save it first
					if (current_file.Tags.Count > 0)
					{
						current_file.TagCount = current_file.Tags.Count;
						ret.Add(current_file);
					}

					// create a new section
					current_file = new TagGroup();
					current_file.Tags = new List<TagRead>();
					current_file.FieldNames = new List<string>();
					// Resetting i_tag makes the next non-title row be read as this group's header.
					i_tag = -1;

					current_file.Name = row[0].Substring(1);
					// Removes the record-count suffix, so "'Cattle (25 records)" becomes "Cattle".
					// The check n > 0 keeps a name that starts with "(" whole.
					int n = current_file.Name.LastIndexOf('(');
					if (n > 0)
						current_file.Name = current_file.Name.Substring(0, n).Trim();
				}
				else if (i_tag < 0)
				{
					// waiting for a column header line
					detect_columns(row, out i_tag, out i_time, out i_recnum, current_file.FieldNames);
				}
				else
				{
					// can look for tag data
					try
					{
						current_file.Tags.Add(read_tag_row(row, i_tag, i_time, i_recnum));
					}
					catch (Exception ex)
					{
						// line_num counts the rows read from the parser. The first bad data row
						// fails the whole import.
						throw new Exception("File import error on line " + line_num.ToString() + ": " + ex.Message);
					}

				}
			}

			// save this last group to the list
			if (current_file.Tags.Count > 0)
			{
				current_file.TagCount = current_file.Tags.Count;
				ret.Add(current_file);
			}

			return ret.ToArray();
			}
		}

		private static TagGroup[] import_excel_file(FileInfo file_info)
		{
			NPOI.SS.UserModel.IWorkbook w;
			try
			{
				// Any failure opening the workbook gives an empty result instead of an exception.
				// Only the first sheet is read.
				w = NPOI.SS.UserModel.WorkbookFactory.Create(file_info.FullName);
			}
			catch
			{
				w = null;
			}
			if (w == null || w.NumberOfSheets <= 0)
				return new TagGroup[0];
			NPOI.SS.UserModel.ISheet sheet = w.GetSheetAt(0);
			TagGroup tf = new TagGroup();

			tf.Name = file_info.Name;

			// Guess the columns from a header in one of the first three rows
			int i_tag = -1, i_time = -1, i_recnum = -1;

			int start_row = 0;
			int end_row = sheet.LastRowNum + 1;
			// Tries rows 0 to 2 as the header, and the first with an RFID, TAG or EID caption
			// wins. FieldNames is rebuilt on each attempt, so names from a rejected row do not
			// remain. After break, start_row points at the header row.
			for (; start_row < 3 && start_row < end_row; start_row++)
			{
				NPOI.SS.UserModel.IRow r = sheet.GetRow(start_row);
				if (r == null)
					continue;
				List<string> headers = new List<string>();
				for (int j = 0; j < r.LastCellNum; j++)
				{
					NPOI.SS.UserModel.ICell c = r.GetCell(j);
					headers.Add("" + c);
				}

				tf.FieldNames = new List<string>();
				detect_columns(headers.ToArray(), out i_tag, out i_time, out i_recnum, tf.FieldNames);
				if (i_tag >= 0)
					break;
			}
			if (i_tag < 0)
				throw new Exception("No RFID data found in file.");

			tf.Tags = new List<TagRead>();
			// Data starts on the row after the header. r.ToArray gives ICell values that
			// read_tag_row turns into text. A blank row is skipped; a bad cell fails with the
			// zero-based sheet row index.
			for (int index = start_row + 1; index < end_row; index++)
			{
				NPOI.SS.UserModel.IRow r = sheet.GetRow(index);
				if (r == null)
					continue;
				try
				{
					tf.Tags.Add(read_tag_row(r.ToArray(), i_tag, i_time, i_recnum));
				}
				catch
				{
					throw new Exception("File import error on line " + index + ".");
				}
			}
			tf.TagCount = tf.Tags.Count;
			return new TagGroup[] { tf };
		}

		// Guesses the columns that have RFIDs, Timestamp, Count and user data fields
		private static void detect_columns(string[] headers, out int tag_col, out int time_col, out int count_col, IList<string> user_fields)
		{
			tag_col = -1;
			time_col = -1;
			count_col = -1;
			for (int i = 0; i < headers.Length; i++)
			{
				// The tag column matches a case-insensitive substring, so "Tag ID" or "EID number"
				// both match. TIMESTAMP must match exactly, and COUNT only counts in column 0.
				// Everything else becomes a user field name, including a second tag-like column.
				// For example, Count, RFID, Timestamp, Weight gives count 0, tag 1, time 2 and the
				// field [Weight].
				string header_cell_value = headers[i].ToUpper();

				if (tag_col < 0) // if the tag column has not been set and this looks like a tag column...
				{
					if (header_cell_value.Contains("RFID") || header_cell_value.Contains("TAG") || header_cell_value.Contains("EID"))
					{
						tag_col = i;
						continue;
					}
				}

				if (time_col < 0 && header_cell_value == "TIMESTAMP")  // if time has not been set and this looks like a time column...
					time_col = i;
				else if (i == 0 && header_cell_value == "COUNT")
					count_col = i; // this will be renumbered
				else
					user_fields.Add(headers[i]); // anything else looks like user data					
			}
		}

		// reads a single tag from a row of the file
		private static TagRead read_tag_row(object[] row, int tag_col, int time_col, int count_col)
		{
			RFIDTag tag = RFIDTag.Empty;
			System.Collections.Generic.List<string> data_fields = new List<string>();
			DateTime? date = null;
			// Columns are matched by index. Every column that is not the tag, time or count column
			// becomes field data in order, which lines up with the FieldNames from detect_columns.
			for (int i = 0; i < row.Length; i++)
			{
				string cell_value = row[i].ToString();

				if (i == tag_col)
				{
					// An unparseable tag, which comes back as Empty, throws here, and
					// DateTime.Parse throws on a bad time. Both callers turn either failure into
					// an import error.
					tag = RFIDTag.FromString(cell_value, RFIDTag.RFIDParseMode.FullTagRightAligned);
					if (tag == RFIDTag.Empty)
						throw new Exception("Invalid RFID");
				}
				else if (i == time_col)
				{
					if (cell_value.Length > 0)
						date = DateTime.Parse(cell_value);
				}
				else if (i == count_col)
				{
				}
				else
				{
					data_fields.Add(cell_value);
				}
			}
			return new TagRead()
			{
				RFID = (long)tag,
				Timestamp = date,
				TagType = tag.Type,
				FieldData = data_fields
			};
		}
		

		/// <summary>
		/// Returns the list of files to be recalled in the recent menu
		/// </summary>
		public static IList<string> RecentFiles()
        {
			TagManager.Entities.Settings s = TagManager.DatabaseManager.Instance.GetParameterValues("Application", "RecentFiles");
			// A record with null UserValues means no recent files and gives an empty array.
			if (s.UserValues != null)
				return s.UserValues;
			else
				return new string[] { };	
		}

		// put the file at the top of the recent list, trimming the list when it grows too long
		public static void AddRecentFile(string filename)
		{
			TagManager.Entities.Settings s = TagManager.DatabaseManager.Instance.GetParameterValues("Application", "RecentFiles");


			List<string> list = new List<string>();
			if (s.UserValues != null)
				list.AddRange(s.UserValues);
			// Removing exact matches before inserting at index 0 moves a reopened file to the top
			// instead of duplicating it. The comparison is case-sensitive.
			list.RemoveAll(x => x == filename);
			list.Insert(0, filename);
			// Trimming happens only at MAX_FILES or more and cuts back to MIN_FILES. The list
			// grows to 10, then 11, and adding a 12th drops it back to 10.
			if (list.Count >= MAX_FILES)
				while (list.Count > MIN_FILES)
					list.RemoveAt(MIN_FILES);

			s.UserValues = list;
			TagManager.DatabaseManager.Instance.SaveParameterValues(s);
		}

		public static void RemoveRecentFiles(string[] filenames)
		{
			TagManager.Entities.Settings s = TagManager.DatabaseManager.Instance.GetParameterValues("Application", "RecentFiles");
			List<string> list = new List<string>();
			// Nothing is saved when no list exists yet.
			if (s.UserValues == null)
				return;
			
			list.AddRange(s.UserValues);
			foreach (string fn in filenames)
				list.RemoveAll(x => x == fn);
			s.UserValues = list;
			TagManager.DatabaseManager.Instance.SaveParameterValues(s);
		}
    }
}
