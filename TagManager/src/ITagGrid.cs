/*
 * Contract for a grid that holds tag reads in named groups. It covers loading and adding tags,
 * managing user field columns, combining groups, counting and exporting tags as TagGroup results,
 * and a TagsChanged notification.
 */
using System;
using TagManager.Entities;

namespace TagManager
{
    public interface ITagGrid
    {
        void LoadTags(TagGroup file, bool replace = false);
        void AddTag(string group, TagRead t);
        void AddManualTag(string group = "Workspace");
        int AddTagsField(string field_name);
        void RenameTagsField(int index, string name);
        void ClearTagsGrid(bool tags = true, bool userfields = true);
        void CombineTagGroups(string new_name);
        void RemoveEmptyColumns(bool ignore_headings = false);
        int TagCount(bool selected_only = true);
        int GroupCount();
        int ColumnCount();
        int UserFieldsCount();
        string[] GetColumnNames(bool user_field_only = false);
        TagGroup GetTags(bool ticked_only = true, bool[] columns = null, bool lookup = false);
        TagGroup[] GetTagGroups(bool ticked_only = true, bool[] columns = null, bool lookup = false);

        event EventHandler TagsChanged;
    }
}
