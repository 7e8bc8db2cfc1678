using System.Windows.Forms;

namespace CalnoVia.PropertyControls;

/// <summary>
/// This is the picture box we use to display the message icon in the FormMessage class.
/// It smooths/interpolates an image for better display.
/// </summary>
internal class PictureBoxIcon : PictureBox
{
  /// <summary>
  /// High-quality settings are applied before base painting, so a scaled icon image is drawn smooth
  /// instead of blocky.
  /// </summary>
  protected override void OnPaint(PaintEventArgs e)
  {
    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
    e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
    e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
    e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
    base.OnPaint(e);
  }
} 
