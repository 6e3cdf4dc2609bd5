/*
 * Implements the line-based protocol of older Valbelio readers. Device details come from a ping
 * reply parsed into a key-value cache that is refreshed at most once a minute. GetFileList
 * downloads all stored reads in one pass and splits them into sessions at zero tags. GetFile then
 * serves those sessions from memory by their 1-based number, so GetFileList must run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GarlaFen
{
	public abstract class ValbelioLegacyProtocol : ReaderProtocol
	{
		List<List<TagRead>> session_data = null;
		List<ReaderFile> files = null;
		List<TagRead> session = null;
		//Had to use memo count and free count, as in collar configuration this values are not called the same
		int memory_capacity = 0;
		DateTime last_ping_read;
		protected Dictionary<string, string> ping_values = new Dictionary<string, string>();

		protected bool refresh_ping_values(int expiry_seconds = -1)
		{
			// With the default of -1 the cache is always refreshed; otherwise it is kept while it
			// is younger than expiry_seconds.
			if (expiry_seconds > DateTime.Now.Subtract(last_ping_read).TotalSeconds) return true;

			// State is cleared before the command, so a failed ping leaves an empty cache and the
			// next call retries.
			last_ping_read = DateTime.MinValue;
			ping_values.Clear();
			string reply;
			if (!_connection.Command("P\r", 500, out reply, 250)) return false;

			foreach (string line in reply.Split('\r'))
			{
				string lineTrimmed = line.Trim().TrimStart('*');
				if (lineTrimmed.Contains("Valbelio"))
				{
					ping_values.Add("id", lineTrimmed);
				}
				else
				{
					string[] reading;
					//could be '-' or space delimited
					if (lineTrimmed.Split('-').Length > 1) reading = lineTrimmed.Split('-');
					else reading = lineTrimmed.Split(' ');
					// Only lines that split into exactly two parts are kept, so "SW-V1.2" gives
					// key "SW" and value "V1.2". A key repeated in one reply makes Add throw.
					if (reading.Length == 2) ping_values.Add(reading[0].Trim(), reading[1].Trim());
				}
			}
			last_ping_read = DateTime.Now;
			return true;
		}

		protected string cached_ping_value(string key)
		{
			if (!refresh_ping_values(60)) return string.Empty;
			if (ping_values.ContainsKey(key)) return ping_values[key];
			return string.Empty;
		}

		private Boolean ReadSessionAndData(int totalLine)
		{
			int timeOut = 2000; //2sec
			string lineRec = "";
			bool newLine = false;
			int nbLinePrecessedAtMoment = 0;
			Stopwatch time_reads = new Stopwatch();

			if (!_connection.Send("G\r")) { connection_error(); throw new Exception("Sending 'G' command failed"); }

			using (_connection.LockAccess())
			{
				time_reads.Reset();
				time_reads.Start();
				// Waits up to 2 seconds for the first byte; the check below throws if none
				// arrived.
				while (_connection.ReceivedLength() <= 0 && (time_reads.ElapsedMilliseconds < timeOut)) { }
				time_reads.Stop();

				if (time_reads.ElapsedMilliseconds > timeOut - 1) { connection_error(); throw new Exception("no response to G command"); }
				do
				{
					if (_connection.ReceivedLength() > 0)
					{
						newLine = true;
						while (_connection.ReceivedLength() > 0)
						{
							char rec = (char)_connection.ReadByte();
							// Bytes are built into lines ended by '\r'. '\n' and '\0' are dropped,
							// and empty lines are skipped.
							if (rec == '\r') //line complete
							{
								if (lineRec != "")
								{
									if (GetFileFormLine(lineRec))
									{
										nbLinePrecessedAtMoment++;
										// Progress counts only the lines GetFileFormLine accepts,
										// against the total from GetTagLineLength.
										send_progress(nbLinePrecessedAtMoment, totalLine);
									}
								}
								lineRec = "";
							}
							else if (rec != '\n')//this char is ignored
							{
								if (rec != '\0') lineRec += rec;
							}

							// With fewer than five bytes buffered, it waits up to 250 ms for more,
							// so reading stops only after that much silence.
							if (_connection.ReceivedLength() < 5)
							{
								time_reads.Reset();
								time_reads.Start();
								while (_connection.ReceivedLength() <= 0 && (time_reads.ElapsedMilliseconds < 250)) { }

								time_reads.Stop();
							}
						}
					}
					else
					{
						if (newLine)
						{
							time_reads.Reset();
							time_reads.Start();
							while (_connection.ReceivedLength() <= 0 && (time_reads.ElapsedMilliseconds < 250)) { }
							time_reads.Stop();
						}
						newLine = false;
					}
				} while (_connection.ReceivedLength() > 0);
			}
			return true;
		}

		private Boolean GetFileFormLine(string line)
		{
			DateTime? timestamp = null;
			string[] archival = null;
			archival = new string[4];
			archival.Initialize(); //always allocate 4 empty string
			List<string> lineState = new List<string>(line.Split(','));

			line = lineState[0];

			//this is the end of the session or a end of file
			if (line == "G") { return false; }

			RFIDTag tag = RFIDTag.FromString(line, end_of_line: true);
			if (tag == RFIDTag.Empty) { Debug.WriteLine("invalid tag line " + line); return false; }

			//this is a end of sesion
			if (tag.CCode == 0 && tag.ID == 0)
			{
				// A tag whose CCode and ID are both zero closes the session; its file is numbered
				// by the session count, starting at 1.
				session_data.Add(session);
				files.Add(new ReaderFile("Session " + session_data.Count, session_data.Count, null, session.Count));
				session = new List<TagRead>();
			}
			else
			{
				timestamp = tag.Timestamp;
				if (lineState.Count > 1)
				{
					// At most four fields after the tag fit in archival.
					for (int i = 0; i < lineState.Count - 1; i++)
					{
						archival[i] = lineState[i + 1];
					}
				}

				TagRead read = new TagRead(tag, timestamp, archival);
				session.Add(read);
			}
			return true;
		}

		//Get the number of line from tag before start downloading all data
		private int GetTagLineLength()
		{
			string reply;
			if (!_connection.Command("l", 500, out reply, 250)) { connection_error(); return 0; }
			int nbreOfLineToProcess = 0;
			string str = "";
			reply = reply.Trim();
			int ind = reply.IndexOf("L-");
			if (ind >= 0)
			{
				// The four characters after "L-" are the line count, so "L-0123" gives 123; a
				// failed command or a reply without "L-" gives 0.
				str = reply.Substring(ind + 2, 4);
				nbreOfLineToProcess = ushort.Parse(str);
			}
			return nbreOfLineToProcess;
		}

		//Get session list from AFX-100 and corespondind datafiles are saved in the list 'session_data'
		//the numer of datafiles corespond to the index in'session_data' +1
		public override ReaderFile[] GetFileList()
		{
			int LineTagTotal = GetTagLineLength();
			if (LineTagTotal <= 0) return new ReaderFile[0];
			files = new List<ReaderFile>();
			session = new List<TagRead>();
			session_data = new List<List<TagRead>>();

			ReadSessionAndData(LineTagTotal);
			// Reads after the last zero tag form a final session even without a closing marker.
			if (session.Count > 0) 
			{
				//add last session
				session_data.Add(session);
				files.Add(new ReaderFile("Session " + session_data.Count, session_data.Count, null, session.Count));
			}

			return files.ToArray();
		}

		//Return read data corespond with datafile ReaderFile.ID
		public override TagRead[] GetFile(ReaderFile file)
		{
			if (session_data == null)
				throw new Exception("AFX-100 file data not downloaded");
			// ID n maps to session_data[n - 1]; a larger ID returns null.
			if ((int)file.ID <= session_data.Count)
			{
				return session_data[(int)file.ID - 1].ToArray();
			}
			return null; // File access not used
		}

		public override Boolean ClearMemory()
		{
			string reply;
			// Only a failed command throws; the reply text is not checked.
			if (!_connection.Command("C\r", 2000, out reply, 250)) throw new Exception("Sending 'C' command failed");
			return true;
		}

		public override string MemoryLevel
		{
			get
			{
				int memo = 0;
				int free = 0;
				try
				{
					string memo_str = GetParam("l");
					// A parse failure leaves both counts at zero, so the capacity stays unset and
					// is tried again on the next call.
					memo = int.Parse(memo_str);

					//Cause capacity is a fix value sent at st-up and AFX doesn't calculat dynamically the
					//capacity, we need to read it once.
					//Only one capacity exist, normal or reader mode.
					if (memory_capacity == 0)
					{
						string free_str = GetParam("f");
						free = int.Parse(free_str);
					}
				}
				catch
				{
					memo = 0;
					free = 0;
				}
				if (memory_capacity == 0)
				{
					// The capacity is fixed once as stored plus free: 120 stored and 880 free give
					// 1000. Later calls read only "l", giving for example "150/1000".
					memory_capacity = memo + free;
				}
				return String.Format("{0}/{1}", memo, memory_capacity);
			}
		}

		public override string DeviceID { get { return cached_ping_value("id"); } }
		public override String SoftwareVersion
		{
			get
			{
				string str = cached_ping_value("SW");
				// The text after the first 'V' is returned; without a 'V', IndexOf gives -1 and
				// the whole value is kept.
				return str.Substring(str.IndexOf('V') + 1);
			}
		}

		/// <summary>
		/// AFX100 ping doesn't contain a bluetooth version
		/// </summary>
		public override String BluetoothVersion { get { return string.Empty; } }

		public override String HardwareVersion
		{
			get
			{
				string str = cached_ping_value("HW");
				return str.Substring(str.IndexOf('V') + 1);
			}
		}

		protected string GetParam(string param)
		{
			string reply;
			if (!_connection.Command(param.ToLower(), 500, out reply, 250)) { connection_error(); return string.Empty; }
			reply = reply.Trim();
			// ind + 2 skips the letter and the dash, so param must be one character; for "d", a
			// reply "D-yy/MM/dd" gives "yy/MM/dd", cut at the first '\r'.
			int ind = reply.IndexOf(param.ToUpper() + "-");
			if (ind >= 0)
			{
				return reply.Substring(ind + 2).Split('\r')[0];
			}
			return string.Empty;
		}

		protected string SetParam(string param, string value)
		{
			string reply;
			// Writes are sent as the upper-case letter followed by the value; the returned echo is
			// not cut at '\r'.
			if (!_connection.Command(param.ToUpper() + value + "\r", 500, out reply, 250)) { connection_error(); return string.Empty; }
			reply = reply.Trim();
			int ind = reply.IndexOf(param.ToUpper() + "-");
			if (ind >= 0)
			{
				return reply.Substring(ind + 2);
			}
			return string.Empty;
		}
	}
}
