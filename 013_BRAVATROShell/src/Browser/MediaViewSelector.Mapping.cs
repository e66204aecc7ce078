namespace BRAVATRO.Shell.Browser
{
	public partial class MediaViewSelector
	{
		/// <summary>
		/// Groups the media view again as it was last grouped: the setter whose mapping has the text saved in
		/// the shell settings (LastGroupMapping) gives its mapping to the view.
		/// </summary>
		private void SetLastSettingsGroupMapping()
		{
			if (ShellSettingsService == null || MediaView == null)
				return;

			string last = ShellSettingsService.Settings.LastGroupMapping;
			if (string.IsNullOrEmpty(last))
				return;

			foreach (var setter in new[] { _dateViewSetter, _tagViewSetter, _folderViewSetter, _personViewSetter, _ratingViewSetter })
			{
				if (setter != null && setter.GroupMapping != null && setter.GroupMapping.ToString() == last)
				{
					MediaView.GroupMapping = setter.GroupMapping;
					return;
				}
			}
		}
	}
}
