/*
 * Holds a light and a dark ImageList of bitmap icons loaded from folders. Each file is keyed by
 * its name without extension and drawn onto a transparent canvas of the list's size. Lookups use
 * the dark list only when dark mode is asked for and that list has images; otherwise they use the
 * light list. When the key is missing, they fall back to a default key.
 */
using System.Windows.Forms.VisualStyles;

using CalnoVia.Windows;

namespace CalnoVia.PropertyControls;

public static class PropertyIcons {
	private static ImageList _iconsLight;
	private static ImageList _iconsDark;

	static PropertyIcons() {
		_iconsLight = InitializeIcons(22, 20);
		_iconsDark = InitializeIcons(22, 20);
		HorizontalAlignment = HorizontalAlignment.Center;
		VerticalAlignment = VerticalAlignment.Center;
	}

	private static ImageList InitializeIcons(int iconWidth, int iconHeight) {
		return new ImageList() {
			ImageSize = new Size(iconWidth, iconHeight),
		};
	}

	public static ImageList IconsLight => _iconsLight;
	/// <summary>
	/// An empty dark list falls back to the light one, so callers get the light icons until dark
	/// ones are added.
	/// </summary>
	public static ImageList IconsDark => _iconsDark.Images.Count <= 0 ? _iconsLight : _iconsDark;
	public static HorizontalAlignment HorizontalAlignment { get; set; }
	public static VerticalAlignment VerticalAlignment { get; set; }

	public static void AddIconsLight(string folderPath, int iconWidth, int iconHeight) {
		// A different size replaces the list and drops the icons already loaded. With the same
		// size, the new files are appended to the existing list.
		if (_iconsLight.ImageSize.Width != iconWidth
			|| _iconsLight.ImageSize.Height != iconHeight) {
			_iconsLight = InitializeIcons(iconWidth, iconHeight);
		}

		AddIcons(folderPath, _iconsLight);
	}

	public static void AddIconsDark(string folderPath, int iconWidth, int iconHeight) {
		if (_iconsDark.ImageSize.Width != iconWidth
			|| _iconsDark.ImageSize.Height != iconHeight) {
			_iconsDark = InitializeIcons(iconWidth, iconHeight);
		}

		AddIcons(folderPath, _iconsDark);
	}

	private static void AddIcons(string folderPath, ImageList iconList) {
		foreach (string filePath in Directory.EnumerateFiles(folderPath)) {

			// Get the key name from the filename
			string keyName = Path.GetFileNameWithoutExtension(filePath);

			using (Bitmap imageCard = new Bitmap(filePath)) {
				// Draw the image on a transparent background that's IconWidth x IconHeight
				Bitmap background = new Bitmap(iconList.ImageSize.Width, iconList.ImageSize.Height);
				int x = 0;
				int y = 0;
				int xSpace = iconList.ImageSize.Width - imageCard.Width;
				int ySpace = iconList.ImageSize.Height - imageCard.Height;
				// Only positive space moves the image: an image as large as or larger than the
				// canvas stays at 0,0 and its overflow is cut off. For a 22-wide list and a
				// 16-wide image, xSpace is 6, so Center gives x=3, Right gives x=6 and Left keeps
				// 0.
				if (xSpace > 0) {
					switch (HorizontalAlignment) {
						case HorizontalAlignment.Right:
							x = xSpace;
							break;
						case HorizontalAlignment.Center:
							x = xSpace / 2;
							break;
					}
				}
				if (ySpace > 0) {
					switch (VerticalAlignment) {
						case VerticalAlignment.Bottom:
							y = ySpace;
							break;
						case VerticalAlignment.Center:
							y = ySpace / 2;
							break;
					}
				}

				using (Graphics g = Graphics.FromImage(background)) {
					g.DrawImage(imageCard, x, y);
					iconList.Images.Add(keyName, background);
				}
			}
		}
	}

	public static Image GetIcon(string key, bool darkMode, string defaultKey = "no-image") {
		if (darkMode && _iconsDark.Images.Count > 0) {
			return _iconsDark.Images[key] ?? _iconsDark.Images[defaultKey];
		}
		else {
			return _iconsLight.Images[key] ?? _iconsLight.Images[defaultKey];
		}
	}

	public static int GetIconIndex(string key, bool darkMode, string defaultKey = "no-image") {
		if (darkMode && _iconsDark.Images.Count > 0) {
			int iconIndex = _iconsDark.Images.IndexOfKey(key);
			if (iconIndex == -1) {
				iconIndex = _iconsDark.Images.IndexOfKey(defaultKey);
			}
			return iconIndex;
		}
		else {
			int iconIndex = _iconsLight.Images.IndexOfKey(key);
			// The index stays -1 when neither key is present.
			if (iconIndex == -1) {
				iconIndex = _iconsLight.Images.IndexOfKey(defaultKey);
			}
			return iconIndex;
		}
	}
}
