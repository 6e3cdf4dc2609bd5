/*
 * Persists one named setting with its key and list of remembered user values; new instances need
 * Initialise so UserValues exists.
 */
using System.Collections.Generic;

namespace TagManager.Entities
{
	public class Settings
	{
		public virtual int Id { get; protected set; }
		public virtual string Key { get; set; }
		public virtual string Name { get; set; }
		public virtual IList<string> UserValues { get; set; }

		public virtual void Initialise()
		{
			this.UserValues = new List<string>();
		}
	}
}
