/*
 * Defines the persisted entities: a TagGroup is a named, ordered list of TagRead rows plus column
 * names for their field data. Transaction extends it with an external database transaction whose
 * parameter values are all stored as strings and parsed on demand. TransactionLog is a timestamped
 * message. Constructors leave collections null, so code creating new objects calls Initialise,
 * while FromReader, Copy and the conversion operators fill them directly. Members are virtual so
 * NHibernate can proxy them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TagManager.ExternalDB;
using GarlaFen;
using NHibernate;
using NHibernate.Type;
using NHibernate.SqlTypes;

using System.Collections;
using FluentNHibernate.Mapping;
using TagManager.Database;
using TagManager.Grid;

namespace TagManager.Entities {
public class Transaction : TagGroup {

    public virtual string DatabaseName { get; protected set; }

    public virtual string TransactionName { get; protected set; }

    public virtual IDictionary<string, string> ParamValues { get; set; }

    public virtual IList<TransactionLog> Log { get; set; }

    public virtual int? SuccessCount { get; set; }
    public virtual bool Complete { get; set; }

    /// <summary>
    /// Sets CreateDate to the local time at creation and replaces any existing collections with
    /// empty ones.
    /// </summary>
    public override void Initialise() {
        base.Initialise();
        CreateDate = DateTime.Now;
        ParamValues = new Dictionary<string,string>();
        Log = new List<TransactionLog>();
    }

    /// <summary>
    /// Builds a new, unsaved Transaction from a transaction definition: DatabaseName and
    /// TransactionName come from the definition, and Name from its displayed name.
    /// </summary>
    public static explicit operator Transaction(ITransaction t) {
        var transaction = new Transaction();
        transaction.Initialise();

        transaction.DatabaseName = t.Database.Name;
        transaction.TransactionName = t.Name;
        transaction.Name = t.DisplayedName;
        return transaction;
    }

    /// <summary>
    /// Call this before the getters below: they read ParamValues with the dictionary indexer, so a
    /// missing name throws.
    /// </summary>
    public virtual bool HasParam(Parameter param) {
        return ParamValues.ContainsKey(param.Name);
    }

    public virtual bool GetParamBool(Parameter param) {
        // The type checks are debug-only assertions; in release builds a mismatched value only
        // fails when it is parsed.
        System.Diagnostics.Debug.Assert(param.Type == ParameterType.Boolean);
        return bool.Parse(ParamValues[param.Name]);
    }

    public virtual int GetParamInt(Parameter param) {
        System.Diagnostics.Debug.Assert(param.Type == ParameterType.MultiOption || param.Type == ParameterType.SingleOption);
        return int.Parse(ParamValues[param.Name]);
    }

    public virtual DateTime GetParamDate(Parameter param) {
        System.Diagnostics.Debug.Assert(param.Type == ParameterType.Date ||
            param.Type == ParameterType.DateTime || param.Type == ParameterType.Time);
        return DateTime.Parse(ParamValues[param.Name]);
    }

    public virtual string GetParam(Parameter param) {
        return ParamValues[param.Name];
    }

    /// <summary>
    /// Stored property values may carry a trailing quoted name; only the code before it is
    /// returned.
    /// </summary>
    public virtual string GetPropertyParam(PropertyParameter param) {
        return PropertyParameter.UnnamedValue(ParamValues[param.Name]).Key;
    }

    public virtual string GetParamAsString(Parameter p) {
        if (p.Type == ParameterType.Boolean) {
            return GetParamBool(p) ? "Yes" : "No";
        } else if (p.Type == ParameterType.MultiOption) {
            string ret = "";
            int options = GetParamInt(p);
            for (int index = 0; index < p.Options.Length; index++) {
                if ((options & (1 << index)) > 0) {
                    if (ret.Length > 0) ret += ", ";
                    ret += p.Options[index];
                }
            }
            return ret;
        } else if (p.Type == ParameterType.SingleOption) {
            // A SingleOption value is an index into Options.
            return p.Options[GetParamInt(p)];
        } else if (p.Type == ParameterType.Password) {
            return "********";
        }
        // Other types are returned exactly as stored.
        return GetParam(p);
    }
}
public class TransactionLog {

    public TransactionLog() {
    }

    public virtual int Id { get; protected set; }
    public virtual DateTime Timestamp { get; set; }
    public virtual string Message { get; set; }
}
public class TagRead {

    public TagRead() {
    }

    public virtual int Id { get; protected set; }
    public virtual long RFID { get; set; }
    public virtual eTagType TagType { get; set; }
    public virtual DateTime? Timestamp { get; set; }
    public virtual IList<string> FieldData { get; set; }

    public virtual void Initialise() {
        FieldData = new List<string>();
    }

    /// <summary>
    /// Copies every field except Id, so the result is a separate, unsaved read; FieldData gets a
    /// new list, and a null list becomes an empty one.
    /// </summary>
    public static TagRead Copy(TagRead copy) {
        var read = new TagRead();
        read.RFID = copy.RFID;
        read.TagType = copy.TagType;
        read.Timestamp = copy.Timestamp;
        read.FieldData = new List<string>(copy.FieldData ?? new string[] { });
        return read;
    }

    /// <summary>
    /// The RFID is taken by converting the GarlaFen tag to RFIDTag and then to long; missing field
    /// data becomes an empty list.
    /// </summary>
    public static explicit operator TagRead(GarlaFen.TagRead tag) {
        var read = new TagRead {
            RFID = (long)(RFIDTag)tag.Tag,
            TagType = tag.Tag.Type,
            Timestamp = tag.Timestamp,
            FieldData = new List<string>(tag.Fields ?? new string[] { })
        };
        return read;
    }
}
public class TagGroup {

    public TagGroup() {
    }

    public virtual int Id { get; protected set; }
    public virtual string Name { get; set; }
    public virtual DateTime SaveDate { get; set; }
    public virtual DateTime? CreateDate { get; set; }
    public virtual IList<string> FieldNames { get; set; }
    public virtual IList<TagRead> Tags { get; set; }
    public virtual int TagCount { get; set; }

    public virtual void Initialise() {
        FieldNames = new List<string>();
        Tags = new List<TagRead>();
    }

    /// <summary>
    /// Builds an unsaved group from a reader file and its reads, starting with the file's field
    /// names and converting each read.
    /// </summary>
    public static TagGroup FromReader(ReaderFile file, GarlaFen.TagRead[] tags)
    {
        var group_tags = new List<TagRead>();
        var group_fields = new List<string>();

        if (file.Fields != null)
            group_fields.AddRange(file.Fields);

        if (tags != null) {
            for (int i=0; i<tags.Length; ++i) {
                group_tags.Add((TagRead) tags[i]);
                // Pads the names with empty strings until there is one for each field of the
                // widest read; for example, file fields {"Weight"} and a read with three fields
                // give {"Weight", "", ""}.
                if (tags[i].Fields != null) {
                    while (tags[i].Fields.Length > group_fields.Count)
                        group_fields.Add("");
                }
            }
        }
        var group = new TagGroup {
            Name = file.Name,
            FieldNames = group_fields,
            CreateDate = file.CreatedDate,
            Tags = group_tags
        };
        return group;
    }

    /// <summary>
    /// Joins the names with ", ", skipping null or empty entries such as the padding added by
    /// FromReader; a null list gives "".
    /// </summary>
    public virtual string FieldNamesCSV() {
        string names = "";
        if (FieldNames != null) {
            foreach (string name in FieldNames) {
                if (!string.IsNullOrEmpty(name)) {
                    if (names.Length > 0)
                        names += ", ";
                    names += name;
                }
            }
        }
        return names;
    }

}
}
