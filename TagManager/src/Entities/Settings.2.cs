/*
 * Settings holds a key, a name and an ordered list of user values; the constructor leaves
 * UserValues null, so a new instance needs Initialise before the list is used.
 */
using System.Collections.Generic;
using TagManager.ExternalDB;
using GarlaFen;
using NHibernate;
using NHibernate.Type;
using NHibernate.SqlTypes;

using System.Collections;
using FluentNHibernate.Mapping;

namespace TagManager.Entities {
public class Settings {

    public Settings() {
    }

    public virtual int Id { get; protected set; }

    public virtual string Key { get; set; }
    public virtual string Name { get; set; }
    public virtual IList<string> UserValues { get; set; }

    public virtual void Initialise() {
        UserValues = new List<string>();
    }
}
}
