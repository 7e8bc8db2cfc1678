namespace CalnoVia.Genealogy
{
	/// <summary>
	/// FavorExhibit is zero and is the default preference.
	/// </summary>
	public enum ImageCaptionPreference
	{
		/// <summary>
		/// Indicates whether the exhibit  caption is preferred to the image caption.
		/// </summary>
		FavorExhibit = 0,
		/// <summary>
		/// Used to indicate whether the image caption is preferred to the exhibit  caption.
		/// </summary>
		FavorImageFile=1,
		/// <summary>
		/// Used to indicate whether only  exhibit captions but not image captions are to be used.
		/// </summary>
		CaptionOnly = 2
	}
}
