/*
 * Maps Transaction as a subclass within TagGroup's mapping, storing parameter values as name/value
 * string rows in "TransactionParams" and the log as an ordered list.
 */
using System;
using FluentNHibernate.Mapping;
using TagManager.Entities;

namespace TagManager.Database {
public class TransactionMap : SubclassMap<Transaction> {
    public TransactionMap() {
        Map(x => x.DatabaseName);
        Map(x => x.TransactionName);
        Map(x => x.SuccessCount);
        Map(x => x.Complete);

        HasMany(x => x.ParamValues)
            .Table("TransactionParams")
            .AsMap(index => index.Column("ParamName").Type<string>(),
                   element => element.Column("ParamValue").Type<string>());
        HasMany(x => x.Log)
            .AsList(index => index.Column("Transaction_index"));
    }
}
}
