/*
 * Holds tag reads and named groups of them as persisted entities, and converts reads from the
 * Garlafen library into these types. A group's FieldNames name each read's FieldData by
 * position.
 */
using System;
using System.Collections.Generic;
using GarlaFen;

namespace TagManager.Entities
{
	public class TagRead
	{
		public virtual int Id { get; protected set; }

		public virtual long RFID { get; set; }
		public virtual eTagType TagType { get; set; }
		public virtual DateTime? Timestamp { get; set; }
		public virtual IList<string> FieldData { get; set; }

		public virtual void Initialise()
		{
			this.FieldData = new List<string>();
		}

		public static TagRead Copy(TagRead copy)
		{
			// Gives an unsaved object with its own FieldData list, so edits to the copy leave the
			// source untouched; a null source list becomes empty.
			TagRead p = new TagRead
			{
				RFID = copy.RFID,
				TagType = copy.TagType,
				Timestamp = copy.Timestamp,
				FieldData = new List<string>(copy.FieldData ?? new string[0])
			};

			return p;
		}

		public static explicit operator TagRead(global::GarlaFen.TagRead tag)
		{
			// The RFID long is taken from the reader tag through the RFIDTag conversions.
			return new TagRead
			{
				RFID = (RFIDTag)tag.Tag,
				TagType = tag.Tag.Type,
				Timestamp = tag.Timestamp,
				FieldData = new List<string>(tag.Fields ?? new string[0])
			};
		}
	}

	public class TagGroup
	{
		public virtual int Id { get; protected set; }

		public virtual string Name { get; set; }

		public virtual DateTime SaveDate { get; set; }
		public virtual DateTime? CreateDate { get; set; }

		public virtual IList<string> FieldNames { get; set; }
		public virtual IList<TagRead> Tags { get; set; }

		public virtual int TagCount { get; set; }

		public virtual void Initialise()
		{
			this.FieldNames = new List<string>();
			this.Tags = new List<TagRead>();
		}

		public static TagGroup FromReader(ReaderFile file, global::GarlaFen.TagRead[] tags)
		{
			var tag_reads = new List<TagRead>();
			var fields = new List<string>();
			if (file.Fields != null)
				fields.AddRange(file.Fields);

			if (tags != null)
			{
				foreach (var tag in tags)
				{
					tag_reads.Add((TagRead)tag);

					if(tag.Fields != null)
					{
						// Pads FieldNames with blank names until every field of the widest read
						// has a slot, while the file's own names keep their places.
						while (tag.Fields.Length > fields.Count)
							fields.Add("");
					}
				}
			}

			// TagCount and SaveDate are left at their defaults here.
			var p = new TagGroup {
				Name = file.Name,
				FieldNames = fields,
				CreateDate = file.CreatedDate,
				Tags = tag_reads
			};

			return p;
		}
		
		public virtual string FieldNamesCSV()
		{
			string result = "";
			if (this.FieldNames != null)
			{
				foreach (string s in this.FieldNames)
				{
					// Blank names, such as the padding added by FromReader, are left out.
					if (!string.IsNullOrEmpty(s))
					{
						if (result.Length > 0) result += ", ";
						result += s;
					}
				}
			}

			return result;
		}
	}
}
