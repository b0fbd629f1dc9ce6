namespace Misazo.SmartCard.MyBioID
{
  /// <summary>
  /// The product's hidden texts. Their table is not part of this repository, so each key is
  /// given back as its own text.
  /// </summary>
  internal static class TextTable
  {
    internal static string cz(int key)
    {
      return key.ToString();
    }
  }
}
