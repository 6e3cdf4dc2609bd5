namespace TagManager {
	/// <summary>
	/// Describes an interface to any form that contains the TagManager control, and will be informed when the form is opened/closed
	/// </summary>
	internal interface ITagManagerForm {

		/// <summary>
		/// Indicates that the TagManager module is loaded and the control may be displayed
		/// </summary>
		void	Loaded();

		/// <summary>
		/// Indicates that the TagManager module is being unloaded, and asks whether it's OK to unload now
		/// </summary>
		/// <returns>True if TagManager can be unloaded</returns>
		bool	Unload();	
	}	// ITagManagerForm

}
