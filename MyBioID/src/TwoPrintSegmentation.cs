namespace Misazo.AFIS.TwoPrintSegmentation
{
  /// <summary>
  /// The two-print segmentation engine CaptureForm holds a field of; nothing calls a member.
  /// </summary>
  public class TwoPrintSegmentation
  {
  }
}
