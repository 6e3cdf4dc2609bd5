using System;
using System.Linq;
using TagManager.Entities;

namespace TagManager {
	/// <summary>
	/// Provides external functionality to the embedded Tag Manager control/grid
	/// </summary>
	public interface ITagGrid {
		
		/// <summary>
		/// Updates the tag manager control to show the tags specified in the input file
		/// </summary>
		/// <param name="file">The tags to show</param>
		/// <param name="replace">Indicates whether incoming tags should completely replace (i.e. erase) the existing tags in the grid
		/// or added to the existing tags</param>
		void LoadTags(TagGroup file, bool replace = false);
		
		/// <summary>
		/// Adds a tag to the specified tag group in the tag grid
		/// </summary>
		/// <param name="group">The tag group to add the tag to</param>
		/// <param name="t">The new tag data</param>
		void AddTag(string group, TagRead t);
		
		/// <summary>
		/// Creates a new tag with no data, only the GUID for a unique identification
		/// </summary>
		/// <param name="group">The tag group to add this tag to</param>
		void AddManualTag(string group="Workspace");
		
		/// <summary>
		/// Creates a new user-defined tag field
		/// </summary>
		/// <param name="field_name">Name of the new field</param>
		/// <returns>The index of the new field</returns>
		int AddTagsField(string field_name);

		/// <summary>
		/// Renames an existing tag field
		/// </summary>
		/// <param name="index">The index of the field</param>
		/// <param name="name">The new name for the field</param>
		void RenameTagsField(int index, string name);

		/// <summary>
		/// Removes all tags from the grid
		/// </summary>
		/// <param name="tags">If true and userfields is false, this keeps the user-defined fields and only removes the tags</param>
		void ClearTagsGrid(bool tags = true, bool userfields = true);

		/// <summary>
		/// Combines all visible tag groups in the specified grid (LHS/RHS) into one
		/// </summary>
		/// <param name="new_name">The name for the new combined tag group</param>
		void CombineTagGroups(string new_name);

		/// <summary>
		/// Removes all user-defined date fields that are entirely empty
		/// </summary>
		/// <param name="ignore_headings">If true, this ignores any column headings and removes any user-defined
		/// fields that are empty regardless of the heading. Otherwise, fields with headings will not be removed.</param>
		void RemoveEmptyColumns(bool ignore_headings = false);
		
		/// <summary>
		/// Counts the number of visible (non-filtered) tags in the specified grid
		/// </summary>
		/// <param name="selected_only">Indicates whether only ticked tags should be counted, or all tags regardless</param>
		/// <returns>The total number of tags in the grid</returns>
		int TagCount(bool selected_only = true);
		
		/// <summary>
		/// Counts the number of tag groups in the specified grid
		/// </summary>
		int GroupCount();
		/// <summary>
		/// Returns the number of columns in the grid, counting the fixed columns as well as any
		/// user-defined fields.
		/// </summary>
		int ColumnCount();
		/// <summary>
		/// Returns the number of user-defined fields only; these sit after the fixed columns, so
		/// the first one is at TagGridColumns.UserFieldStart.
		/// </summary>
		int UserFieldsCount();
				
		/// <summary>
		/// Retrieves an array of column names of the specified grid
		/// </summary>
		/// <param name="user_field_only">Indicates if only user-defined column names should be retrieved</param>
		/// <returns>An array of the column names of the tag grid</returns>
		string[] GetColumnNames(bool user_field_only = false);
		/// <summary>
		/// Returns every selected tag as a single TagGroup. The ticked_only, columns and lookup
		/// arguments work as they do in GetTagGroups; a null columns array leaves the column
		/// selection up to the implementor. Use GetTagGroups when the group structure has to be
		/// kept.
		/// </summary>
		TagGroup GetTags(bool ticked_only = true, bool[] columns = null, bool lookup = false);
		
		/// <summary>
		/// Gets all tags in a file saved in the specified grid, and returns it as a TagFile array (grouped by tag group)
		/// </summary>
		/// <param name="ticked_only">Indicates if only those tags with the tick and not filtered should be returned</param>
		/// <param name="columns">An array of booleans to indicate which of the tag grid columns to export.
		/// Each boolean corresponds to the column index at the same position in the array. If a column is excluded,
		/// its data will be blank.</param>
		/// <param name="lookup">Indicates if the tag lookup should be performed while exporting data, which may take some time;
		/// otherwise Tag Manager will use whatever data it has in its internal database</param>
		/// <returns>An array of tag groups, with tags organised by group inside the files</returns>
		TagGroup[] GetTagGroups(bool ticked_only = true, bool[] columns = null, bool lookup = false);

		/// <summary>
		/// Occurs when tags are modified
		/// </summary>
		event EventHandler TagsChanged;
	}
}
