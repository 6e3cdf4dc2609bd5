/*
 * Holds the single process-wide choice of external database, picking NLIS or NAIT from the
 * configured application region, and raises DatabaseChanged when that choice changes. The fixed
 * database list also serves LookupTransaction, which maps a stored transaction entity back to a
 * live transaction object, first by database name and then by transaction name.
 */
using TagManager.ExternalDB;
using System;
using TagManager.Entities;

namespace TagManager
{
    public class ExternalDatabaseManager
    {
        public static ExternalDatabaseManager Instance { get { return _instance; } }
        public event EventHandler DatabaseChanged;

        /// <summary>
        /// Created during type initialization, so the constructor's first ReselectDatabase call
        /// runs before any handler can subscribe to DatabaseChanged.
        /// </summary>
        private static ExternalDatabaseManager _instance = new ExternalDatabaseManager();

        private IExternalDatabase _current_database = null;
        private IExternalDatabase[] databases = new[] {
            NLIS.Instance,
            NAIT.Instance,
            };

        private ExternalDatabaseManager()
        {
            ReselectDatabase();
        }
        /// <summary>
        /// Call this again after the region setting changes. Remembered values are loaded and the
        /// event is raised only when the selection really differs. Reselecting the same region does
        /// nothing, and switching to Global sets null and raises the event without loading
        /// anything.
        /// </summary>
        public void ReselectDatabase()
        { 
            IExternalDatabase prev_db = _current_database;
            if (Properties.Settings.Default.Application_Region == Region_code.Australia)
            {
                _current_database = NLIS.Instance;
            }
            else if (Properties.Settings.Default.Application_Region == Region_code.NewZealand)
            {
                _current_database = NAIT.Instance;
            }
            else
            {
                _current_database = null;
            }

            if (prev_db != _current_database)
            {
                if (_current_database != null)
                    _current_database.LoadRememberedValues();
                if (DatabaseChanged != null)
                    DatabaseChanged(this, new EventArgs());
            }
        }
        public IExternalDatabase CurrentDatabase { get { return _current_database; } }

        public IExternalDatabase[] DatabaseList() { return databases; }

        public ITransaction LookupTransaction(Transaction entity)
        {
            foreach (IExternalDatabase db in databases)
            {
                if (db.Name == entity.DatabaseName)
                {
                    foreach (ITransaction transaction in db.Transactions)
                    {
                        if (transaction.Name == entity.TransactionName)
                            return transaction;
                    }
                    // Only the first database whose name matches is searched; if it lacks the
                    // transaction, the result is null without trying the other databases.
                    break;
                }
            }
            return null;
        }
    }
}
