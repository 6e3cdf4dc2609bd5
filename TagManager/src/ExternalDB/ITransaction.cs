/*
 * Base for every external-database transaction. A run starts with NewInstance (or LoadInstance
 * for a saved one), binds per-tag parameters to grid columns with MatchColumnNames, copies the tags
 * and the entered parameter values into InstanceData with LoadData, which then builds the request
 * through load_instance, and finally sends it with Submit. Parameter objects are shared by every
 * run, so column bindings are cleared whenever the columns are matched again.
 */
namespace TagManager.ExternalDB
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using TagManager.Entities;

    public abstract class ITransaction
    {
        /// <summary>
        /// Reads a parameter for one tag: from the tag's column when the parameter is bound to
        /// one, otherwise the value entered for the whole transaction, otherwise null.
        /// </summary>
        public class ColumnAssignableParam
        {
            private Transaction data;
            private Parameter param;
            private int column;

            public ColumnAssignableParam(Transaction data, Parameter param)
            {
                this.data = data;
                this.param = param;
                this.column = param.Column;
            }

            public string GetValue(TagRead tag)
            {
                string value = null;
                if (column >= 0 && column < tag.FieldData.Count)
                    value = tag.FieldData[column];
                else if (data.HasParam(param))
                    value = data.GetParam(param);

                // Property codes are given without their quoted name.
                if (value != null && param is PropertyParameter)
                    value = PropertyParameter.UnnamedValue(value).Key;
                return value;
            }
        }

        private IExternalDatabase database;

        protected ITransaction(IExternalDatabase database)
        {
            this.database = database;
        }

        public IExternalDatabase Database
        {
            get { return database; }
        }

        public string Name { get; protected set; }

        public virtual string DisplayedName
        {
            get { return Name; }
        }

        public Image Icon { get; protected set; }

        public bool UsesTags { get; protected set; }

        public Parameter[] Params { get; protected set; }

        public string SummaryText { get; protected set; }

        public Transaction InstanceData { get; private set; }

        public event EventHandler<StatusEventArgs> Message;

        public event EventHandler<ProgressEventArgs> Progress;

        protected void send_message(string message)
        {
            if (Message != null)
                Message(this, new StatusEventArgs(message));
        }

        /// <summary>
        /// A total of -1 means the length of the work is not known.
        /// </summary>
        protected void send_progress(int complete, int total)
        {
            if (Progress != null)
                Progress(this, new ProgressEventArgs(complete, total));
        }

        public virtual bool IsVisible()
        {
            return true;
        }

        /// <summary>
        /// Binds per-tag parameters to the grid's user columns by their names.
        /// </summary>
        protected virtual void CheckColumnNames(string[] user_fields)
        {
        }

        /// <summary>
        /// Builds the request from InstanceData; called by LoadData.
        /// </summary>
        protected abstract bool load_instance();

        /// <summary>
        /// Sends the request built by load_instance.
        /// </summary>
        public abstract bool Submit();

        public void NewInstance()
        {
            InstanceData = (Transaction)this;
            column_names = null;

            // Property parameters offer the locations remembered in the registry settings.
            foreach (Parameter p in Params)
                if (p.Remember != ParameterRememberOption.None)
                    p.LoadRememberedValues(Database.GetParameterStore());
        }

        /// <summary>
        /// Continues a saved transaction; LoadData then fills the same record. The grid shows the
        /// saved tags, so the parameters are bound to the saved column names.
        /// </summary>
        public void LoadInstance(Transaction saved)
        {
            InstanceData = saved;
            MatchColumnNames(new List<string>(saved.FieldNames).ToArray());
        }

        /// <summary>
        /// The grid's user column names given to the last MatchColumnNames; null keeps the names
        /// the instance already has.
        /// </summary>
        private string[] column_names;

        public void MatchColumnNames(string[] gridUserFieldNames)
        {
            column_names = gridUserFieldNames;

            // Bindings left from an earlier run may point at another grid's columns.
            foreach (Parameter p in Params)
                if (p.Column >= 0)
                    p.AssignColumn(-1);

            CheckColumnNames(gridUserFieldNames);
        }

        /// <summary>
        /// Copies the tags and the values of the visible parameters into InstanceData, in place,
        /// and builds the request. Exceptions reach the caller.
        /// </summary>
        public void LoadData(TagRead[] tags)
        {
            string[] names = column_names ?? new List<string>(InstanceData.FieldNames).ToArray();
            int field_count = names.Length;
            foreach (TagRead tag in tags)
                if (tag.FieldData != null && tag.FieldData.Count > field_count)
                    field_count = tag.FieldData.Count;

            InstanceData.Tags.Clear();
            foreach (TagRead tag in tags)
            {
                TagRead copy = TagRead.Copy(tag);
                while (copy.FieldData.Count < field_count)
                    copy.FieldData.Add("");
                InstanceData.Tags.Add(copy);
            }

            InstanceData.FieldNames.Clear();
            for (int i = 0; i < field_count; i++)
                InstanceData.FieldNames.Add(i < names.Length ? names[i] : "");
            // A column added to the grid for a per-tag parameter is named after it.
            foreach (Parameter p in Params)
                if (p.Column >= 0 && p.Column < field_count && string.IsNullOrEmpty(InstanceData.FieldNames[p.Column]))
                    InstanceData.FieldNames[p.Column] = p.Name;

            InstanceData.ParamValues.Clear();
            foreach (Parameter p in Params)
            {
                if (p.IsVisible() && p.InputValue != null)
                    InstanceData.ParamValues[p.Name] = p.InputValue;
            }

            load_instance();
        }
    }
}
