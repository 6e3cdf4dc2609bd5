/*
 * Holds one process-wide choice of external livestock database, taken from the Application_Region
 * user setting. Australia maps to NLIS, New Zealand maps to NAIT, and any other region maps to
 * none. The static instance calls ReselectDatabase once, when the class is first used. Callers
 * must call ReselectDatabase again after changing the region setting. Only a real change reloads
 * the new database's remembered values and raises DatabaseChanged. LookupTransaction maps a stored
 * transaction record back to a live transaction object by database name and transaction name.
 */
namespace TagManager
{
	using System;

	using TagManager.ExternalDB;
	using TagManager.Properties;
	using TagManager.Entities;
		
	/// <summary>
	/// Singleton class to maintain shared state of the currently selected external database
	/// </summary>
	public class ExternalDatabaseManager
	{
		/// <summary>
		/// Singleton instance
		/// </summary>
		private static ExternalDatabaseManager _instance = new ExternalDatabaseManager();
		public static ExternalDatabaseManager Instance
		{
			get
			{
				return _instance;
			}
		}
		// choose based on the user settings (null means no database)
		private IExternalDatabase _current_database;

		/// <summary>
		/// An event that clients can use to be notified whenever the database selection changes,
		/// after a reselect
		/// </summary>
		public event EventHandler DatabaseChanged;

		// hardwired list of databases to check settings against. We *could* implement plugins someday.
		private IExternalDatabase[] databases = { NLIS.Instance, NAIT.Instance} ;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExternalDatabaseManager"/> class.
		/// </summary>
		private ExternalDatabaseManager()
		{
			// _current_database is still null here, so any recognised region counts as a change.
			// No handler can have subscribed to DatabaseChanged yet, so only LoadRememberedValues
			// has an effect.
			this.ReselectDatabase();
		}
		
		/// <summary>
		/// Forces a recheck on the user settings to see if the active external database changed.
		/// Always call after changing the user settings that relate to the database (eg. live/dev)
		/// </summary>
		public void ReselectDatabase()
		{
			IExternalDatabase original_database = _current_database;
			if (TagManager.Properties.Settings.Default.Application_Region == Region_code.Australia)
				_current_database = NLIS.Instance;
			else if (TagManager.Properties.Settings.Default.Application_Region == Region_code.NewZealand)
				_current_database = NAIT.Instance;
			else
				_current_database = null;

			// This compares references to the singleton database instances. Re-saving the same
			// region therefore does nothing: no reload and no event. Switching to an unknown
			// region only raises the event.
			if (original_database != _current_database)
			{
				if(_current_database != null)					
					_current_database.LoadRememberedValues();
				if (DatabaseChanged != null)
					DatabaseChanged(this, new EventArgs());				
			}			
		}

		/// <summary>
		/// The currently selected external database
		/// </summary>
		public IExternalDatabase CurrentDatabase
		{
			get
			{
				return _current_database;
			}
		}

		/// <summary>
		/// Returns a list of all known external databases
		/// </summary>
		/// <returns></returns>
		public IExternalDatabase[] DatabaseList()
		{
			return databases;
		}

		/// <summary>
		/// Lookup transaction by type, mainly for the sake of mapping a historical TagRead to it's original database operation
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public ITransaction LookupTransaction(TagManager.Entities.Transaction entity)
		{
			// The first database whose Name matches decides the result. The break ends the search
			// even when none of that database's transactions match, and null is returned.
			foreach (IExternalDatabase db in databases)
			{
				if (db.Name == entity.DatabaseName)
				{
					foreach (ITransaction tran in db.Transactions)
					{
						if (tran.Name == entity.TransactionName)
							return tran;
					}
					break;
				}
			}
			return null;
		}

	}
}
