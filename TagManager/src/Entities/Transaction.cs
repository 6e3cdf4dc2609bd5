/*
 * Records one run of an external-database transaction as a tag group. It keeps the database and
 * transaction names, the parameter values keyed by parameter name, a message log and the outcome.
 * Values are stored as strings and converted back on read according to each parameter's type.
 */
using System;
using System.Collections.Generic;

using TagManager.ExternalDB;

namespace TagManager.Entities
{
	public class Transaction : TagGroup
	{
		public virtual string DatabaseName { get; protected set; }
		public virtual string TransactionName { get; protected set; }
		public virtual IDictionary<string, string> ParamValues { get; set; }
		public virtual IList<TransactionLog> Log { get; set; }
		public virtual int? SuccessCount { get; set; }
		public virtual bool Complete { get; set; }

		public override void Initialise()
		{
			base.Initialise();

			CreateDate = DateTime.Now;
			ParamValues = new Dictionary<string, string>();
			Log = new List<TransactionLog>();
		}

		/// <summary>
		/// Starts an empty record from a transaction definition: names are copied, CreateDate is
		/// set to now, and the parameter and log collections start empty.
		/// </summary>
		public static explicit operator Transaction(ITransaction t)
		{
			Transaction t2 = new Transaction();
			t2.Initialise();
			t2.DatabaseName = t.Database.Name;
			t2.TransactionName = t.Name;
			t2.Name = t.DisplayedName;

			return t2;
		}

		/// <summary>
		/// The getters below index ParamValues directly, so a name that was never stored throws;
		/// check HasParam first.
		/// </summary>
		public virtual bool HasParam(Parameter param)
		{
			return ParamValues.ContainsKey(param.Name);
		}

		public virtual bool GetParamBool(Parameter param)
		{
			return bool.Parse(ParamValues[param.Name]);
		}

		public virtual int GetParamInt(Parameter param)
		{
			return int.Parse(ParamValues[param.Name]);
		}

		public virtual DateTime GetParamDate(Parameter param)
		{
			return DateTime.Parse(ParamValues[param.Name]);
		}

		public virtual string GetParam(Parameter param)
		{
			return ParamValues[param.Name];
		}

		public virtual string GetPropertyParam(PropertyParameter param)
		{
			// Returns only the code part, dropping any quoted name.
			return PropertyParameter.UnnamedValue(ParamValues[param.Name]).Key;
		}

		public virtual string GetParamAsString(Parameter p)
		{
			if (p.Type == ParameterType.Boolean)
			{
				if (GetParamBool(p))
					return "Yes";
				else
					return "No";
			}
			else if (p.Type == ParameterType.MultiOption)
			{
				string result = "";
				// MultiOption values are bit masks over Options: 5 sets bits 0 and 2, giving
				// Options[0], Options[2].
				int val = GetParamInt(p);
				for (int i = 0; i < p.Options.Length; i++)
				{
					if ((val & (1 << i)) > 0)
					{
						if (result.Length > 0) result += ", ";
						result += p.Options[i];
					}
				}

				return result;
			}
			else if (p.Type == ParameterType.SingleOption)
			{
				return p.Options[GetParamInt(p)];
			}
			else if (p.Type == ParameterType.Password)
			{
				// This method never returns the stored password.
				return "********";
			}
			else
				return GetParam(p);
		}
	}

	public class TransactionLog
	{
		public virtual int Id { get; protected set; }

		public virtual DateTime Timestamp { get; set; }
		public virtual string Message { get; set; }
	}
}
