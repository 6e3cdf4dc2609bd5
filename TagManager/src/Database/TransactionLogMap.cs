/*
 * Maps each TransactionLog entry as an id, a timestamp and a message.
 */
using FluentNHibernate.Mapping;
using TagManager.Entities;

namespace TagManager.Database {
public class TransactionLogMap : ClassMap<TransactionLog> {
    public TransactionLogMap()
    {
        Id(x => x.Id);
        Map(x => x.Timestamp);
        Map(x => x.Message);
    }
}
}
