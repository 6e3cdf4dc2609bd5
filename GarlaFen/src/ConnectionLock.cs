/*
 * Holds a connection's access lock for a using block: Dispose hands the key back, so the lock is
 * released on every way out of the block.
 */
using System;

namespace GarlaFen
{
    public class ConnectionLock : IDisposable
    {
        private ReaderConnection connection;
        private IReaderConnection iconnection;
        private Guid key;

        public ConnectionLock(ReaderConnection connection, Guid key)
        {
            this.connection = connection;
            this.key = key;
        }

        public ConnectionLock(IReaderConnection connection, Guid key)
        {
            this.iconnection = connection;
            this.key = key;
        }

        public void Dispose()
        {
            if (connection != null) connection.UnlockAccess(key);
            if (iconnection != null) iconnection.UnlockAccess(key);
            connection = null;
            iconnection = null;
        }
    }
}
